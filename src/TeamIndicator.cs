/*
 * Attaches an indicator to a given parent at a local offset and, each frame, eases its yaw toward
 * the main camera's yaw. Init hides the object and skips setup when told not to initialize, and
 * Update does nothing until setup has run.
 */
using UnityEngine;

public class TeamIndicator : MonoBehaviour 
{
	Transform myTransform;
	Transform cameraTransform;
	public Vector3 offset;

	bool hasInit = false;
	public float aimRotateSpeed = 10f;

	public void Init(bool shouldInit, Transform newParent)
	{
		gameObject.SetActive(shouldInit);

		if(!shouldInit) return;

		cameraTransform = CameraRig.GetInstance().getMainCameraT();

		myTransform = transform;

		hasInit = true;

		transform.parent = newParent;
		transform.localPosition = offset;
	}

	void Update()
	{
		if(!hasInit) return;

		float euler = cameraTransform.eulerAngles.y;
		// Only the Y angle follows the camera; X and Z keep their current values. At 60 fps with
		// speed 10, each frame moves about one sixth of the remaining way.
		myTransform.rotation = Quaternion.Lerp(myTransform.rotation,
			Quaternion.Euler(myTransform.rotation.eulerAngles.x,euler,myTransform.rotation.eulerAngles.z) , Time.deltaTime * aimRotateSpeed);
	}

}
