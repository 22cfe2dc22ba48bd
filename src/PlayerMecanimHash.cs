/*
 * A serializable table of Animator state names, grouped for the inspector, with a hash beside each
 * name. Names are entered in the inspector. Init fills each hidden stateHash with
 * Animator.StringToHash of its name, and MecanimHashHandler calls Init in ManagerAwake before it
 * reads any hash.
 */
using UnityEngine;
using System.Collections.Generic;
using EasyEditor;

[System.Serializable]
public class MotionAnimationData {

    public string stateName;
    /// <summary>
    /// Hidden because it is computed at runtime from stateName; a renamed state gets its new hash
    /// on the next Init.
    /// </summary>
    [HideInInspector]
    public int stateHash;
}

[System.Serializable]
public class CombatMotionAnimationData : MotionAnimationData
{
    public float attackTime = 0.3f;
}

[Groups(new string[] {
     "Free motion",
     "Fall motion",
     "Equip motion",
     "Weapon motion",
     "Interaction",
     "mecAnim"
})]

[System.Serializable]
public class PlayerMecanimHash {

    // MecanimHashHandler.getMovementState maps MoveState sIdle, sMove, sAim, cFree, cAim and
    // baseState onto the fields of this group, and DodgeAnim returns dodgeAnim.
    [Inspector(group = "Free motion", foldable = true)]
    public MotionAnimationData sIdle;
    public MotionAnimationData sMove;
    public MotionAnimationData sAim;
    public MotionAnimationData s_pAim;

    public MotionAnimationData cFreeMove;
    public MotionAnimationData cAimMove;

    public MotionAnimationData baseState;

    public MotionAnimationData dodgeAnim;

    [Space(1)]
    [Inspector(group = "Fall motion", foldable = true)]
    public MotionAnimationData fall;
    public MotionAnimationData longFall;
    public MotionAnimationData shortFall;
    public MotionAnimationData land;

    [Space(1)]
    [Inspector(group = "Equip motion", foldable = true)]
    public MotionAnimationData Equip;
    public MotionAnimationData UnEquip;
    public MotionAnimationData Unarmed;

    [Space(1)]
    [Inspector(group = "Weapon motion", foldable = true)]
    public MotionAnimationData rifleFire;
    public MotionAnimationData revolverFire;
    public MotionAnimationData shotgunFire;
    public MotionAnimationData pistolFire;
    public MotionAnimationData rifleReload;
    public MotionAnimationData revolverReload;
    public MotionAnimationData pistolReload;

    [Space(1)]
    [Inspector(group = "Interaction", foldable = true)]
    public MotionAnimationData driveLoop;

    [Space(1)]
    [Inspector(group = "Death", foldable = true)]
    public List<MotionAnimationData> deathAnims;

    [Space(1)]
    [Inspector(group = "mecAnim", foldable = true)]
    public List<MotionAnimationData> mecAnim;

    public void Init()
    {
        #region Free movement hash

        // StringToHash of a bare state name gives the same value as
        // AnimatorStateInfo.shortNameHash, which MotionController.getCurrentAnimHash returns, so
        // the two can be compared directly.
        sIdle.stateHash = Animator.StringToHash(sIdle.stateName);
        sMove.stateHash = Animator.StringToHash(sMove.stateName);
        sAim.stateHash = Animator.StringToHash(sAim.stateName);
        s_pAim.stateHash = Animator.StringToHash(s_pAim.stateName);

        cFreeMove.stateHash = Animator.StringToHash(cFreeMove.stateName);
        cAimMove.stateHash = Animator.StringToHash(cAimMove.stateName);

        baseState.stateHash = Animator.StringToHash(baseState.stateName);

        dodgeAnim.stateHash = Animator.StringToHash(dodgeAnim.stateName);

        #endregion

        #region Air motion hash

        fall.stateHash = Animator.StringToHash(fall.stateName);
        longFall.stateHash = Animator.StringToHash(longFall.stateName);
        shortFall.stateHash = Animator.StringToHash(shortFall.stateName);
        land.stateHash = Animator.StringToHash(land.stateName);

        #endregion

        #region Equip motion hash

        Equip.stateHash = Animator.StringToHash(Equip.stateName);
        UnEquip.stateHash = Animator.StringToHash(UnEquip.stateName);
        Unarmed.stateHash = Animator.StringToHash(Unarmed.stateName);

        #endregion

        #region fire and reload hash

        rifleFire.stateHash = Animator.StringToHash(rifleFire.stateName);
        revolverFire.stateHash = Animator.StringToHash(revolverFire.stateName);
        shotgunFire.stateHash = Animator.StringToHash(shotgunFire.stateName);
        pistolFire.stateHash = Animator.StringToHash(pistolFire.stateName);
        rifleReload.stateHash = Animator.StringToHash(rifleReload.stateName);
        revolverReload.stateHash = Animator.StringToHash(revolverReload.stateName);
        pistolReload.stateHash = Animator.StringToHash(pistolReload.stateName);

        #endregion

        #region Other locomotion

        driveLoop.stateHash = Animator.StringToHash(driveLoop.stateName);

        // Entries in both lists are hashed in place; MecanimHashHandler copies mecAnim into its
        // name dictionary only after this runs.
        for (int i = 0; i < mecAnim.Count; ++i)
        {
            mecAnim[i].stateHash = Animator.StringToHash(mecAnim[i].stateName);
        }
        // These hashed entries form the pool that MecanimHashHandler.DeathAnim draws from at
        // random.
        for (int i = 0; i < deathAnims.Count; ++i)
        {
            deathAnims[i].stateHash = Animator.StringToHash(deathAnims[i].stateName);
        }

        #endregion
    }
}
