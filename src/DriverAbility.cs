/*
 * Driving state, offered by AbilityCheck only while inactive and grounded; pressing Use more than
 * half a second after entering returns to locomotion, and leaving detaches the transform from its
 * parent.
 */
using UnityEngine;

public class DriverAbility : Ability {

    float enterTime = 0;

    protected override void Init()
    {
        return;
    }

    public override bool AbilityCheck()
    {
        return (!abilityActive && controller.isGrounded);
    }

    protected override void AbilityChecker()
    {
        return;
    }

    protected override void FixedUpdateAbility()
    {
        return;
    }

    /// <summary>
    /// The 0.5 s delay after enterTime means holding Use right after entering does not exit at
    /// once.
    /// </summary>
    protected override void UpdateAbility()
    {
        //get out of car
        if (Time.time > enterTime + 0.5 && ControlFreak2.CF2Input.GetButton("Use"))
        {
            playerController.SetAbility(PlayerController.AbilityType.Locomotive);
        }
    }

    protected override void LateUpdateAbility()
    {
        return;
    }

    protected override void AbilityEnabled()
    {
        enterTime = Time.time;
    }


    protected override void AbilityDisabled()
    {
        // Unparents the transform so it no longer follows whatever it was attached to.
        myTransform.parent = null;
    }
}
