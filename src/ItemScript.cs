/*
 * Drives a collectible item on the map. One of two initialisers places and activates it, a
 * collision with the player applies the effect chosen by its name, and Delete returns its grid
 * cell to grass and deactivates it. Init grows the item in over one second with iTween, calling
 * UpdateValue on each step and EnableItem at the end, while InitImmediately goes straight to full
 * size and calls EnableItem. Until EnableItem runs, the collider is off and the item neither spins
 * nor can be picked up. The CheckPos coroutine, started by both initialisers, removes items the
 * player has left behind.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ItemScript : MonoBehaviour {
	private Transform transf_Item;
	private Collider col_Item;
	private Transform transf_Target;
	private PlayerBombScript sc_PlayerBombScript;

	private string itemName;

	/// <summary>
	/// Set by EnableItem; it gates the spin in Update.
	/// </summary>
	private bool move = false;
	/// <summary>
	/// Seconds spent spinning, which Update turns into a yaw of 90 degrees per second, e.g. 2 s
	/// gives 180 degrees.
	/// </summary>
	private float rotateTimer = 0;

		public void Init(string name, Vector3 pos) {
		transf_Item = GetComponent<Transform> ();
		col_Item = GetComponent<Collider> ();
		// Cached player transform, read by CheckPos for the distance test and by OnCollisionEnter
		// for the effects; an object tagged Player must exist or this line throws.
		transf_Target = GameObject.FindWithTag ("Player").GetComponent<Transform> ();

		// The collider stays off until the grow-in finishes, so the player cannot collect a
		// half-grown item.
		col_Item.enabled = false;
		move = false;
		transf_Item.position = pos;
		itemName = name;

		// Activation comes before StartCoroutine because Unity cannot start a coroutine on an
		// inactive object.
		gameObject.SetActive (true);

		StartCoroutine ("CheckPos");

		// Tweens from 0 to 1 over one second; UpdateValue applies each value and EnableItem runs
		// at the end.
		iTween.ValueTo (gameObject, iTween.Hash (
			"from", 0f,
			"to", 1f,
			"time", 1f,
			"onupdate", "UpdateValue",
			"oncomplete", "EnableItem"

		));
	}

	public void InitImmediately(string name, Vector3 pos) {
		transf_Item = GetComponent<Transform> ();
		col_Item = GetComponent<Collider> ();
		transf_Target = GameObject.FindWithTag ("Player").GetComponent<Transform> ();

		col_Item.enabled = false;
		// Placed straight at the resting height and full scale that UpdateValue reaches at value
		// 1.
		transf_Item.position = new Vector3(pos.x, 0.5f, pos.z);
		itemName = name;

		// Names matching neither branch keep their current scale; SpeedUp and SpeedDown pass the
		// Contains("Speed") test.
		if (itemName == "Heal" || itemName == "Bomb") {
			transf_Item.localScale = new Vector3(0.02f, 0.02f, 0.02f);
		}else if(itemName.Contains("Gun") || itemName.Contains("Speed") || itemName == "Barrier" || itemName == "Invisible") {
			transf_Item.localScale = new Vector3(0.025f, 0.025f, 0.025f);
		}

		gameObject.SetActive (true);

		StartCoroutine ("CheckPos");
		EnableItem ();
	}

	/// <summary>
	/// Called by iTween with the tween value: height is value*0.5 and scale is value times the
	/// type's base size, e.g. at 0.5 a Heal sits at y 0.25 with scale 0.01.
	/// </summary>
	void UpdateValue(float value) {
		transf_Item.position = new Vector3 (transf_Item.position.x, value * 0.5f, transf_Item.position.z);
		if (itemName == "Heal" || itemName == "Bomb") {
			transf_Item.localScale = new Vector3(value, value, value) * 0.02f;
		}else if(itemName.Contains("Gun") || itemName.Contains("Speed") || itemName == "Barrier" || itemName == "Invisible") {
			transf_Item.localScale = new Vector3(value, value, value) * 0.025f;
		}
	}

	void EnableItem() {
		col_Item.enabled = true;
		move = true;
	}

	void Update() {
		if (move) {
			rotateTimer += Time.deltaTime;

			transf_Item.eulerAngles = new Vector3 (0, rotateTimer * 90, 0);
		}
	}

	/// <summary>
	/// Waits 5 s after spawning, then once a second deletes the item when the player is more than
	/// 10 units further along z, e.g. player z 25 and item z 14. Deactivating the object in Delete
	/// ends this loop, since Unity stops coroutines on inactive objects.
	/// </summary>
	IEnumerator CheckPos() {
		yield return new WaitForSeconds(5);
		while (true) {
			if (transf_Target.position.z - transf_Item.position.z > 10) {
				Delete ();
			}
			yield return new WaitForSeconds (1);
		}
	}

	void OnCollisionEnter(Collision col) {
		if (col.gameObject.tag == "Player") {
			// Each case passes a fixed index to the first-pickup check, shows the UI notice and
			// saves it so it appears only once, then applies its effect.
			switch (itemName) {
			case "Heal":
				int num=3;
				if(GameManager.instance.CheckFirstGetItem(num)){
					GameObject.FindWithTag("Canvas").GetComponent<UIScript>().FirstGetItem(num);
					GameManager.instance.SaveFirstGetItem(num);
				}

				// Heal adds 2 life points.
				transf_Target.GetComponent<CartController> ().UpdatePlayerLife (2);
				transf_Target.GetComponent<CartController> ().StatusUp ();
				break;
			case "PowerGun":
				num=6;
				if(GameManager.instance.CheckFirstGetItem(num)){
					GameObject.FindWithTag("Canvas").GetComponent<UIScript>().FirstGetItem(num);
					GameManager.instance.SaveFirstGetItem(num);
				}

				transf_Target.GetComponent<CartController> ().ChangeGun ("Power");
				GameObject.FindWithTag ("BulletGenerator").GetComponent<BulletGenerator> ().ChangeBullet ("Power");
				transf_Target.GetComponent<CartController> ().StatusUp ();
				break;
			case "SpeedGun":
				num=7;
				if(GameManager.instance.CheckFirstGetItem(num)){
					GameObject.FindWithTag("Canvas").GetComponent<UIScript>().FirstGetItem(num);
					GameManager.instance.SaveFirstGetItem(num);
				}

				transf_Target.GetComponent<CartController> ().ChangeGun ("Speed");
				GameObject.FindWithTag ("BulletGenerator").GetComponent<BulletGenerator> ().ChangeBullet ("Speed");
				transf_Target.GetComponent<CartController> ().StatusUp ();
				break;
			case "LaserGun":
				num=8;
				if(GameManager.instance.CheckFirstGetItem(num)){
					GameObject.FindWithTag("Canvas").GetComponent<UIScript>().FirstGetItem(num);
					GameManager.instance.SaveFirstGetItem(num);
				}

				transf_Target.GetComponent<CartController> ().ChangeGun ("Laser");
				GameObject.FindWithTag ("BulletGenerator").GetComponent<BulletGenerator> ().ChangeBullet ("Laser");
				transf_Target.GetComponent<CartController> ().StatusUp ();
				break;
			case "Bomb":
				num=1;
				if(GameManager.instance.CheckFirstGetItem(num)){
					GameObject.FindWithTag("Canvas").GetComponent<UIScript>().FirstGetItem(num);
					GameManager.instance.SaveFirstGetItem(num);
				}

				GameObject.FindWithTag("Bomb").GetComponent<BombScript>().SetPlayerBomb();
				break;
			case "Barrier":
				num=0;
				if(GameManager.instance.CheckFirstGetItem(num)){
					GameObject.FindWithTag("Canvas").GetComponent<UIScript>().FirstGetItem(num);
					GameManager.instance.SaveFirstGetItem(num);
				}

				transf_Target.GetComponent<CartController> ().EnableBarrier ();
				break;
			case "Invisible":
				num=2;
				// In tutorial levels the first-pickup notice is neither shown nor saved for this
				// item, and the effect goes to the tutorial cart controller instead.
				if(GameManager.instance.CheckFirstGetItem(num) && !Application.loadedLevelName.Contains("Tutorial")){
					GameObject.FindWithTag("Canvas").GetComponent<UIScript>().FirstGetItem(num);
					GameManager.instance.SaveFirstGetItem(num);
				}

				if(Application.loadedLevelName.Contains("Tutorial")){
					GameObject.FindWithTag ("Player").GetComponent<CartController_Tutorial> ().EnableInvisible ();
				}else{
					transf_Target.GetComponent<CartController> ().EnableInvisible ();
				}
				break;
			case "SpeedUp":
				num=4;
				if(GameManager.instance.CheckFirstGetItem(num)){
					GameObject.FindWithTag("Canvas").GetComponent<UIScript>().FirstGetItem(num);
					GameManager.instance.SaveFirstGetItem(num);
				}

				transf_Target.GetComponent<CartController> ().ChangeSpeed (0.5f);
				break;
			case "SpeedDown":
				num=5;
				if(GameManager.instance.CheckFirstGetItem(num)){
					GameObject.FindWithTag("Canvas").GetComponent<UIScript>().FirstGetItem(num);
					GameManager.instance.SaveFirstGetItem(num);
				}

				transf_Target.GetComponent<CartController> ().ChangeSpeed (-0.5f);
				break;
			// Unknown names still play the pickup sound and are removed below.
			default:
				break;

			}
			GameObject.FindWithTag ("Audio").GetComponent<AudioManager> ().PlaySE ("GetItem");
			Delete ();
		}
	}

	void Delete() {
		// Frees the item's grid cell by passing the rounded z first and the rounded x second, e.g.
		// position (3.4, 0.5, 12.6) passes 13 and 3. The object is only deactivated, so Init can
		// reuse it.
		GameObject.FindWithTag ("MapGenerator").GetComponent<MapGenerator> ().SetMapListNum (Mathf.RoundToInt (transf_Item.position.z), Mathf.RoundToInt (transf_Item.position.x), MAP.Grass);
		gameObject.SetActive (false);
	}
}
