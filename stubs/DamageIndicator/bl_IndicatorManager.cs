// Stand-in for the damage-indicator HUD asset: the local player and the hit direction indicator.
using UnityEngine;

public class bl_IndicatorManager : Manager<bl_IndicatorManager>
{
	public Transform LocalPlayer;

	public void SetLocalPlayer(Transform player)
	{
		LocalPlayer = player;
	}
}

public static class bl_IndicatorUtils
{
	// Nothing on this HUD draws the indicator.
	public static void SetIndicator(GameObject target, Vector3 direction)
	{
	}
}
