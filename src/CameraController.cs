/*
 * Makes the camera trail the Player-tagged object with SmoothDamp at a fixed height, with a
 * sideways offset of a fifth of the target's x. While the target's z is not above zero, the camera
 * snaps back to its start position instead. ShakeScreen passes its width to the Wiggler's
 * Initialize in the next LateUpdate, and StopCamera freezes following but not the Wiggler update.
 */
using UnityEngine;
using Fie.Utility;

public class CameraController : MonoBehaviour
{
	private const float cameraTargetDistance = 1.75f;
	private const float cameraBackWeight = 1.5f;

	private Transform transf_Camera;
	private Transform transf_Target;
	private Vector3 defaultPos;
	private Vector3 targetPos;
	private float cameraHeight;
	private Vector3 velocity;
	private bool stopCamera;
	private Wiggler wiggler;

	private float shakeWidth = 0.1f;
	private float cameraSpeed = 0.1f;
	private float fixedCameraPos;
	private bool shake;

	void Awake ()
	{
	}

	void Start ()
	{
		transf_Camera = GetComponent<Transform> ();
		transf_Target = (GameObject.FindWithTag ("Player")).GetComponent<Transform> ();
		wiggler = new Wiggler (transf_Camera);
		cameraHeight = transf_Camera.position.y;
		defaultPos = transf_Camera.position;
		fixedCameraPos = transf_Camera.position.z;
	}

	void Update ()
	{
		if (!stopCamera) {
			if (transf_Target.position.z > 0f) {
				targetPos = transf_Target.position;
				targetPos.y = cameraHeight;
				targetPos.z -= cameraTargetDistance;
				targetPos.x /= 5f;

				if (transf_Target.position.z >= fixedCameraPos) {
					fixedCameraPos = transf_Target.position.z;
				} else {
					// After the target moves back from its furthest z, the camera follows only a
					// third of that distance. With a furthest z of 10 and the target at 7, this
					// gives 7 - 1.75 + 3 / 1.5 = 7.25 instead of 5.25.
					targetPos.z = transf_Target.position.z - cameraTargetDistance + (fixedCameraPos - transf_Target.position.z) / cameraBackWeight;
				}

				transf_Camera.position = Vector3.SmoothDamp (transf_Camera.position, targetPos, ref velocity, cameraSpeed);
			} else {
				transf_Camera.position = defaultPos;
			}
		}
	}

	void LateUpdate ()
	{
		if (shake) {
			wiggler.Initialize (0.4f, 10, Vector3.one * shakeWidth);
			shake = false;
		}
		wiggler.UpdateWiggler (Time.deltaTime);
	}

	public void ShakeScreen (float width)
	{
		shakeWidth = width;
		shake = true;
	}

	public void StopCamera (bool state)
	{
		stopCamera = state;
	}
}
