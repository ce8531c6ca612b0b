using UnityEngine;
using UnityEngine.UI;
using Fie.Utility;

public class FooCamera : MonoBehaviour {

	public Transform targetTransform;

    /// <summary>
    /// Kept in 0 to 360 by Mathf.Repeat so it never grows without bound.
    /// </summary>
    float angle = 0;               // degree
	float sinWave = 0;
	Wiggler wiggler;

    public float distance = 10.0f; // xz-plane distance from target
    public float altitude = 3.0f;  // altitude from xz-plane
	public Vector3 cameraOffset = Vector3.zero;

    public float rotationSpeedPerSec = 30.0f; // degree
	public float sinWaveSpeedPerSec = 0.5f;  // speed of sinWave

	public Slider InputWiggleDuration;
	public Slider InputWiggleCount;
	public Slider InputWiggleRangeX;
	public Slider InputWiggleRangeY;
	public Slider InputWiggleRangeZ;

	public float wiggleDuration = 0.5f; // seconds
	public int wiggleCount = 10;        // how many times the object wiggles per wiggleDuration seconds
	public Vector3 wiggleRange = Vector3.one;

	// Use this for initialization
	void Start () {
		InputWiggleDuration.value = wiggleDuration;
		InputWiggleCount.value = wiggleCount;
		InputWiggleRangeX.value = wiggleRange.x;
		InputWiggleRangeY.value = wiggleRange.y;
		InputWiggleRangeZ.value = wiggleRange.z;
		// Slider values are copied from fields once here; later slider changes are not read back
		// in this class.
		wiggler = new Wiggler(transform);
	}

    // Update is called once per frame
    // use LateUpdate so as to avoid missaligning when target is moving 
    void LateUpdate () {
        AnimateCamera();
		wiggler.UpdateWiggler(Time.deltaTime);
    }

    void AnimateCamera()
    {
        angle += rotationSpeedPerSec * Time.deltaTime;
        angle = Mathf.Repeat(angle, 360);

		// Mathf.Sin takes radians, so wrapping at 2 pi is one full period and the bob stays smooth.
		sinWave += sinWaveSpeedPerSec * Time.deltaTime;
		sinWave = Mathf.Repeat(sinWave, 2 * Mathf.PI);

		// Orbits the target at radius distance, then offsets, and looks at it.
		transform.position = targetTransform.position + Quaternion.AngleAxis(angle, Vector3.up)
			* (Vector3.forward * distance) + Mathf.Sin(sinWave) * (Vector3.up * altitude)
			+ cameraOffset;

        transform.LookAt(targetTransform.position);
    }
}
