using UnityEngine;

public class TranslateObject : MonoBehaviour {

	// Update is called once per frame
	void Update () {

		// X sweeps back and forth between -7 and 7 at 2 units per second; y and z are kept.
		transform.position = new Vector3(Mathf.PingPong(Time.time * 2, 14) - 7, transform.position.y, transform.position.z);
	
	}
}
