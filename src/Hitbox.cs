using UnityEngine;
using OneShotMP;

public class Hitbox : MonoBehaviour {

    #region public Instance;

    public HumanBodyBones bodyMask;
    #endregion

    #region private Instance;
    public Team pTeam;

    private Transform myTransform;
    private DamageReceiver damageReceiver;

	#endregion


    /// <summary>
    /// Reparents this hitbox onto the animator bone named by bodyMask and zeroes its local
    /// position, so it follows that bone from then on.
    /// </summary>
    public void InitializeHitBox(Team _pTeam, DamageReceiver _parent,Animator anim) {
        myTransform = transform;
        pTeam = _pTeam;
        damageReceiver = _parent;

        myTransform.parent = anim.GetBoneTransform(bodyMask);
        myTransform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Only refreshes the team. The bone parent and damage receiver set by the other overload are
    /// kept.
    /// </summary>
    public void InitializeHitBox(Team _pTeam)
    {
        pTeam = _pTeam;
    }

    /// <summary>
    /// Returns true only when the receiver registers the hit. Hits pass on in a Free team or
    /// against another team; same-team hits return false.
    /// </summary>
    public bool Damage(Vector3 postion, float damageTaken)
    {
        /* if we are in free match, any damage is registered
         * when the team is force free 
         */

        if( pTeam == Team.Free ||
        //if this hitbox dont belong to our team.
            pTeam != MatchNetworkManager.GetInstance().OwnerPlayersTeam)
        {
            return damageReceiver.Damage(postion, damageTaken, this.bodyMask);
        }

        //no damage registered.
        return false;
    }
}
