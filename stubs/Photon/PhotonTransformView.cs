// Stand-in for Photon PUN: PhotonTransformView position and rotation models and controls (as NetworkPlayer uses them).
using UnityEngine;

[System.Serializable]
public class PhotonTransformViewPositionModel
{
	public bool SynchronizeEnabled = true;
}

public class PhotonTransformViewPositionControl
{
	// The share of the way to the received position covered in one second.
	const float LerpSpeed = 10f;
	Vector3 networkPosition;
	bool received;

	// How far the received position moved since the one received before it.
	public Vector3 moveDirection { get; private set; }

	// NetworkPlayer itself reads the model (SynchronizeEnabled).
	public PhotonTransformViewPositionControl(PhotonTransformViewPositionModel model)
	{
	}

	public void OnPhotonSerializeView(Vector3 currentPosition, PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			stream.SendNext(currentPosition);
			return;
		}
		Vector3 position = (Vector3)stream.ReceiveNext();
		moveDirection = received ? position - networkPosition : Vector3.zero;
		networkPosition = position;
		received = true;
	}

	// The position for this frame, moved from the current one towards the received one.
	public Vector3 UpdatePosition(Vector3 currentPosition)
	{
		if (!received) return currentPosition;
		return Vector3.Lerp(currentPosition, networkPosition, LerpSpeed * Time.deltaTime);
	}
}

[System.Serializable]
public class PhotonTransformViewRotationModel
{
	public bool SynchronizeEnabled = true;
	// NetworkPlayer blends towards the received angle at Time.deltaTime * rotSpeed.
	public float rotSpeed = 10f;
}

public class PhotonTransformViewRotationControl
{
	float networkY;
	bool received;

	// NetworkPlayer itself reads the model (SynchronizeEnabled, rotSpeed).
	public PhotonTransformViewRotationControl(PhotonTransformViewRotationModel model)
	{
	}

	public void OnPhotonSerializeView(float currentY, PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			stream.SendNext(currentY);
			return;
		}
		networkY = (float)stream.ReceiveNext();
		received = true;
	}

	// The received Y angle (the caller does the blending); the current one until something arrived.
	public float GetYRotation(float currentY)
	{
		return received ? networkY : currentY;
	}
}
