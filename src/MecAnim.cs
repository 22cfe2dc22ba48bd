/*
 * A component holding a vault move's data: its name, vault type, whether it is Single or Mixed,
 * its match motions, and timing values for the far, medium and close starts, the fall and the end.
 */
using System.Collections.Generic;
using UnityEngine;

public class MecAnim : MonoBehaviour
{
    public string moveName;

    [Space(5)]
    public VaultAbility.VaultType vaultType;

    public enum MecType
    {
        Single,
        Mixed
    }

    public MecType mecType;

    public List<MatchMotion> matchMotions;

    [Space(2)]
    [Header("Start Time")]
    public Vector2 _farStartTime = new Vector2(0, 0.30f);

    public Vector2 _medStartTime = new Vector2(0.25f, 0.7f);
    public float closeStartTime = 0.35f;
    public float fallTime = 0.75f;

    public float endTime = 0.95f;
}
