/// <summary>
/// NetworkPlayer's OnEvent codes. Each value is the byte its sender passes, so the receiver's switch
/// lands on the case that handles it. SprintEvent, FireAimEvent and fallEvent are never sent.
/// </summary>
public enum PlayerNetworkEvents
{
	StateChange = 10,
	SprintEvent = 11,
	DodgeEvent = 12,
	AimEvent = 13,
	FireAimEvent = 14,
	fallEvent = 15,
	FireEvent = 16,
	StopEvent = 17,
	ReloadEvent = 18,
	WeaponSwitchEvent = 19,
	OnDamage = 20,
	OnDead = 21,
	Revive = 22
}
