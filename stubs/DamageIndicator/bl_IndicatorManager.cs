// Stand-in for the damage-indicator HUD asset: the local player and the direction of the last hit.
using UnityEngine;

public class bl_IndicatorManager : Manager<bl_IndicatorManager>
{
	public Transform LocalPlayer;
	public Vector3 LastDirection;

	public void SetLocalPlayer(Transform player)
	{
		LocalPlayer = player;
	}
}

public static class bl_IndicatorUtils
{
	public static void SetIndicator(GameObject target, Vector3 direction)
	{
		bl_IndicatorManager manager = bl_IndicatorManager.Instance;
		if (!manager) return;
		manager.LastDirection = direction;
	}
}
