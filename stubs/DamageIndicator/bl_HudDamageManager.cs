// Stand-in for the damage-indicator HUD asset: health display manager and the damage, death and revive notices.
public class bl_HudDamageManager : Manager<bl_HudDamageManager>
{
	public float Health;
	public float MaxHealth;

	public void SetUp(float health, float maxHealth)
	{
		Health = health;
		MaxHealth = maxHealth;
	}
}

public static class bl_DamageDelegate
{
	public delegate void DamageEvent(float health);
	public delegate void LifeEvent();

	public static event DamageEvent Damaged;
	public static event LifeEvent Died;
	public static event LifeEvent Revived;

	// The owner passes the health it has left after the hit.
	public static void OnDamageEvent(float health)
	{
		if (bl_HudDamageManager.Instance) bl_HudDamageManager.Instance.Health = health;
		if (Damaged != null) Damaged(health);
	}

	public static void OnDie()
	{
		if (Died != null) Died();
	}

	public static void OnRevive()
	{
		if (Revived != null) Revived();
	}
}
