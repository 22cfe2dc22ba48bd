/*
 * Keeps one player character in step across Photon clients. On the owning client,
 * InitializeNetPlayer hooks locomotion and inventory callbacks and turns each into an "OnEvent"
 * RPC with a byte code, while OnPhotonSerializeView writes position, Y rotation, move speed and
 * spine angle every network tick. On other clients, InitializeRemote asks the owner for a
 * "getState" snapshot, which comes back through "InitializeState" to build the proxy model and
 * weapons. Only after that does hasInitProxy let Update, LateUpdate and OnEvent drive the proxy:
 * Update applies position and animation, and LateUpdate applies the smoothed rotation and spine.
 */
using UnityEngine;

//This class handle the network of remote player
public class NetworkPlayer : Photon.PunBehaviour 
{
	/// <summary>
	/// Inspector settings for position sync. The control object built from them in quickInit does
	/// the stream reads and writes and the interpolation.
	/// </summary>
	[SerializeField]
	private PhotonTransformViewPositionModel m_PositionModel = new PhotonTransformViewPositionModel();
	private PhotonTransformViewPositionControl m_PositionControl;
	/// <summary>
	/// Inspector settings for rotation sync, used the same way by the rotation control built in
	/// quickInit.
	/// </summary>
	[SerializeField]
	private PhotonTransformViewRotationModel m_RotationModel = new PhotonTransformViewRotationModel();
	private PhotonTransformViewRotationControl m_RotationControl;

    //components
    private MotionController motionController;
    private PlayerInventory playerInventory;
    private PlayerController playerController;
    private Transform playerTransform;
    private LocomotiveAbility locoAbility;
    private DamageReceiver dmReceiver;
	private MecanimHashHandler mecHash;

    //animation
    public float m_TurnAmount; 
    /// <summary>
    /// On proxies, movementSpeed and vSpineAngle hold the last values read in SerializeAnimator,
    /// and UpdatePlayer and UpdateRotation ease the animation toward them.
    /// </summary>
    public float movementSpeed, vSpineAngle, spineAngleSpeed = 5;

    //team
	public OneShotMP.Team myTeam;

	/// <summary>
	/// Public and written directly by OnDeath, InitializeState and OnEvent; isDead only reads it.
	/// </summary>
	public bool _isDead = false;
    public bool isDead
    {
        get { return _isDead; }
    }
	public bool isDisabled = false;
	public bool isAiming = false, isCrouching = false;
	/// <summary>
	/// Gates every proxy update and event. It is set in Start for the owner and at the end of
	/// InitializeState for proxies, so events that arrive before the snapshot are dropped.
	/// </summary>
	private bool hasInitProxy = false;
	/// <summary>
	/// Cleared by DisablePlayer so that the next Revive event on a proxy refreshes the team
	/// indicator exactly once.
	/// </summary>
	private bool hasSetTeam = false;

    private PhotonView myPhotonView;

    //register the network player
    public void Start()
    {
		//add new player to manager's reference list
		if(GameManager.Instance.isMultiplayer)
		{
			// Registered under the owner's actor ID, together with whether this client owns the
			// view.
			MatchNetworkManager.GetInstance().RegisterNetworkPlayer(photonView.owner.ID, this, photonView.isMine);

			//the master network-player don't need initialization 
			if(photonView.isMine)
				hasInitProxy = true;
		}
    }

    //quicky initialize some components
    void quickInit()
    {
		// Both InitializeRemote and InitializeNetPlayer call this. It must run before
		// serialization or the update loop touch the controls, and before any RPC is sent through
		// myPhotonView.
		m_PositionControl = new PhotonTransformViewPositionControl(m_PositionModel); 
		m_RotationControl = new PhotonTransformViewRotationControl(m_RotationModel);
		playerInventory = GetComponent<PlayerInventory>();
		playerController = GetComponent<PlayerController>();
		dmReceiver = GetComponent<DamageReceiver>();
		mecHash = MecanimHashHandler.GetInstance();
        myPhotonView = photonView;
    }

