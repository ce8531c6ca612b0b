/*
 * Places a pickup coin at pos, spins it at 90 degrees per second around y, bobs it up and down,
 * and hides it once the player is more than 5 units past it on z.
 */
using UnityEngine;
using System.Collections;

public class CoinScript : MonoBehaviour {

	private Transform transf_Coin;
	private Transform transf_Target;

	public void Init(int num, Vector3 pos) {
		transf_Coin = GetComponent<Transform> ();
		transf_Target = GameObject.FindWithTag ("Player").GetComponent<Transform> ();
		
		transf_Coin.position = new Vector3 (pos.x, 0.5f, pos.z);
		
		gameObject.SetActive (true);		
		StartCoroutine ("CheckPos");
	}
	
	void Update() {
		transf_Coin.eulerAngles = new Vector3 (0f, Time.time * 90f, 0f);
		// (sin + 2) / 4 keeps the height between 0.25 and 0.75, replacing the 0.5 set in Init from
		// the first frame.
		transf_Coin.position = new Vector3 (transf_Coin.position.x, (Mathf.Sin(Time.time) + 2f) / 4f, transf_Coin.position.z);
	}
	
	private IEnumerator CheckPos() {
		yield return new WaitForSeconds(5f);
		
		while(true) {
			
			if(transf_Target.position.z - transf_Coin.position.z > 5) {
				gameObject.SetActive(false);
			}
			
			yield return new WaitForSeconds(1f);
		}
	}
}
