/*
 * Serializable settings for one root-match step: target, point type, offset, end time and time
 * range; ToString returns the target's name.
 */
using UnityEngine;

[System.Serializable]
public class MatchRoot
{
	public bool needGround = false;
	public float endNormalizeTime;
	public Vector3 offset;

	[Space(2)]public PointType pointType;
	public AvatarTarget target;

	[Space(2)]
	[MinMaxSlider(0,1)]
	public Vector2 timeRange;

	public enum PointType
	{
		Ledge,
		landPoint
	}

	public override string ToString()
	{
		return target.ToString();
	}
}
