// Stand-in for Photon PUN: PhotonView with RPC delivery on this client, RPC targets, message info and the stream.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public enum PhotonTargets { All, Others, MasterClient }

public struct PhotonMessageInfo
{
}

public class PhotonStream
{
	readonly Queue<object> data;

	public bool isWriting { get; private set; }

	public PhotonStream(bool write)
	{
		isWriting = write;
		data = new Queue<object>();
	}

	// A reading stream over what another stream has written, as the receiving client gets it.
	public PhotonStream(PhotonStream written)
	{
		data = new Queue<object>(written.data);
	}

	public void SendNext(object obj)
	{
		data.Enqueue(obj);
	}

	public object ReceiveNext()
	{
		return data.Dequeue();
	}
}

public class PhotonView : MonoBehaviour
{
	public int viewID;
	// null for a view placed in the scene: those belong to the master client.
	public PhotonPlayer owner { get; internal set; }
	public int ownerId { get { return owner != null ? owner.ID : 0; } }

	// Outside a room every view is mine; in a room, mine when my player owns it (or it is a scene view and I am master).
	public bool isMine
	{
		get { return !PhotonNetwork.inRoom || (owner != null ? owner.IsLocal : PhotonNetwork.isMasterClient); }
	}

	// No other client exists, so only the targets that include this client are delivered.
	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (target == PhotonTargets.All || (target == PhotonTargets.MasterClient && PhotonNetwork.isMasterClient))
			Deliver(methodName, parameters);
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		if (targetPlayer != null && targetPlayer.IsLocal)
			Deliver(methodName, parameters);
	}

	void Deliver(string methodName, object[] parameters)
	{
		bool found = false;
		foreach (MonoBehaviour component in GetComponents<MonoBehaviour>())
		{
			MethodInfo method = FindRPC(component.GetType(), methodName);
			if (method == null || method.GetParameters().Length != parameters.Length) continue;
			found = true;
			method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, parameters, null);
		}
		if (!found)
			Debug.LogError("PhotonView with ID " + viewID + ": no [PunRPC] method \"" + methodName + "\" on " + gameObject.name);
	}

	static MethodInfo FindRPC(Type type, string methodName)
	{
		for (; type != null; type = type.BaseType)
			foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (m.Name == methodName && m.IsDefined(typeof(PunRPC), true))
					return m;
		return null;
	}
}