    //Initialize the network player and call for latesttate of player
	public void InitializeRemote(OneShotMP.Team pTeam)
	{
		//skip initialization for local network-player
        if (photonView.isMine) return;

        quickInit();

		myTeam = pTeam;

		//request proxy initialization from the master client
		photonView.RPC("getState", photonView.owner, PhotonNetwork.player.ID);
	}

    //Master client initialization
    public void InitializeNetPlayer(bool isMultiplayer, OneShotMP.Team pTeam = OneShotMP.Team.None)
    {
		//this gameobject is not needed in singleplayer mode
		if (isMultiplayer == false)
		{
            // In single player this removes the PhotonView and this component at once, so no
            // network callback or RPC runs for the player afterwards.
            playerController = GetComponent<PlayerController>();
            DestroyImmediate(GetComponent<PhotonView>());
			DestroyImmediate(this);
			return;
		}

        quickInit();

		myTeam = pTeam;
		// On the owner these can be read at once, because PlayerController.InitializeController
		// builds the model in ShareInit before it calls this method.
		playerTransform = playerController.myTransform;
        motionController = playerController.motionController;
        locoAbility      = playerController.GetAbility(PlayerController.AbilityType.Locomotive) as LocomotiveAbility;

		// Each callback below forwards its event to the other clients as an OnEvent RPC. FallEvent
		// is subscribed but sends nothing.
		locoAbility.locoEvents.aimEvent 	   += AimEvent;
		locoAbility.locoEvents.fireAimEvent    += FireAimEvent;
		locoAbility.locoEvents.stateChangeEvent+=StateEvent;
		locoAbility.locoEvents.fallEvent 	   += FallEvent;
		locoAbility.locoEvents.stopEvent 	   += StopEvent;
		locoAbility.locoEvents.dodgeEvent 	   += DodgeEvent;
		playerInventory.ivenEvents.weaponChangeEvent+=SwitchEvent;
		playerInventory.ivenEvents.weaponFireEvent 	+=FireEvent;
		playerInventory.ivenEvents.weaponReloadEvent+=ReloadEvent;
	}
		
	void Update()
	{
        // Runs on proxies only, and only after the snapshot has built the model, because
        // UpdatePosition and UpdatePlayer dereference playerTransform and motionController.
        if (photonView == null || photonView.isMine || !PhotonNetwork.connected  || !hasInitProxy) return;
		UpdatePosition();		
		UpdatePlayer();
	}
	
	void LateUpdate()
	{
        // Rotation and spine are applied here, after every Update of the frame, under the same
        // proxy-only guard.
        if (photonView == null || photonView.isMine || !PhotonNetwork.connected || !hasInitProxy) return;
		UpdateRotation();
	}
	
	private void OpenSpawnPage()
	{
		// If the player was disabled during the 5 second delay that OnDeath sets, the spawn page
		// is not opened.
		if (isDisabled) return;
		GameMenu.Instance.OpenPage(GameMenuSpace.Pages.SpawnMenu, 0);
	}

    /// <summary>
    /// Runs on the owner. It packs both weapon selections (taken from this client's WeaponManager),
    /// the current weapon, the stance (0 for crouch, 1 otherwise), aim, dead, model and skin, and
    /// replies only to the caller found by actor ID.
    /// </summary>
    [PunRPC] public void getState(int callerID)
    {
        byte pWep     	= (byte)WeaponManager.GetInstance().selectedIndex.primarySelection;
        byte sWep     	= (byte)WeaponManager.GetInstance().selectedIndex.secondarySelection;
        byte currWep  	= (byte)playerInventory.currIndex;
        byte standCrouch = locoAbility.state == LocomotiveAbility.CharacterState.Crouch ? (byte)0 : (byte)1;
        bool aim         = locoAbility.isAiming;
        bool dead       = locoAbility.isDead;
        byte charIndex  = (byte)playerController.ModelIndex;
		byte charSkin	= (byte)playerController.skinIndex;
		PhotonPlayer target = PhotonPlayer.Find (callerID);
		myPhotonView.RPC ("InitializeState",target, pWep, sWep, currWep, charIndex, charSkin, standCrouch, aim, dead );
    }
	
