using UnityEngine;
using ExitGames.Client.Photon;
using OneShotMP;

//Match side of the multiplayer: creates and spawns the local player, teams, kills and deaths.
//Needs a PhotonView beside it for the death notice.
public class MatchNetworkManager : Manager<MatchNetworkManager>
{
	public delegate void voidEvent();
	public event voidEvent UpdateRoomScore;

	//prefab name in Resources
	public string playerPrefab = "Player";
	public Transform[] spawnPoints;

	private NetworkPlayer localPlayer;

	public Team OwnerPlayersTeam
	{
		get { return getPlayerTeam(PhotonNetwork.player.ID); }
	}

	void Start()
	{
		//full health is set before the player exists, so nothing reads it unset
		Hashtable _hp = new Hashtable();
		_hp.Add("PlayerHP", (byte)100);
		PhotonNetwork.player.SetCustomProperties(_hp);

		Transform _spawn = getSpawnPoint();
		PhotonNetwork.Instantiate(playerPrefab, _spawn.position, _spawn.rotation, 0);
	}

	/// <summary>
	/// Called by each NetworkPlayer once it starts. The local one gets its controller and the
	/// spawn menu, a remote one is built as a proxy.
	/// </summary>
	public void RegisterNetworkPlayer(int ownerId, NetworkPlayer player, bool isMine)
	{
		Team _team = getPlayerTeam(ownerId);
		if(isMine)
		{
			localPlayer = player;
			player.GetComponent<PlayerController>().InitializeController(_team);
			GameMenu.Instance.OpenPage(GameMenuSpace.Pages.SpawnMenu, 0);
		}
		else
		{
			player.InitializeRemote(_team);
		}
	}

	/// <summary>
	/// Free for all (mode 0) puts everyone in Free. Team deathmatch splits by actor number: odd
	/// numbers are Red, even ones Blue.
	/// </summary>
	public Team getPlayerTeam(int ownerId)
	{
		Room _room = PhotonNetwork.room;
		if(_room == null || !_room.CustomProperties.ContainsKey("GameMode") || (byte)_room.CustomProperties["GameMode"] == 0)
			return Team.Free;

		return (ownerId % 2 == 1) ? Team.Red : Team.Blue;
	}

	//spawn menu's spawn button
	public void Spawn()
	{
		if(localPlayer == null) return;
		localPlayer.Revive(getSpawnPoint().position);
	}

	/// <summary>
	/// Runs on the master client, which judges the hits. The counts go to the players' properties
	/// and every client hears of the death.
	/// </summary>
	public void RegisterDeath(int killer, int victim)
	{
		AddCount(victim, "Deaths");
		if(killer != victim)
			AddCount(killer, "Kills");

		photonView.RPC("DeathRegistered", PhotonTargets.All, killer, victim);
	}

	//credits the local user's stats and saves them
	[PunRPC]
	void DeathRegistered(int killer, int victim)
	{
		int _me = PhotonNetwork.player.ID;
		if(killer == _me || victim == _me)
		{
			UserManager _user = UserManager.GetInstance();
			if(victim == _me)
				_user.DeathCount++;
			else
				_user.KillCount++;

			_user.UpdateStats(false);
			_user.SaveData(SaveType.STATS);
		}

		if(UpdateRoomScore != null)
			UpdateRoomScore();
	}

	private void AddCount(int playerId, string key)
	{
		PhotonPlayer _player = PhotonPlayer.Find(playerId);
		if(_player == null) return;

		int _count = _player.CustomProperties.ContainsKey(key) ? (int)_player.CustomProperties[key] : 0;
		Hashtable _prop = new Hashtable();
		_prop.Add(key, _count + 1);
		_player.SetCustomProperties(_prop);
	}

	private Transform getSpawnPoint()
	{
		return spawnPoints[Random.Range(0, spawnPoints.Length)];
	}
}
