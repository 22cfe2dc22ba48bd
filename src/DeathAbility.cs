/*
 * Death state: enabling it moves the camera to the death offset, turns off hand IK and aiming, and
 * cross-fades to the death clip; disabling it snaps back to the base movement state. hadIk records
 * whether IK had been on when death began.
 */
using UnityEngine;


public class DeathAbility : Ability {
    





    private bool hadIk = false;
    public Vector3 deathCam;


    protected override void AbilityEnabled()
    {
        //set camera
        cameraRig.SetCameraOffset(deathCam);

        //turn off ik
        if (motionController.useIk)
        {
            hadIk = true;
            motionController.UseHand_IK(false, true);
        }

        motionController.UseHand_IK(false, true);
        motionController.SetAttribute(MotionController.MecanimAttribute.Aiming, false);
        

        //play death
        motionController.crossFade(MecanimHashHandler.GetInstance().DeathAnim(), 0.2f, anim_MotionLayer);


    }
    protected override void AbilityDisabled()
    {
        // A fade length of zero switches to the base state at once.
        motionController.crossFade(MecanimHashHandler.GetInstance().getMovementState(MecanimHashHandler.MoveState.baseState), 0f, anim_MotionLayer);

        if (hadIk)
        {
            hadIk = false;
        }
    }
}
