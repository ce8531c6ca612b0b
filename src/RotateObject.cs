using UnityEngine;

public class RotateObject : MonoBehaviour {

	public bool rotate=true;

	void Start () {
		rotate=true;
	}
	
	// Update is called once per frame
	void Update () {

		if(rotate){
			// Turns 7 degrees per second about the local up axis, independent of frame rate.
			transform.Rotate(Vector3.up * (7 * Time.deltaTime));
		}

	}
}
