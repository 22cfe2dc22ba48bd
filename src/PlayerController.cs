/*
 * Builds and runs one player character. It picks a model from CharacterManager, instantiates it
 * under transformHolder, and wires the animator, inventory, damage receiver, network player and
 * abilities to it. InitializeController sets up the local player with its death and damage
 * callbacks, camera and starting locomotion, while ProxyInitialization, called from
 * NetworkPlayer.InitializeState, builds a remote copy. Both go through ShareInit, which orders
 * allAbilites so that each AbilityType value is its index. On the initialized local player, Update
 * switches abilities from button presses.
 */
#pragma warning disable

using UnityEngine;
using System.Collections.Generic;
using System;

public class PlayerController : MonoBehaviour 
{
	/// <summary>
	/// Each value is used directly as an index into allAbilites, in the order ShareInit inserts the
	/// abilities.
	/// </summary>
	public enum AbilityType
	{
		Locomotive,
		Combat, 
        Dodge,
        Dead
	}
	
	/// <summary>
	/// Ties a button name, read through ControlFreak2, to the ability it should switch to.
	/// </summary>
	[Serializable]
	public class InputEvent
	{
		public string buttonName;
        public AbilityType ability;
		public List<string> methodCall;
	}

    public Transform abilityHolder, transformHolder;
    public Transform myTransform, cameraTarget;
    
    //Hide in Inspector
    [HideInInspector]
    public Ability currentAbility;
    [HideInInspector]
    public CharacterController characterController;

    public List<Ability> allAbilites;
    public HitboxController hitboxController;
    public List<InputEvent> inputEvents;
    public TeamIndicator _teamIndicator;

    [HideInInspector]
    public MotionController motionController;
    private PlayerInventory playerInventory;
    private NetworkPlayer netPlayer;
    private DamageReceiver damageReceiver;
    private CharacterInfo characterInfo;

    public AbilityType currentAbilityType;

	private Animator _anim;
	private CameraRig camRig;
    public int ModelIndex { get; set; }
    public int skinIndex { get; set; }
    public int beardIndex { get; set; }
    private bool hasInit = false, isProxy = false;

    #region Unity method
    void Start()
    {

    }

    void Update () 
	{
		// Only the local player, once initialized, takes ability input.
		if (!hasInit || isProxy) return;
		// Each frame only the first pressed button whose ability differs from the current one and
		// passes AbilityCheck is applied; the break stops the loop.
		for (int i = 0; i < inputEvents.Count; i++) 
		{
			if (ControlFreak2.CF2Input.GetButtonDown(inputEvents[i].buttonName))
            {
                bool allowAbility = allAbilites[(int)inputEvents[i].ability].AbilityCheck();
                if (currentAbility != getAbility(inputEvents[i].ability) && allowAbility)
                {
                    SetAbility(inputEvents[i].ability);
                    break;
                }
            }
		}
	}
    #endregion

    //initialize the controller
	public void InitializeController(OneShotMP.Team pTeam = OneShotMP.Team.None)
	{
		// The selected roster entry supplies the model and skin indices. The model index then
		// picks the prefab, and a beard index of -1 is passed to SetSkin.
		int selectIndex = CharacterManager.GetInstance().selectedIndex;
		ModelIndex = CharacterManager.GetInstance().allCharacters[selectIndex].modelIndex;
		skinIndex  = CharacterManager.GetInstance().allCharacters[selectIndex].matIndex;
		beardIndex = -1;
		GameObject chara = CharacterManager.GetInstance().characterObject[ModelIndex].playerGO;
		myTransform = Instantiate (chara).transform;
		myTransform.parent = transformHolder;
		myTransform.localPosition = Vector3.zero;
		myTransform.localRotation = Quaternion.identity;
		myTransform.localScale = Vector3.one;
		myTransform.gameObject.layer = 10;

		//initialize character component 
        ShareInit();

		//register and initialize event to the network player
		damageReceiver.onDeath+=OnDeath;
		damageReceiver.OnDamaged += OnDamage;
        hitboxController.InitializePlayerHitbox(false, this, damageReceiver, netPlayer);
        hasInit = true;
        isProxy = false;
        // This has to follow ShareInit, because InitializeNetPlayer reads myTransform,
        // motionController and the locomotive ability from this controller.
        netPlayer.InitializeNetPlayer(true, pTeam);
        camRig.SetTargetTransform(characterInfo.cameraTransform);
        camRig.SetActive(true);
        Manager<bl_IndicatorManager>.GetInstance().SetLocalPlayer(myTransform);
		//start the basic ability 
		StartAbility();
	}
	
    //initialize proxy version of the controller
	public void ProxyInitialization(int _modelIndex, int _skinIndex)
	{
        // Builds the same model as the local path, but without input, camera or death callbacks.
        // The team indicator compares the local owner's team with netPlayer.myTeam, which
        // InitializeRemote set earlier.
        ModelIndex = _modelIndex;
		skinIndex = _skinIndex;
		beardIndex = -1;

		GameObject chara = CharacterManager.GetInstance().characterObject[ModelIndex].playerGO;
		myTransform = Instantiate (chara).transform;

        myTransform.parent = transformHolder;
		myTransform.localPosition = Vector3.zero;
		myTransform.localRotation = Quaternion.identity;
		myTransform.localScale = Vector3.one;
		myTransform.gameObject.layer = 10;

        ShareInit();

        _teamIndicator.Init((MatchNetworkManager.GetInstance().OwnerPlayersTeam == netPlayer.myTeam), myTransform);
        playerInventory.InitializeInventory(motionController, this);
        damageReceiver.MasterInit(myTransform);
        hitboxController.InitializePlayerHitbox(true, this, damageReceiver, netPlayer);
        isProxy = true;
        hasInit = true;
	}
	
