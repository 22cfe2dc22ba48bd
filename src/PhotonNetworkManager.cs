using UnityEngine;
using ExitGames.Client.Photon;

//Lobby side of the multiplayer: region connection, creating and joining matches
public class PhotonNetworkManager : Manager<PhotonNetworkManager>
{
	public enum MessageEvent {ConnectionFail, ConnectSucess}

	public delegate void intEvent(int eventType);
	public static event intEvent messageEvent;

	public string gameVersion = "1.0";

	/// <summary>
	/// The region button's index: 0 eu, 1 us, 2 asia, 3 jp. Any other index gives none, which
	/// cannot connect.
	/// </summary>
	public CloudRegionCode getRegionCode(int index)
	{
		CloudRegionCode _region;
		switch(index)
		{
			case 0:
				_region = CloudRegionCode.eu;
				break;
			case 1:
				_region = CloudRegionCode.us;
				break;
			case 2:
				_region = CloudRegionCode.asia;
				break;
			case 3:
				_region = CloudRegionCode.jp;
				break;
			default:
				_region = CloudRegionCode.none;
				break;
		}
		return _region;
	}

	public void Connect(CloudRegionCode region)
	{
		if(!PhotonNetwork.ConnectToRegion(region, gameVersion))
		{
			SendMessageEvent(MessageEvent.ConnectionFail);
		}
	}

	public void Disconnect()
	{
		PhotonNetwork.Disconnect();
	}

	/// <summary>
	/// GameMode (byte) and LevelName (string) are listed in the lobby, so the match list can show
	/// them and a random join can match the mode.
	/// </summary>
	public void CreateRoom(int mode, int maxPlayers, string roomName, string levelName)
	{
		RoomOptions _options = new RoomOptions();
		_options.MaxPlayers = (byte)maxPlayers;
		_options.CustomRoomProperties = new Hashtable();
		_options.CustomRoomProperties.Add("GameMode", (byte)mode);
		_options.CustomRoomProperties.Add("LevelName", levelName);
		_options.CustomRoomPropertiesForLobby = new string[] {"GameMode", "LevelName"};

		PhotonNetwork.CreateRoom(roomName, _options, TypedLobby.Default);
	}

	//join any open match of this mode
	public void JoinMatch(int mode)
	{
		Hashtable _expected = new Hashtable();
		_expected.Add("GameMode", (byte)mode);
		PhotonNetwork.JoinRandomRoom(_expected, 0);
	}

	//join the match with this name
	public void JoinMatch(string roomName)
	{
		PhotonNetwork.JoinRoom(roomName);
	}

	private void SendMessageEvent(MessageEvent _event)
	{
		if(messageEvent != null)
		{
			messageEvent((int)_event);
		}
	}

	//Photon callbacks-------------------------
	public override void OnConnectedToMaster()
	{
		SendMessageEvent(MessageEvent.ConnectSucess);
	}

	public override void OnFailedToConnectToPhoton(DisconnectCause cause)
	{
		Debug.Log("Failed to connect: " + cause);
		SendMessageEvent(MessageEvent.ConnectionFail);
	}

	public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
	{
		MainMenu.GetInstance().OpenPopUp("No open match of this mode was found.");
	}

	public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
	{
		MainMenu.GetInstance().OpenPopUp("The match could not be created.");
	}

	public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
	{
		MainMenu.GetInstance().OpenPopUp("The match could not be joined.");
	}

	//joining a room loads the game level
	public override void OnJoinedRoom()
	{
		LevelManager.GetInstance().LoadLevel(LevelManager.Levels.Game);
	}
}
