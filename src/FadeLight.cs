/*
 * Dims the assigned light linearly from intensity 4 at Awake to 0 after maxTime seconds, where it
 * stays.
 */
using UnityEngine;

public class FadeLight : MonoBehaviour {

	public Light lightToDim;
	public float maxTime = 30f;
	float mEndTime;
	float mStartTime;

	void Awake ()
	{
		mStartTime = Time.time;
		mEndTime = mStartTime + maxTime;
	}

	void Update ()
	{
		if (lightToDim)
		{
			lightToDim.intensity = Mathf.InverseLerp(mEndTime, mStartTime, Time.time)*4f;
		}
	}
}
