/*
 * Shows the coin total, capped at 999, as three digit slots, each a list indexed by digit value
 * with one object active at a time. UpdateCoin adds coins, splits the total into digits and swaps
 * the active object in each slot, hiding leading zeros. Update offsets the counter by the camera's
 * movement since Start so it follows the camera.
 */
using UnityEngine;
using System.Collections.Generic;

public class CoinCounterScript : MonoBehaviour {

	private Transform transf_CoinCounter;
	private Transform transf_Camera;
	
	public List<GameObject> list_One;
	public List<GameObject> list_Ten;
	public List<GameObject> list_Hundred;
	
	private GameObject preNum_One;
	private GameObject preNum_Ten;
	private GameObject preNum_Hundred;

	private int coin = 0;
	
	private int one = 0;
	private int ten = 0;
	private int hundred = 0;

	private Vector3 cameraDefaultPos;

	void Awake() {
		
		// At start only the ones slot shows 0; preNum_One is set so the first update can hide it.
		list_Ten[0].SetActive (false);
		list_Hundred [0].SetActive (false);
		
		preNum_One = list_One [0];
	}

	void Start() {
		transf_CoinCounter = GetComponent<Transform> ();
		transf_Camera = Camera.main.GetComponent<Transform> ();
		cameraDefaultPos = transf_Camera.position;
	}

	void Update() {
		transf_CoinCounter.position = transf_Camera.position - cameraDefaultPos;
	}

	public void UpdateCoin(int num) {
		coin += num;

		if (coin > 999) {
			coin = 999;
		}

		one = (coin % 10);
		// Integer division does the split; 207 gives one 7, ten 0, hundred 2, and since hundred is
		// non-zero the tens 0 is still shown.
		ten = (Mathf.FloorToInt(coin / 10)) % 10;
		hundred = (Mathf.FloorToInt(coin / 100)) % 10;

		
		if (preNum_One != null) {
			preNum_One.SetActive (false);
		}
		preNum_One = list_One [one];
		preNum_One.SetActive (true);
		
		if (preNum_Ten != null) {
			preNum_Ten.SetActive (false);
		}
		
		// Totals below 10 stop here with tens and hundreds hidden, e.g. 7.
		if (ten == 0 && hundred == 0) {
			return;
		}
		
		preNum_Ten = list_Ten [ten];
		preNum_Ten.SetActive (true);
		
		
		if (preNum_Hundred != null) {
			preNum_Hundred.SetActive (false);
		}
		
		// Totals below 100 stop here with the hundreds hidden, e.g. 45 shows only 4 and 5.
		if (hundred == 0) {
			return;
		}
		
		preNum_Hundred = list_Hundred [hundred];
		preNum_Hundred.SetActive (true);
	}

	public int NowCoin {
		// The setter adds to the total instead of assigning it, without the 999 cap and without
		// refreshing the digits.
		set {
			coin += value;
		}

		get {
			return coin;
		}
	}
}
