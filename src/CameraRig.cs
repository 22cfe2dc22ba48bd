using UnityEngine;
using ControlFreak2;

/// <summary>
/// Third person camera. The rig follows the target and turns left and right, the pivot (child 0)
/// tilts up and down, and the camera (child 0 of the pivot) sits at the camera offset.
/// </summary>
public class CameraRig : Manager<CameraRig>
{
	public enum UpdateFrame
	{
		Update,
		FixedUpdate,
		LateUpdate
	}

	public UpdateFrame updateFrame = UpdateFrame.LateUpdate;

	//degrees per second at full look axis and sensitivity 1
	public float turnSpeed = 180f;
	public float aimTurnMultiplier = 0.5f;
	public float minTilt = -45f, maxTilt = 75f;
	public float offsetSpeed = 8f;

	[Space(5)]
	public float kickMultiplier = 0.1f;
	public float recoverSpeed = 10f;
	public float farAimDistance = 100f;

	private Transform myTransform, pivot, cameraT, farAimTarget, target;
	private Vector3 cameraOffset, currentOffset, shake;
	private float lookAngle, tiltAngle, kick, sensitivity = 1f;
	private bool isActive = false, isAiming = false;

	protected override void ManagerAwake()
	{
		myTransform = transform;
		pivot = myTransform.GetChild(0);
		cameraT = pivot.GetChild(0);
		cameraOffset = currentOffset = cameraT.localPosition;
		lookAngle = myTransform.eulerAngles.y;

		//the point far ahead of the camera that shots aim at when nothing is hit
		farAimTarget = new GameObject("FarAimTarget").transform;
		farAimTarget.parent = cameraT;
		farAimTarget.localPosition = new Vector3(0, 0, farAimDistance);
		farAimTarget.localRotation = Quaternion.identity;
	}

	void Update()
	{
		if(updateFrame == UpdateFrame.Update) UpdateRig();
	}

	void FixedUpdate()
	{
		if(updateFrame == UpdateFrame.FixedUpdate) UpdateRig();
	}

	void LateUpdate()
	{
		if(updateFrame == UpdateFrame.LateUpdate) UpdateRig();
	}

	private void UpdateRig()
	{
		if(!isActive || !target) return;

		float _turn = turnSpeed * sensitivity * (isAiming ? aimTurnMultiplier : 1f) * Time.deltaTime;
		lookAngle += CF2Input.GetAxis("Mouse X") * _turn;
		tiltAngle = Mathf.Clamp(tiltAngle - CF2Input.GetAxis("Mouse Y") * _turn, minTilt, maxTilt);

		//kick and shake wear off, the camera eases to its offset
		kick = Mathf.Lerp(kick, 0f, Time.deltaTime * recoverSpeed);
		shake = Vector3.Lerp(shake, Vector3.zero, Time.deltaTime * recoverSpeed);
		currentOffset = Vector3.Lerp(currentOffset, cameraOffset, Time.deltaTime * offsetSpeed);

		myTransform.position = target.position;
		myTransform.rotation = Quaternion.Euler(0f, lookAngle, 0f);
		pivot.localRotation = Quaternion.Euler(tiltAngle - kick, 0f, 0f);
		cameraT.localPosition = currentOffset + new Vector3(Random.Range(-shake.x, shake.x), Random.Range(-shake.y, shake.y), Random.Range(-shake.z, shake.z));
	}

	public void SetUpdateFrame(UpdateFrame _frame)
	{
		updateFrame = _frame;
	}

	//the rig starts behind the new target
	public void SetTargetTransform(Transform _target)
	{
		target = _target;
		if(target)
			lookAngle = target.eulerAngles.y;
	}

	public void SetActive(bool active)
	{
		isActive = active;
		if(active)
			sensitivity = UserManager.GetInstance().getCameraSensitivity();
	}

	public void SetCameraOffset(Vector3 _offset)
	{
		cameraOffset = _offset;
	}

	//recoil: tilts the view up, then it comes back
	public void Kick(float _amount)
	{
		kick += _amount * kickMultiplier;
	}

	public void Shake(Vector3 _force)
	{
		shake = _force;
	}

	//turning is slower while aiming
	public void Aim(bool _aim)
	{
		isAiming = _aim;
	}

	public Transform getFarAimTarget()
	{
		return farAimTarget;
	}

	public Transform getMainCameraT()
	{
		return cameraT;
	}
}
