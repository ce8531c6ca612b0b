/*
 * Places a decoration at pos, moved by up to 0.3 on x and z and raised by 0.046, turned either 0
 * or 90 degrees about y, and hides it once the player is more than 5 units past it on z.
 */
using UnityEngine;
using System.Collections;

public class DecorationScript : MonoBehaviour {
	
	private Transform transf_Deco;
	private Transform transf_Target;
	
	public void Init(Vector3 pos) {
		transf_Deco = GetComponent<Transform> ();
		transf_Target = GameObject.FindWithTag ("Player").GetComponent<Transform> ();
		
		transf_Deco.position = pos + new Vector3 (Random.Range (-0.3f, 0.3f), 0.046f, Random.Range (-0.3f, 0.3f));
		
		// Integer Random.Range(0, 2) yields 0 or 1, giving each rotation half the time.
		if (Random.Range (0, 2) == 0) {
			transf_Deco.eulerAngles = new Vector3 (0, 90f, 0);
		} else {
			transf_Deco.eulerAngles = Vector3.zero;
		}

		gameObject.SetActive (true);		
		StartCoroutine ("CheckPos");
	}
	
	private IEnumerator CheckPos() {
		yield return new WaitForSeconds(5f);
		
		while(true) {
			
			if(transf_Target.position.z - transf_Deco.position.z > 5) {
				gameObject.SetActive(false);
			}
			
			yield return new WaitForSeconds(1f);
		}
	}
}
