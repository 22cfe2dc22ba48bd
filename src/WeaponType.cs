/// <summary>
/// Weapon categories in order, so Unarmed is the default value.
/// </summary>
public enum WeaponType { Unarmed, Melee, Pistol, Rifle }