    [PunRPC] 
	public void InitializeState(byte pWep, byte sWep, byte currWep, byte charIndex, byte charSkin, byte standCrouch, bool aim, bool dead)
	{
		// A model index outside the local character list leaves the proxy uninitialized, so
		// hasInitProxy stays false and every later update and event is ignored.
		if (charIndex >= CharacterManager.GetInstance().characterObject.Count)
			return;

		// The proxy model has to exist before motionController, locoAbility and playerTransform
		// can be fetched from the controller.
		playerController.ProxyInitialization(charIndex, charSkin);
        motionController = playerController.motionController;
        locoAbility = playerController.GetAbility(PlayerController.AbilityType.Locomotive) as LocomotiveAbility;
        playerTransform = playerController.myTransform;
		playerInventory.generateProxy(pWep, sWep, currWep);

		// For a player who is already dead, the death animation and then the idle stand state are
		// played, the player is marked initialized, and stance and aim are skipped.
		if (dead) 
		{
			_isDead = true;
			motionController.crossFade(MecanimHashHandler.GetInstance().DeathAnim(),.2f);
			motionController.crossFade(mecHash.getStandMoveState(0f),.1f);
			hasInitProxy = true;
			return;
		}

		// Stance byte 0 means crouching, as packed by getState. The call after it passes isAiming
		// as it stood before this snapshot; the received aim is applied on the lines that follow.
		isCrouching = standCrouch == 0 ? true : false;
		ProxyStateChange(!isCrouching, isAiming);
		
		isAiming = aim;
		motionController.SetAttribute(MotionController.MecanimAttribute.Aiming, isAiming);
		SetAim();
		
		hasInitProxy = true;
	}
	
