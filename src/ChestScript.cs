/*
 * Runs a pooled treasure chest that the player breaks for coins. Init shows the child model whose
 * name matches, caches scene references, sets hit points by kind and starts CheckPos, which hides
 * the chest once the player is more than 5 units past it on z. Damaged subtracts hit points,
 * creates an HP bar on the first hit that leaves the chest standing, and at zero or below calls
 * Destroyed. Destroyed plays the open animation and particles, pays coins by kind, writes the
 * chest's map cell and deactivates the object one second later. A bomb collision calls Destroyed
 * directly, while a bullet collision just emits damage particles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChestScript : MonoBehaviour {

	private Transform transf_Chest;
	private Transform transf_Target;
	
	private Collider col_Chest;
	private Animator anim_Chest;

	private ParticleSystem prtcl_Damage;
	private ParticleSystem prtcl_ChestDestroyed;
	private ParticleSystem prtcl_Coin;

	private HPbarScript sc_HPbarScript;

	private bool upGetCoins = false;

	private float lifePoint = 3f;
	private string chestName;
	/// <summary>
	/// Stays true until a hit that leaves the chest alive creates the HP bar; Damaged, CheckPos and
	/// Destroyed test it to know whether a bar exists to update or delete.
	/// </summary>
	private bool firstDamaged;

	private bool isDestroyed_Tutorial;

	/// <summary>
	/// The name must match a child object's name, or every child model is hidden; only "Cheap",
	/// "Normal", "Gogeous" and "Mysterious" reset lifePoint, other names keep the previous value.
	/// </summary>
	public void Init(string name, Vector3 pos) {
		foreach(Transform child in transform)
		{
			if(child.name == name)
			{
				child.gameObject.SetActive (true);
			}
			else {
				child.gameObject.SetActive (false);
			}
		}

		transf_Chest = GetComponent<Transform> ();
		transf_Target = GameObject.FindWithTag("Player").GetComponent<Transform> ();

		col_Chest = GetComponent<Collider> ();

		prtcl_Damage = GameObject.FindWithTag ("Prtcl_Damage").GetComponent<ParticleSystem> ();
		prtcl_ChestDestroyed = GameObject.Find ("Prtcl_ChestDestroyed").GetComponent<ParticleSystem> ();
		prtcl_Coin = GameObject.FindWithTag ("Prtcl_Coin").GetComponent<ParticleSystem> ();

		chestName = name;
		// Only x and z come from pos; the height is fixed.
		transf_Chest.position = new Vector3 (pos.x, 0.046f, pos.z);

		col_Chest.enabled = true;

		switch (name) {
		case "Cheap":
			lifePoint = 4f;
			break;
		case "Normal":
			lifePoint = 8f;
			break;
		case "Gogeous":
			lifePoint = 16f;
			break;
		case "Mysterious":
			lifePoint = 3f;
			break;
		}

		firstDamaged = true;

		isDestroyed_Tutorial = false;

		// Activation has to come before StartCoroutine, since Unity cannot start a coroutine on an
		// inactive object; GetComponentInChildren also skips inactive children, so it finds the
		// Animator of the model shown above.
		gameObject.SetActive (true);
		anim_Chest = GetComponentInChildren<Animator> ();
		StartCoroutine ("CheckPos");

		//チュートリアルでの処理
		if (CharacterManager.instance.UsingCharacterNum == 2) {
			// This coroutine breaks the chest automatically once the player comes within 3 units.
			StartCoroutine ("CheckPlayerPos");
		}
	}

	private IEnumerator CheckPos() {
		yield return new WaitForSeconds(5f);

		while(true) {
			// Example: player at z 20 and chest at z 14.5 give 5.5, so the chest hides;
			// deactivation also stops this coroutine.
			if(transf_Target.position.z - transf_Chest.position.z > 5f) {
				
				if(firstDamaged == false) {
					sc_HPbarScript.Delete();
				}
				
				gameObject.SetActive(false);
			}
			
			yield return new WaitForSeconds(1f);
		}
	}

	private IEnumerator CheckPlayerPos() {
		yield return new WaitForSeconds(1f);
		
		while(true) {
			if(Vector3.Distance(transf_Target.position, transf_Chest.position) < 3) {
				// 999 is larger than every hit point value set in Init, so the chest is destroyed
				// without an HP bar being spawned.
				Damaged(999f);
				StopCoroutine("CheckPlayerPos");
			}
			
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	public void Damaged(float damage) {
		
		// The bar starts from the current points and shows the points left after the hit, e.g.
		// Normal 8 hit for 3 gives 8 to 5. A first hit that kills fails this test, so no bar is
		// made, and Destroyed skips Delete because firstDamaged is still true.
		if(firstDamaged == true && lifePoint - damage > 0) {
			sc_HPbarScript = GameObject.FindWithTag ("HP").GetComponent<HPbarControllerScript>().SpawnHPbarObj(transf_Chest, lifePoint, lifePoint - damage, 0.9f);
			firstDamaged = false;
		}
		
		lifePoint -= damage;
		
		if(lifePoint <= 0) {
			Destroyed ();
		}
		else {
			// Points remain here, so the branch above has already created the bar on this hit or
			// an earlier one.
			sc_HPbarScript.UpdateHP(lifePoint);
		}
	}
	
	private void Destroyed() {
		if(firstDamaged == false) {
			sc_HPbarScript.Delete();
		}
		
		anim_Chest.SetTrigger("Open_t");
		prtcl_ChestDestroyed.transform.position = transf_Chest.position + new Vector3(0f, 0.7f, 0f);
		prtcl_ChestDestroyed.Emit(50);
		col_Chest.enabled = false;
		// Stopping the tutorial proximity check keeps it from calling Damaged on a chest that is
		// already opening.
		StopCoroutine ("CheckPlayerPos");
		
		switch (chestName) {
		case "Cheap":
			// Integer Random.Range excludes its maximum: Cheap pays 1 to 4 coins, or 3 to 8 with
			// upGetCoins; Normal 3 to 7 or 6 to 14; Gogeous 6 to 10 or 13 to 24. Mysterious pays
			// nothing.
			int coin = upGetCoins ? Random.Range (3, 9) : Random.Range (1, 5);
			prtcl_Coin.transform.position = transf_Chest.position;
			prtcl_Coin.Emit (coin);
			GameObject.FindWithTag ("CoinCounter").GetComponent<CoinCounterScript> ().UpdateCoin (coin);
			AudioManager.instance.PlaySE ("GetCoin");
			break;

		case "Normal":
			coin = upGetCoins ? Random.Range (6, 15) : Random.Range (3, 8);
			prtcl_Coin.transform.position = transf_Chest.position;
			prtcl_Coin.Emit (coin);
			GameObject.FindWithTag ("CoinCounter").GetComponent<CoinCounterScript> ().UpdateCoin (coin);
			AudioManager.instance.PlaySE ("GetCoin");
			break;

		case "Gogeous":
			coin = upGetCoins ? Random.Range (13, 25) : Random.Range (6, 11);
			prtcl_Coin.transform.position = transf_Chest.position;
			prtcl_Coin.Emit (coin);
			GameObject.FindWithTag ("CoinCounter").GetComponent<CoinCounterScript> ().UpdateCoin (coin);
			AudioManager.instance.PlaySE ("GetCoin");
			break;

		case "Mysterious":
			break;
		}
		
		// The cell is addressed by rounded z, then rounded x; a chest at x 1.4, z 12.6 calls
		// SetMapListNum(13, 1, 1).
		GameObject.FindWithTag ("MapGenerator").GetComponent<MapGenerator>().SetMapListNum(Mathf.RoundToInt(transf_Chest.position.z), Mathf.RoundToInt(transf_Chest.position.x), 1);
		
		// The one-second delay lets the open animation and particles play before the object
		// returns to the pool.
		Invoke ("SetFalse", 1f);
	}
	
	private void SetFalse() {
		gameObject.SetActive (false);
	}

	private void OnCollisionEnter(Collision col) {
		
		if (col.gameObject.tag == "Bullet") {
			// A bullet hit places damage particles at the first contact point; no hit points are
			// taken here.
			prtcl_Damage.transform.position = col.contacts[0].point;
			prtcl_Damage.Emit (10);
		}
		
		else if (col.gameObject.tag == "Bomb") {
			Destroyed();
		}
		
	}

	public void LaserGunParticle() {
		prtcl_Damage.transform.position = transf_Chest.position;
		prtcl_Damage.Emit (10);
	}
}
