/*
 * Builds a create-match request from the form's room name, mode index and player-limit choice and
 * passes it to PhotonNetworkManager.CreateRoom. It also fills in a default room name once.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreateMatchSubPage : MonoBehaviour {

	public InputField roomName;
	public Dropdown Mode;
	public Dropdown MaxPlayer;

	private bool hasRandomizedName = false;

	/// <summary>
	/// Random.Range with ints excludes the upper bound, so the suffix runs from 1000 to 9998.
	/// </summary>
	public void RandomizeRoomName()
	{
		//if the name was already randomized, keep it
		if(hasRandomizedName)
			return;
		//randomize
		roomName.text = UserManager.GetInstance().UserName +"'s Room" + Random.Range(1000, 9999);
		hasRandomizedName = true;
	}

	public void CreateMatch()
	{
		string _roomName = roomName.text;
		int _mode = Mode.value;
		int _maxPlayer = getMaxPlayer(MaxPlayer.value);
		PhotonNetworkManager.GetInstance().CreateRoom(_mode, _maxPlayer, _roomName, "m");
	
	}

	/// <summary>
	/// Maps the dropdown index to a player cap: 0→4, 1→6, 2→8, 3→10, and any other index falls back
	/// to 8.
	/// </summary>
	private int getMaxPlayer(int _index)
	{
		int _count = 0;
		switch(_index)
		{
			case 0: 
				_count = 4;
				break;
			case 1:
				_count = 6;
				break;
			case 2:
				_count = 8;
				break;
			case 3:
				_count = 10;
				break;
			default:
				_count = 8;
				break;
		}
		return _count;
	}
}
