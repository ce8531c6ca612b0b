using UnityEngine;

public class WaterScript : MonoBehaviour {
	
	private Transform transf_Water;
	

	// Use this for initialization
	void Start ()
	{
		transf_Water = GetComponent<Transform> ();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// y = (sin(t/4) − 2) × 0.5 bobs between −1.5 and −0.5, with one full cycle every 8π ≈ 25
		// seconds; x and z are kept.
		transf_Water.position = new Vector3 (transf_Water.position.x, ( ( Mathf.Sin (Time.time / 4.0f) - 2.0f ) * 0.5f), transf_Water.position.z);
	}

}
