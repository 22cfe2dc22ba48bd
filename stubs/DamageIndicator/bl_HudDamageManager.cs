// Stand-in for the damage-indicator HUD asset: health display manager and the damage, death and revive notices.
public class bl_HudDamageManager : Manager<bl_HudDamageManager>
{
	public float Health;

	public void SetUp(float health, float maxHealth)
	{
		Health = health;
	}
}

public static class bl_DamageDelegate
{
	// The owner passes the health it has left after the hit.
	public static void OnDamageEvent(float health)
	{
		if (bl_HudDamageManager.Instance) bl_HudDamageManager.Instance.Health = health;
	}

	// Nothing on this HUD shows death or revival.
	public static void OnDie()
	{
	}

	public static void OnRevive()
	{
	}
}
