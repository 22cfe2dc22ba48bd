// Stand-in for Photon PUN: rooms, room options, players and the ExitGames Hashtable.
using System.Collections.Generic;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon
{
	// System.Collections.Hashtable already answers null for a missing key.
	public class Hashtable : System.Collections.Hashtable
	{
	}
}

public class RoomOptions
{
	public byte MaxPlayers;
	public Hashtable CustomRoomProperties;
	public string[] CustomRoomPropertiesForLobby;
}

// What the lobby shows of a room: a snapshot holding only the properties listed for the lobby.
public class RoomInfo
{
	protected bool open = true;
	int playerCount;

	public string Name { get; private set; }
	public byte MaxPlayers { get; private set; }
	public virtual int PlayerCount { get { return playerCount; } }
	public bool IsOpen { get { return open; } }
	public Hashtable CustomProperties { get; private set; }

	internal RoomInfo(string name, byte maxPlayers, Hashtable properties)
	{
		Name = name;
		MaxPlayers = maxPlayers;
		CustomProperties = properties;
	}

	internal RoomInfo(Room room) : this(room.Name, room.MaxPlayers, room.LobbyProperties())
	{
		open = room.IsOpen;
		playerCount = room.PlayerCount;
	}
}

public class Room : RoomInfo
{
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal int nextActor = 1;
	readonly string[] lobbyKeys;

	/// <summary>
	/// Null CustomRoomProperties or CustomRoomPropertiesForLobby are not handled here, whereas PUN
	/// treats them as empty.
	/// </summary>
	internal Room(string name, RoomOptions options)
		: base(name, options.MaxPlayers, Copy(options.CustomRoomProperties))
	{
		lobbyKeys = options.CustomRoomPropertiesForLobby;
	}

	public override int PlayerCount { get { return players.Count; } }
	public new bool IsOpen { get { return open; } set { open = value; } }
	/// <summary>
	/// A MaxPlayers of 0 counts as full at once; in Photon 0 means no limit.
	/// </summary>
	internal bool IsFull { get { return players.Count >= MaxPlayers; } }

	internal Hashtable LobbyProperties()
	{
		Hashtable listed = new Hashtable();
		foreach (string key in lobbyKeys)
			if (CustomProperties.ContainsKey(key)) listed[key] = CustomProperties[key];
		return listed;
	}

	static Hashtable Copy(Hashtable source)
	{
		Hashtable copy = new Hashtable();
		foreach (System.Collections.DictionaryEntry e in source) copy[e.Key] = e.Value;
		return copy;
	}
}

public class PhotonPlayer
{
	public int ID { get; internal set; }
	public bool IsLocal { get; private set; }
	public Hashtable CustomProperties { get; private set; }

	internal PhotonPlayer(bool isLocal, int id)
	{
		IsLocal = isLocal;
		ID = id;
		CustomProperties = new Hashtable();
	}

	// Merges the given properties.
	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		// A null value is stored as is; Photon removes the key instead.
		foreach (System.Collections.DictionaryEntry e in propertiesToSet)
			CustomProperties[e.Key] = e.Value;
	}

	public static PhotonPlayer Find(int ID)
	{
		foreach (PhotonPlayer p in PhotonNetwork.playerList)
			if (p.ID == ID) return p;
		return null;
	}
}
