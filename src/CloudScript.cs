/*
 * Drives one cloud that is placed 13 units ahead of the player on z, drifts toward negative z
 * every frame at flowSpeed, and hides once the player is more than 7 units past it. Init makes a
 * ground cloud at height 3 with uniform random scale; InitForSkyStage makes a flat, translucent
 * cloud with random height, shape, alpha and speed. startUpdate holds movement back until an Init
 * call has cached the transforms.
 */
using UnityEngine;
using System.Collections;

public class CloudScript : MonoBehaviour {
	
	private Transform transf_Cloud;
	private Transform transf_Target;

	private bool startUpdate = false;
	/// <summary>
	/// Set only by InitForSkyStage; Init keeps the previous value, which is 1 on a fresh object.
	/// </summary>
	private float flowSpeed = 1f;
	
	public void Init() {
		transf_Cloud = GetComponent<Transform> ();
		transf_Target = GameObject.FindWithTag ("Player").GetComponent<Transform> ();
		
		transf_Cloud.position = new Vector3 (Random.Range (-3f, 5.0f), 3f, transf_Target.position.z + 13f);
		// Float Random.Range includes both ends, so the scale lies between 0.7 and 2.
		float scale = Random.Range(0.7f, 2);
		transf_Cloud.localScale = new Vector3(scale, scale, scale);
		
		gameObject.SetActive (true);		
		StartCoroutine ("CheckPos");

		startUpdate = true;
	}

	public void InitForSkyStage() {
		transf_Cloud = GetComponent<Transform> ();
		transf_Target = GameObject.FindWithTag ("Player").GetComponent<Transform> ();
		
		transf_Cloud.position = new Vector3 (Random.Range (-4.0f, 4f), Random.Range(-1.5f, 1f), transf_Target.position.z + 13f);

		transf_Cloud.localScale = new Vector3 (Random.Range (0.5f, 2.5f), Random.Range (0.1f, 0.4f), Random.Range (0.5f, 2.5f));
		// Renderer.material gives this renderer its own material instance, so the random alpha
		// does not affect other clouds.
		GetComponent<MeshRenderer> ().material.color = new Color (1, 1, 1, Random.Range(0.2f, 0.7f));

		flowSpeed = Random.Range (0.5f, 3f);

		gameObject.SetActive (true);		
		StartCoroutine ("CheckPos");
		
		startUpdate = true;
	}
	
	void Update () {
		if (startUpdate == true) {
			transf_Cloud.Translate (-Vector3.forward * flowSpeed * Time.deltaTime, Space.World);
		}
	}
	
	private IEnumerator CheckPos() {
		yield return new WaitForSeconds(5f);
		
		while(true) {
			
			if(transf_Target.position.z - transf_Cloud.position.z > 7) {
				startUpdate = false;
				
				gameObject.SetActive(false);
			}
			
			yield return new WaitForSeconds(1f);
		}
	}
}
