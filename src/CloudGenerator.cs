/*
 * Pools 10 ground clouds and 20 sky clouds as inactive children and reuses them in round-robin
 * order. SpawnCloud initializes the next ground cloud every 2 to 5 seconds. ChangeCloudMode stops
 * that loop, resets the shared index to 0 and starts SpawnCloudForSky, which cycles the sky pool
 * every 0.5 to 2 seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CloudGenerator : MonoBehaviour {
	
	private const int MAX_Clouds = 10;
	private const int MAX_Cloud_forSky = 20;
	
	public Object pf_Cloud;
	public Object pf_Cloud_forSky;
	
	public List<CloudScript> list_Clouds;
	public List<CloudScript> list_Cloud_forSky;

	/// <summary>
	/// Scratch reference used while filling the pools.
	/// </summary>
	private CloudScript C;
	
	private int count = 0;
	
	void Start() {
		for(int i = 0; i < MAX_Clouds; i++) {
			C = ((GameObject)Instantiate(pf_Cloud)).GetComponent<CloudScript>();
			C.transform.parent = transform;
			C.gameObject.SetActive(false);
			list_Clouds.Add(C);
		}

		for(int i = 0; i < MAX_Cloud_forSky; i++) {
			C = ((GameObject)Instantiate(pf_Cloud_forSky)).GetComponent<CloudScript>();
			C.transform.parent = transform;
			C.gameObject.SetActive(false);
			list_Cloud_forSky.Add(C);
		}
		
		StartCoroutine ("SpawnCloud");
	}
	
	private IEnumerator SpawnCloud() {
		
		while(true) {
			CloudScript cloud = list_Clouds[count];
			
			// A cloud that is still active is re-initialized and moved back ahead of the player.
			if(cloud) {
				cloud.Init();
			}
			
			count += 1;
			
			if(count >= MAX_Clouds) {
				count = 0;
			}
			
			yield return new WaitForSeconds(Random.Range(2f, 5f));
		}
		
	}

	private IEnumerator SpawnCloudForSky() {
		
		while(true) {
			CloudScript cloud = list_Cloud_forSky[count];
			
			if(cloud) {
				cloud.InitForSkyStage();
			}
			
			count += 1;
			
			if(count >= MAX_Cloud_forSky) {
				count = 0;
			}
			
			yield return new WaitForSeconds(Random.Range(0.5f, 2f));
		}
		
	}

	public void ChangeCloudMode() {
		StopCoroutine ("SpawnCloud");
		count = 0;
		StartCoroutine ("SpawnCloudForSky");
	}

}
