/*
 * Every ability hook returns at once, so while this ability is active it runs no per-frame, enable
 * or disable behaviour of its own.
 */
using UnityEngine;

public class CoverAbility : Ability
{

    protected override void Init()
    {
        return;
    }

    protected override void AbilityChecker()
    {
        return;
    }

    protected override void FixedUpdateAbility()
    {
        return;
    }

    protected override void UpdateAbility()
    {
        return;
    }

    protected override void LateUpdateAbility()
    {
        return;
    }

    protected override void AbilityEnabled()
    {
        return;
    }

    protected override void AbilityDisabled()
    {
        return;
    }
}
