/*
 * Interaction state: enabling it blocks exit for one second and, for the Book type only, resets
 * motion, applies cameraOffset and cross-fades to a standing state. After that, holding Use
 * returns to locomotion and stamps lastInteractTime 0.1 s in the future.
 */
using UnityEngine;

public class InteractAbility : Ability {

	public enum InteractType{
        Searching,
        Book,
        Door
    }


    /// <summary>
    /// As an unassigned enum field it starts at Searching, its first value.
    /// </summary>
    InteractType currentInteracteType;
    float InteractTime = 0;
    public float lastInteractTime = 0;
    public Vector3 cameraOffset;

    protected override void Init()
    {
        return;
    }

    public override bool AbilityCheck()
    {
        return false;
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
        // Ignores input until InteractTime, one second after enabling.
        if (Time.time < InteractTime)
            return;

        if (ControlFreak2.CF2Input.GetButton("Use"))
        {
            // lastInteractTime is public and set slightly ahead of now, so other code can compare
            // it with Time.time.
            lastInteractTime = Time.time + 0.1f;
            playerController.SetAbility(PlayerController.AbilityType.Locomotive);
        }
    }

    protected override void LateUpdateAbility()
    {
        return;
    }

    protected override void AbilityEnabled()
    {
        // Starts the one-second lockout read by UpdateAbility.
        InteractTime = Time.time + 1;

        switch (currentInteracteType)
        {
            case(InteractType.Searching):
                break;
            case(InteractType.Book):
                motionController.ResetALL();
                cameraRig.SetCameraOffset(cameraOffset);
                // Plays the first standing move state on layer 0 with a 0.1 s fade.
                motionController.crossFade(MecanimHashHandler.Instance.getStandMoveState(0), 0.1f, 0);
                break;
            case(InteractType.Door):
                break;
        }
        return;
    }

    protected override void AbilityDisabled()
    {
        return;
    }
}