	//this function is for synchronize the player's actions
	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		// No stream reads or writes happen until the model transform exists. The order position, Y
		// rotation, then animator values must stay the same on the writer and the reader.
		if (!playerTransform) return;
        m_PositionControl.OnPhotonSerializeView(playerTransform.localPosition, stream, info);
		m_RotationControl.OnPhotonSerializeView (playerTransform.localRotation.eulerAngles.y, stream, info);
		SerializeAnimator (stream);
	}

    private void SerializeAnimator(PhotonStream stream)
    {
		if(stream.isWriting)
		{
				// Move speed travels as one byte, and the reader unboxes it as byte. The two casts
				// must stay matched, or unboxing throws.
				stream.SendNext((byte)locoAbility.moveSpeed);
				stream.SendNext(locoAbility.vSpineAngle);
		}
		else
		{
		    movementSpeed = (byte)stream.ReceiveNext();
		    vSpineAngle = (float)stream.ReceiveNext();

		}
    }
	
	//update the position of player
	private void UpdatePosition()
	{
		// A dead proxy stays where it fell.
		if (!m_PositionModel.SynchronizeEnabled || isDead) 
			return;
		playerTransform.localPosition = m_PositionControl.UpdatePosition(playerTransform.localPosition);
	}
	
	//update the rotation of player
	private void UpdateRotation()
	{
		if (!m_RotationModel.SynchronizeEnabled) return;
		// Only the Y angle comes from the network; X and Z keep their local values.
		Quaternion netRotation = Quaternion.Euler (new Vector3 (playerTransform.localEulerAngles.x, 
		                                                m_RotationControl.GetYRotation (playerTransform.localEulerAngles.y), 
		                                                playerTransform.localEulerAngles.z));
		// The lerp factor is deltaTime times rotSpeed. For example, at 60 fps with rotSpeed 6 each
		// frame closes about a tenth of the remaining gap.
		playerTransform.localRotation = Quaternion.Lerp (playerTransform.localRotation, netRotation
		                                           	  , Time.deltaTime * m_RotationModel.rotSpeed);
		
		// The remaining angle is scaled by 1/60, so a 30° gap gives 0.5. The sign is the way of
		// the shorter turn between the two Y angles.
		m_TurnAmount = Quaternion.Angle(playerTransform.localRotation, netRotation)/60;
		m_TurnAmount *= Mathf.DeltaAngle(playerTransform.localRotation.eulerAngles.y, netRotation.eulerAngles.y) >= 0 ? 1 : -1;
		
		// The spine eases toward the received angle with a factor of deltaTime times 5 before it
		// is applied.
		locoAbility.vSpineAngle = Mathf.LerpAngle (locoAbility.vSpineAngle, vSpineAngle
		                                           , Time.deltaTime * 5f);
		locoAbility.SetSpine (locoAbility.vSpineAngle);
	}
	
	//update the player's animation
	private void UpdatePlayer()
	{
		// Not aiming, the blend is driven by forward speed and turn amount. Aiming, it uses the
		// movement direction relative to the body.
		if (isDead || isDisabled) return;
		if (!isAiming) 
		{
			motionController.SetAttribute (MotionController.MecanimAttribute.forwardAmount
			                               , movementSpeed, .03f);
			motionController.SetAttribute (MotionController.MecanimAttribute.turnAmount
			                               , m_TurnAmount, .3f);
		} 
		else 
		{
			// Dot products give values from -1 to 1. For example, moving straight to the player's
			// left gives a forward of 0 and a right of -1.
			float forward = Vector3.Dot(playerTransform.forward, m_PositionControl.moveDirection.normalized);
			float right = Vector3.Dot(playerTransform.right, m_PositionControl.moveDirection.normalized);
			motionController.SetAttribute(MotionController.MecanimAttribute.Vertical, forward, .1f);
			motionController.SetAttribute(MotionController.MecanimAttribute.Horizontal, right, .1f);
		}
    }

    public void SetIndicator()
    {
        // Does nothing until the proxy model exists.
        if (!hasInitProxy) return;
        playerController.SetIndicator();
    }

    public void DisablePlayer()
    {
        // The team flag is cleared even when the proxy is not initialized. The owner passes
        // isMine, which also disables its abilities.
        hasSetTeam = false;
        if (!hasInitProxy) return;
        isDisabled = true;
        playerController.DisableHitBox(true);
        playerController.DisablePlayer (true, myPhotonView.isMine);
    }

    public void Revive(Vector3 position)
    {
		// On the owner this re-enables a disabled player, moves the player to the position and
		// sends that position to the others, then resets damage and abilities and shows the
		// gameplay menu.
		byte code = (byte)PlayerNetworkEvents.Revive;
		if(isDisabled)
		{
			isDisabled = false;
			playerController.DisablePlayer (false, true);
		}

        if (!hasSetTeam)
        {
            hasSetTeam = true;
        }

        _isDead = false;
        playerTransform.position = position;
        myPhotonView.RPC("OnEvent", PhotonTargets.Others, code, position);
        dmReceiver.Revive();
		playerController.Revive ();
		GameMenu.Instance.OpenPage(GameMenuSpace.Pages.GamePlayMenu, 0);
    }

    public void OnDamage(float amount)
    {
		byte code = (byte)PlayerNetworkEvents.OnDamage;
		// The amount travels as a single byte, and receivers only log it.
		byte[] content = new byte[1]{(byte)amount};
		myPhotonView.RPC("OnEvent", PhotonTargets.Others, code, content);
    }

	public void OnDeath(int deadOrAlive)
	{
		byte code = (byte)PlayerNetworkEvents.OnDead;

		// Locally, death disables the controller and opens the spawn page after 5 seconds. Other
		// clients play the death animation from the OnDead case.
		_isDead = true;
		playerController.Disable (true);

		myPhotonView.RPC("OnEvent", PhotonTargets.Others, code, null);
		Invoke("OpenSpawnPage", 5f);
	}

	void AimEvent(int var)
	{
		byte code = (byte)PlayerNetworkEvents.AimEvent;
		// Any nonzero value counts as aiming. It is sent as a bool, and the receiving case checks
		// for that with "is bool". FireAimEvent sends the same code.
		bool content = var == 0 ? false : true;
		myPhotonView.RPC("OnEvent", PhotonTargets.Others, code, content);
	}

	void FireAimEvent(int var)
	{
		AimEvent (var);
	}
	
	void StateEvent(int var)
	{
		byte code = (byte)PlayerNetworkEvents.StateChange;
		// The int travels as the single element of a byte array. In Unity's default unchecked
		// context, values above 255 keep only their low byte.
		byte[] content = new byte[1] {(byte)var};
		myPhotonView.RPC ("OnEvent", PhotonTargets.Others, code, content);
	}
	
	void FallEvent(int var)
	{
	}
	
	void DodgeEvent(int var)
	{
		byte code = (byte)PlayerNetworkEvents.DodgeEvent;
		byte[] content = new byte[1] {(byte)var};
		myPhotonView.RPC("OnEvent", PhotonTargets.Others, code, content);
	}
	
	void StopEvent(int var)
	{
		byte code = (byte)PlayerNetworkEvents.StopEvent;
		byte[] content = new byte[1] {(byte)var};
		
		myPhotonView.RPC("OnEvent", PhotonTargets.Others, code, content);
	}

	void SwitchEvent (int currentWeapon){
		byte code = (byte)PlayerNetworkEvents.WeaponSwitchEvent;
		byte[] content = new byte[1] {(byte)currentWeapon};

		myPhotonView.RPC("OnEvent", PhotonTargets.Others, code, content);
	}
	
	void FireEvent(int var)
	{
		// Fire and reload carry no payload; the proxy replays them through its own inventory.
		byte code = (byte)PlayerNetworkEvents.FireEvent;
		myPhotonView.RPC ("OnEvent", PhotonTargets.Others, code, null);
	}
	
	void ReloadEvent(int var)
	{
		byte code = (byte)PlayerNetworkEvents.ReloadEvent;
		myPhotonView.RPC ("OnEvent", PhotonTargets.Others, code, null);
	}
	
	[PunRPC]
	void OnEvent(byte eventcode, object content = null)
	{
		// Runs on proxies. Nothing is handled before hasInitProxy, and each payload is
		// type-checked, so a missing or wrongly typed payload is ignored.
		PlayerNetworkEvents code = (PlayerNetworkEvents)eventcode;
		if(!hasInitProxy) return;
		switch(code)
		{
			case PlayerNetworkEvents.StateChange:
				byte[] types = content as byte[];
				if (types == null || types.Length == 0) break;
				// A first byte of 0 marks the proxy as crouching and crouches its pose.
				bool stand = types[0] == 0 ? true : false;
				isCrouching = stand;
				ProxyStateChange(!stand, isAiming);
				break;
			
			case PlayerNetworkEvents.DodgeEvent:
				// Dodge ignores its payload and only crossfades to the dodge animation.
				motionController.crossFade(MecanimHashHandler.GetInstance().DodgeAnim(),.2f);
				break;
				
			case PlayerNetworkEvents.SprintEvent:
				break;
				
			case PlayerNetworkEvents.AimEvent:
			if(!hasInitProxy) break;
				if (!(content is bool)) break;
				bool aim = (bool)content;
				isAiming = aim;
				motionController.SetAttribute(MotionController.MecanimAttribute.Aiming, isAiming);
				SetAim();
				break;
				
			case PlayerNetworkEvents.FireAimEvent:
			if(!hasInitProxy) break;
				if (!(content is bool)) break;
				bool fireaim = (bool)content;
				isAiming = fireaim;
				motionController.SetAttribute(MotionController.MecanimAttribute.Aiming, fireaim);
				SetAim();
				break;
				
			case PlayerNetworkEvents.fallEvent:
				break;
				
			case PlayerNetworkEvents.FireEvent:
			if(!hasInitProxy) break;
				playerInventory.ProxyUse();
				break;
				
			case PlayerNetworkEvents.StopEvent:
			if(!hasInitProxy) break;
				byte[] type = content as byte[];
				if (type == null || type.Length == 0) break;
				motionController.StopMovement(type[0]);
				break;
				
			case PlayerNetworkEvents.ReloadEvent:
			if(!hasInitProxy) break;
				playerInventory.ProxyReload();
				break;
				
			case PlayerNetworkEvents.WeaponSwitchEvent:
			if(!hasInitProxy) break;
				byte[] cwep = content as byte[];
				if (cwep == null || cwep.Length == 0) break;
				playerInventory.ProxySelect(cwep[0]);
				break;
				
			case PlayerNetworkEvents.OnDamage:
				byte[] dam = content as byte[];
				if (dam == null || dam.Length == 0) break;
				// Damage is only logged; health is not changed here.
				Debug.Log ("Damage: "+dam[0]);
				break;
			case PlayerNetworkEvents.OnDead:
				// The death animation is followed by the stand state at speed 0, the same sequence
				// as a dead snapshot in InitializeState.
				_isDead = true;
				motionController.crossFade(MecanimHashHandler.GetInstance().DeathAnim(),.2f);
				motionController.crossFade(mecHash.getStandMoveState(0f),.1f);
				break;
				
			case PlayerNetworkEvents.Revive:
                // Revive needs a Vector3 position. It reactivates the model and, if the player was
                // disabled, clears stance and aim, reads the team back from the manager and
                // re-enables the hitboxes before it resets the pose and moves the player.
                if (!(content is Vector3)) break;

                if (!playerTransform.gameObject.activeInHierarchy)
                {
                    playerTransform.gameObject.SetActive(true);
                }

                if (isDisabled)
                {
                    isDisabled = false;
                    isCrouching = false;
                    isAiming = false;
                    myTeam = MatchNetworkManager.GetInstance().getPlayerTeam(myPhotonView.ownerId);
                    playerController.DisableHitBox(false);
                }

                if (!hasSetTeam)
                {
                    playerController.SetIndicator();
                    hasSetTeam = true;
                }

                isCrouching = false;
                _isDead = false;
                isAiming = false;
                motionController.SetAttribute(MotionController.MecanimAttribute.Aiming, isAiming);
                ProxyStateChange(true, false);
                playerTransform.position = (Vector3)content;
                motionController.crossFade(MecanimHashHandler.GetInstance().getMovementState(MecanimHashHandler.MoveState.baseState), 0);
                dmReceiver.Revive();
                break;
				
		}
	}
	
	
	//set the crouch or stand when the player aiming
	void SetAim()
	{
		// When aiming stops, the current stance is restored. When aiming starts, the aim state for
		// the current stance is chosen.
		playerInventory.AimWeapon (isAiming);
		if(!isAiming)
		{
			ProxyStateChange(!isCrouching, false);
		}
		else
		{
			motionController.crossFade(mecHash.getAimState(isCrouching),.1f);
		}
	}
	
	/// <summary>
	/// Picks one of four states from stance and aim. Standing without aiming uses the magnitude of
	/// the network move direction to choose the stand move state.
	/// </summary>
	private void ProxyStateChange(bool stand, bool aiming)
	{
		motionController.SetAttribute(MotionController.MecanimAttribute.Crouch, !stand);
		if(stand)
		{
			if(aiming)
			{
				motionController.crossFade(mecHash.getMovementState(MecanimHashHandler.MoveState.sAim),.1f);
				return;
			}
			
			motionController.crossFade(mecHash.getStandMoveState(m_PositionControl.moveDirection.magnitude),.1f);
		}
		else
		{
			if(aiming)
			{
				motionController.crossFade(mecHash.getAimState(true),.15f);
				return;
			}
			
			motionController.crossFade(mecHash.getMovementState(MecanimHashHandler.MoveState.cFree),.1f);
		}
		
	}
}
