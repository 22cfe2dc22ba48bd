/*
 * A serializable record of an animation name, its start offset and its root-match steps; ToString
 * returns the name.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MatchMotion
{
    public string AnimName;

    [Space(2)]
    public float startOffset;

    [Space(2)]
    public List<MatchRoot> matchRoot;

    public override string ToString()
    {
        return AnimName;
    }
}
