using UnityEngine;
using UnityEngine.UI;
using ExitGames.Client.Photon;

public class RoomInfoEntity : MonoBehaviour {

	public Text roomNameText;
	public Text mapModeText; //the model type
	public Text playerCountText; //15 / 16
	public Text mapNameText; //the map name

	[Space(5)]
	public GameObject joinGO; //activated when it can be joined
	public GameObject fullGO; //activated when it cannot be joined

	GameObject thisGO;
	RoomInfo roomInfo = null;

	public void Hide()
	{
		roomInfo = null;
		gameObject.SetActive(false);
	}

	//set the room info
	public void Show(RoomInfo _info)
	{
		roomNameText.text = _info.Name;
		playerCountText.text = _info.PlayerCount.ToString() + " / " + _info.MaxPlayers.ToString();
		// The unboxing cast needs "GameMode" to be stored as a byte and "LevelName" as a string.
		// Any other type throws.
		mapModeText.text = getModeName((byte) _info.CustomProperties["GameMode"]);
		mapNameText.text = (string) _info.CustomProperties["LevelName"];

		// Join and full markers depend only on IsOpen, not on the player count.
		joinGO.SetActive(_info.IsOpen);
		fullGO.SetActive(!_info.IsOpen);

		roomInfo = _info;
		gameObject.SetActive(true);
	}

	//join current room
	public void Join()
	{
		// Uses the info stored by Show. Hide sets it to null.
		PhotonNetworkManager.GetInstance().JoinMatch(roomInfo.Name);
	}

	/// <summary>
	/// Only 0 and 1 have names. Other values show empty text.
	/// </summary>
	public string getModeName(int i)
	{
		string _modeName;
		switch(i)
		{
			case 0:
				_modeName = "Free for all";
				break;
			case 1:
				_modeName = "TeamDeathmatch";
				break;
			default: 
				_modeName = "";
				break;
		}
		return _modeName;
	}
}
