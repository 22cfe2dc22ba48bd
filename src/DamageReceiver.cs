using UnityEngine;
using System.Collections;

/// <summary>
/// Tracks one networked character's life. The authoritative health is the owner's "PlayerHP" custom
/// property, and only the master client lowers it.
/// </summary>
public class DamageReceiver : Photon.PunBehaviour 
{
	public float health = 100f;

	float maxHealth;

	bool isAlive = false;

	bool isMultiplayer = false;

	PhotonView myView;

	Transform myTransform;

	public void MasterInit(Transform _player)
	{
		myTransform = _player;

		// Only the owning client sets up its own damage HUD.
		if(!photonView.isMine) return;
		
		Manager<bl_HudDamageManager>.GetInstance().SetUp(maxHealth, maxHealth);
	}

	void Update () 
	{
	}
	

	public event DamageReceiveEvent OnDamage;
	public event DamageReceivedEvent OnDamaged;
	public event deathtEvent onDeath;

	public void Initialize(float _maxHealth)
	{
		myView = photonView;
		// Health and its cap start equal. MasterInit and Revive read maxHealth, so this must run
		// before them.
		health = _maxHealth; maxHealth = _maxHealth;

		isAlive = true;
	}

	//This function is called to another character that this player is hitting the other character with the direction as a hit notifier
	public bool Damage(Vector3 direction, float damageTaken, HumanBodyBones bodyPart)
	{
		// Hits on a dead character are ignored, and false tells the caller nothing was sent.
		if(!isAlive) return false;

		// A head hit deals the full maxHealth. With a maxHealth of 100, one head hit takes 100.
		damageTaken = (bodyPart == HumanBodyBones.Head ? maxHealth : damageTaken);

		//Log the hit to the master client take away the the player health
		photonView.RPC("playerHit_Master", PhotonTargets.MasterClient, PhotonNetwork.player.ID, (byte)damageTaken);

		//Calculate the hit direction for the local player to display indicator
		photonView.RPC("playerHit_Onwer", photonView.owner, direction);

		//Calculate damage notifier for other local player who are watching the actual event
		photonView.RPC("playerHit_Client", PhotonTargets.Others);

		// PhotonTargets.Others skips this client, so the observer reaction is also run locally.
		playerHit_Client();

		return true;
	}

	[PunRPC]
	void playerHit_Master(int shooterID ,byte amount)
	{
		if(!isAlive) return;

		if(PhotonNetwork.isMasterClient)
		{
			int damageAmount = amount;
			// This local shadows the field. The value read is the owner's stored byte, not the
			// field.
			int health = (byte)photonView.owner.CustomProperties["PlayerHP"];
			health -= damageAmount;
			// Health is clamped before the byte cast so it is never stored below zero. With 20 HP
			// and a hit of 35, health is -15 and 0 is stored.
			Net_UpdateHealth((byte)Mathf.Max(health, 0));
			if(health <= 0)
			{
				health = 0;
				PlayerDead(shooterID, photonView.ownerId);
			}
		}
		else
		{
			Debug.Log("ERROR...yeah");
		}
	}

	[PunRPC]
	void playerHit_Onwer(Vector3 hitDirection)
	{
		// Listeners receive the remaining health from PlayerHP, not the damage dealt.
		int amount = (byte)photonView.owner.CustomProperties["PlayerHP"];
		bl_DamageDelegate.OnDamageEvent(amount);
		if(OnDamaged != null)
			OnDamaged(amount);
		bl_IndicatorUtils.SetIndicator(myTransform.gameObject, hitDirection);
	}

	[PunRPC]
	void playerHit_Client()
	{
		// The owner skips this, so only observers raise OnDamage.
		if(photonView.isMine) return;

		//Notify others player this player is beeing hit
		if(OnDamage != null)
			OnDamage();
	}

	public void Revive()
	{
		isAlive = true;
		

		if(myView.isMine)
		{
			Manager<bl_HudDamageManager>.GetInstance().SetUp(maxHealth, maxHealth);
			bl_DamageDelegate.OnRevive();
		}
	}

	/// <summary>
	/// Clearing isAlive here stops the master from processing further hits on this character.
	/// </summary>
	public void PlayerDead(int killer ,int victim ,byte wep = 0)
	{
		isAlive = false;
		
		// PlayerHP is reset to 100, not maxHealth, ready for the next life.
		Net_UpdateHealth(100);
		photonView.RPC("Die", PhotonTargets.All);
		MatchNetworkManager.GetInstance().RegisterDeath(killer, victim);
	}

	[PunRPC]
	void Die () 
	{
		isAlive = false;

		if (onDeath != null) onDeath();

		
		if (myView.isMine)
		{
			bl_DamageDelegate.OnDie();
		}
	}

	//Stores the given health amount in the owner's player properties.
	void Net_UpdateHealth(byte amount)
	{
		amount = (amount< 0)? (byte)0 : amount;

		ExitGames.Client.Photon.Hashtable newHD = new ExitGames.Client.Photon.Hashtable();
		newHD.Add("PlayerHP", amount);
		photonView.owner.SetCustomProperties(newHD);
	}

	public delegate void DamageReceiveEvent ();
	public delegate void deathtEvent();

	public delegate void DamageReceivedEvent(float amount);
}
