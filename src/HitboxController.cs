/*
 * When proxy is false the controller destroys its own GameObject. Otherwise it parents each Hitbox
 * in allHitBox to its bone on the player's Animator, gives it the DamageReceiver and netPlayer's
 * team, and marks itself enabled. Disable toggles isDisabled and refreshes each hitbox's team on
 * re-enable.
 */
using UnityEngine;

public class HitboxController : MonoBehaviour {

    public Hitbox[] allHitBox;

    public bool isDisabled = true;

    public void InitializePlayerHitbox(bool proxy, PlayerController pController, DamageReceiver dmgReciever, NetworkPlayer netPlayer)
    {
        if (!proxy) //destroy all hitbox if it is mine.
        {
            Destroy(gameObject);
        }
        else {

            Animator anim = pController.myTransform.GetComponent<Animator>();
            var team= netPlayer.myTeam;

            for (int i = 0; i < allHitBox.Length; i++) {

                allHitBox[i].InitializeHitBox(team, dmgReciever, anim);

            }

            isDisabled=false;
        }
    }

    public void Disable(bool disable, NetworkPlayer netPlayer)
    {
        if (disable == isDisabled)
            return;

        // Only the change from disabled to enabled re-reads netPlayer.myTeam, and it uses the
        // overload that sets the team without reparenting.
        if (isDisabled && !disable) {

            var team = netPlayer.myTeam;
            for (int i = 0; i < allHitBox.Length; i++)
            {
                allHitBox[i].InitializeHitBox(team);
            }
        }

        isDisabled = disable;
    }
}
