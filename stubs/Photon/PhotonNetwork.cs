// Stand-in for Photon PUN: PhotonNetwork, one client per process with its rooms kept in the process.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public enum CloudRegionCode { eu, us, asia, jp, none }

public enum DisconnectCause { InvalidRegion }

public class TypedLobby
{
	public static readonly TypedLobby Default = new TypedLobby();
}

public static class PhotonNetwork
{
	static readonly List<Room> rooms = new List<Room>();
	static int lastViewID;

	public static PhotonPlayer player { get; private set; } = new PhotonPlayer(true, -1);
	public static bool connected { get; private set; }
	// The region of the last connection.
	public static CloudRegionCode CloudRegion { get; private set; }
	public static Room room { get; private set; }
	public static bool inRoom { get { return room != null; } }
	// The master client is the player who has been in the room longest.
	public static bool isMasterClient { get { return room != null && room.players[0] == player; } }
	public static PhotonPlayer[] playerList { get { return room != null ? room.players.ToArray() : new[] { player }; } }

	public static bool ConnectToRegion(CloudRegionCode region, string gameVersion)
	{
		if (connected) return false;
		Engine.Later(() =>
		{
			if (region == CloudRegionCode.none)
			{
				Engine.Broadcast("OnFailedToConnectToPhoton", DisconnectCause.InvalidRegion);
				return;
			}
			connected = true;
			CloudRegion = region;
			Engine.Broadcast("OnConnectedToMaster");
		});
		return true;
	}

	/// <summary>
	/// Raises no callback, unlike PUN, which calls OnDisconnectedFromPhoton.
	/// </summary>
	public static void Disconnect()
	{
		if (!connected) return;
		if (room != null) Leave();
		connected = false;
	}

	/// <summary>
	/// Lists rooms to any connected client; PUN lists them only to clients in a lobby.
	/// </summary>
	public static RoomInfo[] GetRoomList()
	{
		return connected ? rooms.Select(r => new RoomInfo(r)).ToArray() : new RoomInfo[0];
	}

	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (!connected || inRoom) return false;
		Engine.Later(() =>
		{
			if (!connected || inRoom) return;
			// A null or empty name is kept as given, so a second one fails; PUN has the server
			// pick a unique name.
			if (rooms.Any(r => r.Name == roomName))
			{
				Fail("OnPhotonCreateRoomFailed", 32766, "A game with the specified id already exist.");
				return;
			}
			Room created = new Room(roomName, roomOptions);
			rooms.Add(created);
			Enter(created);
		});
		return true;
	}

	public static bool JoinRoom(string roomName)
	{
		if (!connected || inRoom) return false;
		Engine.Later(() =>
		{
			if (!connected || inRoom) return;
			Room found = rooms.FirstOrDefault(r => r.Name == roomName);
			if (found == null) Fail("OnPhotonJoinRoomFailed", 32758, "Game does not exist");
			else if (!found.IsOpen) Fail("OnPhotonJoinRoomFailed", 32764, "Game closed");
			else if (found.IsFull) Fail("OnPhotonJoinRoomFailed", 32765, "Game full");
			else Enter(found);
		});
		return true;
	}

	// Only the properties a room lists for the lobby take part in matchmaking, as on the server.
	public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
	{
		if (!connected || inRoom) return false;
		Engine.Later(() =>
		{
			if (!connected || inRoom) return;
			// expectedMaxPlayers is never compared here; PUN accepts only rooms of that size when
			// it is not 0.
			Room found = rooms.FirstOrDefault(r => r.IsOpen && !r.IsFull
				&& expectedCustomRoomProperties.Keys.Cast<object>().All(k => Equals(r.LobbyProperties()[k], expectedCustomRoomProperties[k])));
			if (found == null) Fail("OnPhotonRandomJoinFailed", 32760, "No match found");
			else Enter(found);
		});
		return true;
	}

	/// <summary>
	/// Works even outside a room and drops group, where PUN logs an error and returns null.
	/// </summary>
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
	{
		return InstantiateFor(player, prefabName, position, rotation);
	}

	// Test helper: instantiates a prefab whose PhotonView belongs to the given player (a proxy when it is remote).
	public static GameObject InstantiateFor(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation)
	{
		GameObject prefab = Resources.Load(prefabName) as GameObject;
		if (prefab == null)
		{
			Debug.LogError("PhotonNetwork.Instantiate: no prefab \"" + prefabName + "\" in Resources.");
			return null;
		}
		GameObject go = UnityEngine.Object.Instantiate(prefab, position, rotation);
		PhotonView view = go.GetComponent<PhotonView>();
		if (view != null)
		{
			view.viewID = ++lastViewID;
			view.owner = owner;
		}
		return go;
	}

	// Test helper: another client joins the current room.
	public static PhotonPlayer AddRemotePlayer()
	{
		if (room == null) throw new System.InvalidOperationException("AddRemotePlayer needs a room.");
		PhotonPlayer other = new PhotonPlayer(false, room.nextActor++);
		room.players.Add(other);
		return other;
	}

	// Test hook: forget rooms, connection and the local player.
	public static void Reset()
	{
		rooms.Clear();
		room = null;
		connected = false;
		lastViewID = 0;
		player = new PhotonPlayer(true, -1);
	}

	static void Enter(Room r)
	{
		player.ID = r.nextActor++;
		r.players.Add(player);
		room = r;
		Engine.Broadcast("OnJoinedRoom");
	}

	static void Leave()
	{
		room.players.Remove(player);
		room = null;
		player.ID = -1;
	}

	static void Fail(string callback, short code, string message)
	{
		Engine.Broadcast(callback, (object)new object[] { code, message });
	}
}
