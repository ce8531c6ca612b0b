/*
 * Every second calls Init on the next cloud in an inspector-filled list and wraps to the start at
 * the end. The list must hold at least one entry, since index 0 is read on the first pass.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CloudsManager : MonoBehaviour {
		
	public List<CloudScript> list_Clouds;
	
	private int count = 0;
	
	void Start() {
		StartCoroutine ("SpawnCloud");
	}
	
	private IEnumerator SpawnCloud() {
		
		while(true) {
			CloudScript cloud = list_Clouds[count];
			
			if(cloud) {
				cloud.Init();
			}
			
			count += 1;
			
			if(count >= list_Clouds.Count) {
				count = 0;
			}
			
			yield return new WaitForSeconds(1f);
		}
		
	}
}
