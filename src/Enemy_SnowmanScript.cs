using UnityEngine;

/// <summary>
/// Empty behaviour.
/// </summary>
public class Enemy_SnowmanScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