    //initial some components in both proxy and local instantiate
    private void ShareInit()
    {
        _anim = GetComponent<Animator>();
        characterInfo = myTransform.GetComponent<CharacterInfo>();
        characterInfo.SetSkin(ModelIndex, skinIndex, beardIndex);
        characterController = myTransform.GetComponent<CharacterController>();
        motionController = myTransform.GetComponent<MotionController>();
        motionController.Initialize(this);
        playerInventory = GetComponent<PlayerInventory>();
        netPlayer = GetComponent<NetworkPlayer>();
        damageReceiver = GetComponent<DamageReceiver>();
        damageReceiver.Initialize(100);
        playerInventory.InitializeInventory(motionController, this);
        damageReceiver.MasterInit(myTransform);
        camRig = CameraRig.GetInstance();
		// Abilities are placed by type: Locomotive at 0, Combat at 1, Dodge at 2, Death at 3.
		// Insert throws when its index exceeds the current count, so a Combat child met before the
		// Locomotive child fails. A child of another Ability type is initialized but not listed.
		allAbilites = new List<Ability>();
		for (int i = 0; i < abilityHolder.childCount; i++) 
		{
			Ability ability = abilityHolder.GetChild(i).GetComponent<Ability>();
            if (ability.GetType() == typeof(LocomotiveAbility))
                allAbilites.Insert(0, ability);
            else if (ability.GetType() == typeof(CombatAbility))
                allAbilites.Insert(1, ability);
            else if (ability.GetType() == typeof(DodgeAbility))
                allAbilites.Insert(2, ability);
            else if (ability.GetType() == typeof(DeathAbility))
                allAbilites.Insert(3, ability);
			ability.Initialize(this, motionController, playerInventory);

		}
        camRig = CameraRig.GetInstance();
    }

	private void StartAbility()
	{
		// Locomotion starts only if at least one ability was found.
		if(allAbilites.Count > 0) 
			SetAbility (AbilityType.Locomotive);
	}

    /// <summary>
    /// Enable or disable the controller
    /// </summary>
    /// <param name="val"></param>
	public void EnableController(bool val)
	{
		characterController.enabled = val;
	}

    /// <summary>
    /// Set the ability
    /// </summary>
    /// <param name="abType"></param>
	public void  SetAbility(AbilityType abType = AbilityType.Locomotive)
	{
		// The previous ability is deactivated before the new one, chosen by enum index, is
		// activated and recorded.
		if(currentAbility)
		{
			currentAbility.SetActive(false);
		}
		
		allAbilites[(int)abType].SetActive(true);
        currentAbility = allAbilites[(int)abType];
        currentAbilityType = abType;
    }

    /// <summary>
    /// return the ability
    /// </summary>
    /// <param name="abType"></param>
    /// <returns></returns>
	public Ability GetAbility(AbilityType abType = AbilityType.Locomotive)
    {
        return allAbilites[(int)abType];
    }

    /// <summary>
    /// return the curent ability
    /// </summary>
    /// <returns></returns>
    public AbilityType getCurrentAbility()
    {
        return currentAbilityType;
    }

    /// <summary>
    /// Set the team indicator
    /// </summary>
    public void SetIndicator()
    {
        // The indicator flag is true only for a proxy on the local owner's team.
        _teamIndicator.Init((MatchNetworkManager.GetInstance().OwnerPlayersTeam == netPlayer.myTeam) && isProxy, myTransform);
    }

    /// <summary>
    /// enable or disable the hitboxes
    /// </summary>
    /// <param name="disable"></param>
    public void DisableHitBox(bool disable)
    {
        // Hitboxes are toggled only on proxies; the local player's are left as they are.
        if (!isProxy) return;
        hitboxController.Disable(disable, netPlayer);
    }

    /// <summary>
    /// disable the whole player
    /// </summary>
    /// <param name="disable"></param>
    public void DisablePlayer(bool disable, bool owner)
    {
        // The model is reactivated before the resets and deactivated after them, so the locomotive
        // reset always runs while the model is active. The owner flag also turns every ability on
        // or off.
        if (!disable) myTransform.gameObject.SetActive(true);
        if(owner)
        {
            for (int i = 0; i < allAbilites.Count; i++)
            {
                allAbilites[i].Disable(disable);
            }
        }
        getAbility(AbilityType.Locomotive).ResetAbility(owner);

        if (disable) myTransform.gameObject.SetActive(false);
    }

    /// <summary>
    /// disable abilities
    /// </summary>
    /// <param name="dead"></param>
    public void Disable(bool dead = false)
    {
        // On death the inventory is switched off and the Dead ability is selected. The locomotive
        // reset gets true for the local player and false for a proxy.
        playerInventory.DisableInven(true);
        if (dead) SetAbility(AbilityType.Dead);
        getAbility(AbilityType.Locomotive).ResetAbility(!isProxy);
    }

    /// <summary>
    /// Enable abilities
    /// </summary>
    public void Revive()
    {
        // Turns the inventory back on and returns to locomotion. This is the counterpart of
        // Disable.
        playerInventory.DisableInven(false);
        SetAbility(AbilityType.Locomotive);
    }

    /// <summary>
    /// return the ability
    /// </summary>
    /// <param name="abType"></param>
    /// <returns></returns>
    private Ability getAbility(AbilityType abType)
    {
        return allAbilites[(int)abType];
    }

    //the next two method is for send event to the network player
    //when this player died or take damage
    //call from the damagereceiver
    private void OnDeath()
    {
        if (GameManager.Instance.isMultiplayer)
        {
            netPlayer.OnDeath(0);
        }
    }

    private void OnDamage(float amount)
    {
        if (GameManager.Instance.isMultiplayer)
        {
            netPlayer.OnDamage(amount);
        }
    }
}
