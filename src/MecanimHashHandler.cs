/*
 * Maps gameplay states to Animator state hashes. ManagerAwake first has playerHash.Init compute
 * every hash from its state name, then indexes the mecAnim list by name in mecHash. Each getter
 * switches on an enum or flag and returns the matching precomputed hash, a value that fits
 * MotionController's int crossFade overloads.
 */
using UnityEngine;
using System.Collections.Generic;
using EasyEditor;

public class MecanimHashHandler : Manager<MecanimHashHandler> {

    public enum MoveState
    {
        sIdle,
        sMove,
        sAim,
        cFree,
        cAim,
        baseState

    }

    public enum EquipState
    {
        Equip,
        UnEquip,
        Unarmed

    }

    public enum WeaponState {
        Unarmed ,
        OneHand ,
        TwoHand ,
        Pistol  , 
        Rifle 
    }

    public enum AirState
    {
        fall,
        shortFall,
        longFall,
        land
    }

    /// <summary>
    /// Keyed by state name and filled only from playerHash.mecAnim.
    /// </summary>
    public Dictionary<string,int> mecHash;

    [Inspector(rendererType= "InlineClassRenderer")]
    public PlayerMecanimHash playerHash;

    [Space(5)]

    public MecAnim vaultAnim;
    public MecAnim highVault;
    public MecAnim climb;

    protected override void ManagerAwake()
    {
        // Init must run first, since it writes the stateHash values copied below.
        playerHash.Init();
        mecHash = new Dictionary<string, int>();

        for (int i = 0; i < playerHash.mecAnim.Count; ++i) {
            // Dictionary.Add throws ArgumentException on a repeated key, so every stateName in
            // mecAnim must be distinct.
            mecHash.Add(playerHash.mecAnim[i].stateName, playerHash.mecAnim[i].stateHash);
        }
    }

    public int getAirState(AirState _state) {

        switch (_state) {
            case AirState.fall:
                return playerHash.fall.stateHash;

            case AirState.shortFall:
                return playerHash.shortFall.stateHash;

            case AirState.longFall:
                return playerHash.longFall.stateHash;

            case AirState.land:
                return playerHash.land.stateHash;
        }


        // Reached only for a value outside the enum, such as a cast integer, since all four
        // members return above.
        return -1;

    }

    public int getMovementState(MoveState _state) {

        // Each MoveState maps to one field. cFree and cAim read the cFreeMove and cAimMove
        // entries.
        switch (_state) {

            case MoveState.sIdle:
                return playerHash.sIdle.stateHash;

            case MoveState.sMove:
                return playerHash.sMove.stateHash;

            case MoveState.sAim:
                return playerHash.sAim.stateHash;

            case MoveState.cFree:
                return playerHash.cFreeMove.stateHash;

            case MoveState.cAim:
                return playerHash.cAimMove.stateHash;

            case MoveState.baseState:
                return playerHash.baseState.stateHash;

        }
        //return error.
        return -1;
    }

    public int getAimState(bool crouch)
    {
        // Crouching uses the crouched aim-move state; standing uses the standing aim state.
        return crouch ? playerHash.cAimMove.stateHash : playerHash.sAim.stateHash;
    }
    public int getStandMoveState(float vel)
    {
        // Any positive speed picks sMove, and zero or negative picks sIdle. For example, vel 0.01
        // gives the sMove hash.
        return vel>0f? playerHash.sMove.stateHash : playerHash.sIdle.stateHash;
    }

    public int getEquipState(EquipState _state) {

        // An undefined value falls through to the UnEquip hash rather than -1.
        switch (_state) {

            case EquipState.Equip:
                return playerHash.Equip.stateHash;

            case EquipState.UnEquip:
                return playerHash.UnEquip.stateHash;

            case EquipState.Unarmed:
                return playerHash.Unarmed.stateHash;

        }
        //return error
        return playerHash.UnEquip.stateHash;
    }

    #region returns the hasn data for weapon fire and reload weapon.

    public int Fire(WeaponObject.FireType fireType) {

        // An undefined fire type falls back to the pistol fire hash.
        switch (fireType) {

            case WeaponObject.FireType.Revolver:
                return playerHash.revolverFire.stateHash;

            case WeaponObject.FireType.Pistol:
                return playerHash.pistolFire.stateHash;

            case WeaponObject.FireType.Rifle:
                return playerHash.rifleFire.stateHash;

            case WeaponObject.FireType.Shotgun:
                return playerHash.shotgunFire.stateHash;

        }

        //something is wrong here. fireType is not set
        return playerHash.pistolFire.stateHash;
    }
    public int Reload(WeaponObject.FireType fireType)
    {

        switch (fireType)
        {

            case WeaponObject.FireType.Revolver:
                return playerHash.revolverReload.stateHash;

            case WeaponObject.FireType.Pistol:
                return playerHash.pistolReload.stateHash;

            case WeaponObject.FireType.Rifle:
            // Rifle and shotgun share one reload state.
            case WeaponObject.FireType.Shotgun:
                return playerHash.rifleReload.stateHash;

        }

        //something is wrong here. fireType is not set
        return playerHash.rifleReload.stateHash;
    }

    public int DeathAnim() {

        // Random.Range with integers excludes its upper bound, so with three entries index is 0, 1
        // or 2. deathAnims needs at least one entry for the lookup below.
        int index = Random.Range(0, playerHash.deathAnims.Count);

        return playerHash.deathAnims[index].stateHash;
    }

    public int DodgeAnim() {

        return playerHash.dodgeAnim.stateHash;
    }
    #endregion
}
