/*
 * Pre-creates 5 grass objects and 18 flowers, two of each of nine prefabs, as inactive children.
 * Spawn then reuses an inactive one at a given position: grass two times in three, otherwise a
 * flower searched from a random start index with wrap-around. If no inactive decoration of the
 * chosen kind exists, nothing is placed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class DecorationGenerator : MonoBehaviour {
	
	private const int MAX_Grasses = 5;
	private const int MAX_Flowers = 2;

	public Object pf_Grass;
	
	public Object pf_Flower_Red;
	public Object pf_Flower_Blue;
	public Object pf_Flower_Yellow;
	public Object pf_Flower_White_1;
	public Object pf_Flower_White_2;
	public Object pf_Flower_Purple_1;
	public Object pf_Flower_Purple_2;
	public Object pf_Flower_Pink_1;
	public Object pf_Flower_Pink_2;

	public List<DecorationScript> list_Grass;
	public List<DecorationScript> list_Flower;

	private DecorationScript deco;
	
	void Awake() {
		for(int i = 0; i < MAX_Grasses; i++) {
			deco = ((GameObject)Instantiate(pf_Grass)).GetComponent<DecorationScript>();
			deco.transform.parent = transform;
			deco.gameObject.SetActive(false);
			list_Grass.Add(deco);
		}
		
		// Each pass adds the nine flower prefabs in the same order, so the list ends with 18
		// entries.
		for(int i = 0; i < MAX_Flowers; i++) {
			deco = ((GameObject)Instantiate(pf_Flower_Red)).GetComponent<DecorationScript>();
			deco.transform.parent = transform;
			deco.gameObject.SetActive(false);
			list_Flower.Add(deco);

			deco = ((GameObject)Instantiate(pf_Flower_Blue)).GetComponent<DecorationScript>();
			deco.transform.parent = transform;
			deco.gameObject.SetActive(false);
			list_Flower.Add(deco);

			deco = ((GameObject)Instantiate(pf_Flower_Yellow)).GetComponent<DecorationScript>();
			deco.transform.parent = transform;
			deco.gameObject.SetActive(false);
			list_Flower.Add(deco);

			deco = ((GameObject)Instantiate(pf_Flower_White_1)).GetComponent<DecorationScript>();
			deco.transform.parent = transform;
			deco.gameObject.SetActive(false);
			list_Flower.Add(deco);

			deco = ((GameObject)Instantiate(pf_Flower_White_2)).GetComponent<DecorationScript>();
			deco.transform.parent = transform;
			deco.gameObject.SetActive(false);
			list_Flower.Add(deco);

			deco = ((GameObject)Instantiate(pf_Flower_Purple_1)).GetComponent<DecorationScript>();
			deco.transform.parent = transform;
			deco.gameObject.SetActive(false);
			list_Flower.Add(deco);
			
			deco = ((GameObject)Instantiate(pf_Flower_Purple_2)).GetComponent<DecorationScript>();
			deco.transform.parent = transform;
			deco.gameObject.SetActive(false);
			list_Flower.Add(deco);
			
			deco = ((GameObject)Instantiate(pf_Flower_Pink_1)).GetComponent<DecorationScript>();
			deco.transform.parent = transform;
			deco.gameObject.SetActive(false);
			list_Flower.Add(deco);
			
			deco = ((GameObject)Instantiate(pf_Flower_Pink_2)).GetComponent<DecorationScript>();
			deco.transform.parent = transform;
			deco.gameObject.SetActive(false);
			list_Flower.Add(deco);
		}
	}

	public void Spawn(Vector3 pos) {
		// Integer Random.Range(0, 3) yields 0, 1 or 2, so grass is chosen for 1 and 2.
		if(Random.Range (0, 3) != 0) {
			// FirstOrDefault gives null when every grass is active, and the Unity null test below
			// skips it.
			deco = list_Grass.FirstOrDefault(g => g.gameObject.activeSelf == false);
			
			if(deco) {
				deco.Init(pos);
			}
		}
		
		else{
			// The do-while visits each index at most once; with 18 flowers and start 16 it checks
			// 16, 17, 0, 1 and so on until it finds an inactive flower or comes back to 16.
			int start = Random.Range(0, list_Flower.Count);
			int i = start;
			do {
				deco = list_Flower[i];

				i++;

				if(i >= list_Flower.Count) {
					i = 0;
				}
			} while(deco.gameObject.activeSelf && i != start);

			// The loop also ends on returning to start, leaving the last flower it checked, which
			// may still be active, so this test is needed.
			if(deco.gameObject.activeSelf == false) {
				deco.Init(pos);
			}
		}
	}
}
