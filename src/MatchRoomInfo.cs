using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Shows rooms in entries already placed under roomHolder, so no more rooms appear than it has
/// children.
/// </summary>
public class MatchRoomInfo : MonoBehaviour {

	public List<RoomInfoEntity> allRoomList;
	public Transform roomHolder;

	bool hasInit = false;

	void Start () {
		GetallRoom();
	}

	//find all room
	void GetallRoom()
	{
		if(!hasInit)
		{
			allRoomList = new List<RoomInfoEntity>();
			// Every child of roomHolder must carry a RoomInfoEntity. The list follows child order.
			for(int i = 0; i < roomHolder.childCount; i++)
			{
				RoomInfoEntity _roomInfo = roomHolder.GetChild(i).GetComponent<RoomInfoEntity>();
				allRoomList.Add(_roomInfo);

			}
		}
	}

	//update all rooms
	public void UpdateRoom(RoomInfo[] allRooms)
	{
		//get room if there is none
		if(!hasInit)
		{
			GetallRoom ();
		}

		//enable the current rooms
		for(int i = 0; i < allRoomList.Count; i++)
		{
			//if the room at the room list is within allRoom count
			if(allRoomList.Count > i && i < allRooms.Length)
			{
				//show the room
				allRoomList[i].Show(allRooms[i]);
			}
			else
			{
				allRoomList[i].Hide();
			}
		}
	}
}
