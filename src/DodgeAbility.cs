/*
 * Plays a dodge clip under root motion and leaves it for locomotion after a fixed delay, which
 * uses sprintDodgeTime when the locomotive ability is sprinting and dodgeTime otherwise.
 */
using UnityEngine;

public class DodgeAbility : Ability {

    float dTime;

    public float sprintDodgeTime = 0.9f;
    public float dodgeTime = 1.0f;


    LocomotiveAbility locomotive;
    

    protected override void AbilityEnabled()
    {
        // The locomotive ability is looked up once and cached for later dodges.
        if (locomotive == null)
        {
            locomotive = playerController.GetAbility(PlayerController.AbilityType.Locomotive) as LocomotiveAbility;
        }

        dTime = locomotive.isSprint ? sprintDodgeTime : dodgeTime;

        // The timer names its method by string, so the text must match ExitDode exactly.
        Invoke("ExitDode", dTime);

        motionController.crossFade(MecanimHashHandler.GetInstance().DodgeAnim(), 0.2f, anim_MotionLayer);
        
        motionController.applyRootMotion(true);
    }


    void ExitDode()
    {
        // Skips the switch if the ability already ended before the delay ran out.
        if (!abilityActive)
            return;

        playerController.SetAbility(PlayerController.AbilityType.Locomotive);
    }


    /// <summary>
    /// Root motion is reapplied every frame in case something turned it off mid-dodge.
    /// </summary>
    protected override void UpdateAbility()
    {
        if (!motionController.usingRootMotion())
        {
            motionController.applyRootMotion(true);
        }
    }

    protected override void AbilityDisabled()
    {
        // Cancels a pending timer so it cannot fire after the dodge ends.
        CancelInvoke("ExitDode");
        motionController.applyRootMotion(false);
    }


}
