/*
 * Runs a pooled boss missile. BossController brings it to life through Init, then Update steers it
 * at the player at a fixed height, and the CheckPos coroutine removes it once it falls behind.
 * Player gun hits only throw sparks; real damage comes through Damaged, which spawns a floating HP
 * bar on the first hit the missile survives. Every exit goes through Delete, which hides the
 * object so the same instance can be fired again with another Init.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BossBulletScript : MonoBehaviour {

	private Transform transf_Bullet;
	private Transform transf_Target;

	private ParticleSystem prtcl_Damage;
	private ParticleSystem prtcl_Death;
	private ParticleSystem prtcl_Death_Main;

	private HPbarScript sc_HPbarScript;


	private float lifePoint;
	private float bulletSpeed;
	private bool firstDamaged;


	/// <summary>
	/// The same instance is set up again on every shot, so the target and particle systems are
	/// looked up each time. The missile starts at 0.01 scale and grows to 0.05 over one second.
	/// </summary>
	public void Init (Vector3 nozzlePos, float life, float speed) {

		transf_Bullet = GetComponent<Transform>();
		transf_Target = GameObject.FindWithTag ("Player").GetComponent<Transform>();

		prtcl_Damage = GameObject.FindWithTag ("Prtcl_Damage").GetComponent<ParticleSystem>();
		prtcl_Death = GameObject.Find ("Prtcl_Death").GetComponent<ParticleSystem>();
		prtcl_Death_Main = GameObject.Find ("Prtcl_Death_Main").GetComponent<ParticleSystem>();

		transf_Bullet.position = new Vector3(nozzlePos.x, 0.4f, nozzlePos.z);
		bulletSpeed = speed;
		transf_Bullet.localScale = new Vector3(0.01f, 0.01f, 0.01f);
		lifePoint = life;
		firstDamaged = true;
		gameObject.SetActive(true);

		iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(0.05f, 0.05f, 0.05f), "time", 1.0f));

		// Delete deactivates the object, which stops this coroutine in Unity, so each Init has to
		// start it again.
		StartCoroutine("CheckPos");
	}


	void Update () {
	
		transf_Bullet.LookAt(new Vector3 (transf_Target.position.x, transf_Bullet.position.y, transf_Target.position.z));
		// Moves bulletSpeed units per second toward the player, then pins y back to 0.4 so the
		// player's height cannot lift or sink the missile.
		transf_Bullet.position += (transf_Target.position - transf_Bullet.position).normalized * bulletSpeed * Time.deltaTime;
		transf_Bullet.position = new Vector3(transf_Bullet.position.x, 0.4f, transf_Bullet.position.z);

		if (Vector3.Distance(transf_Bullet.position, transf_Target.position) < 0.3f) {
			Delete();
		}
	}


	private IEnumerator CheckPos () {
	
		yield return new WaitForSeconds(3.0f);

		while (true) {
			// Checks once per second after a three-second grace period. With the player at z 20, a
			// missile at z 16.5 is more than 3 behind (17 > 16.5) and is removed.
			if (transf_Target.position.z - 3.0f > transf_Bullet.position.z) {
				Delete();
			}
			yield return new WaitForSeconds(1.0f);
		}
	}


	void OnCollisionEnter (Collision col) {
	
		if (col.gameObject.tag == "Bullet") {
			prtcl_Damage.transform.position = col.contacts[0].point;
			prtcl_Damage.Emit(10);
		
		} else if (col.gameObject.tag == "Player") {
			Delete();
		
		} else if (col.gameObject.tag == "Bomb") {
			prtcl_Death.transform.position = transf_Bullet.position;
			prtcl_Death_Main.transform.position = transf_Bullet.position + new Vector3(0.0f, 0.2f, 0.0f);
			prtcl_Death.Emit(30);
			prtcl_Death_Main.Emit(20);
			Delete();
		}
	}


	public void LaserGunParticle () {
		
		prtcl_Damage.transform.position = transf_Bullet.position;
		prtcl_Damage.Emit(10);
	}


	public void Damaged (float damage) {

		// firstDamaged also means "no HP bar yet". A bar is spawned only when the first hit leaves
		// life above zero, so a lethal first hit never creates one.
		if (firstDamaged && lifePoint - damage > 0.0f) {
			sc_HPbarScript = GameObject.FindWithTag ("HP").GetComponent<HPbarControllerScript> ().SpawnHPbar (transf_Bullet, lifePoint, lifePoint - damage, 0.5f);
			firstDamaged = false;
		}

		lifePoint -= damage;

		if (lifePoint <= 0.0f) {
			if (!firstDamaged) {
				sc_HPbarScript.Delete ();
			}

			GameObject.FindWithTag("Audio").GetComponent<AudioManager>().PlaySE("Destroyed");
			prtcl_Death.transform.position = transf_Bullet.position;
			prtcl_Death_Main.transform.position = transf_Bullet.position + new Vector3(0.0f, 0.5f, 0.0f);
			prtcl_Death.Emit(40);
			prtcl_Death_Main.Emit(30);

			Delete();

		} else {
			sc_HPbarScript.UpdateHP(lifePoint);
		}
	}


	void Delete () {

		if (!firstDamaged) {
			sc_HPbarScript.Delete();
		}

		// Clearing the physics motion lets the next Init start the missile from rest.
		GetComponent<Rigidbody>().velocity = Vector3.zero;
		GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
		gameObject.SetActive(false);
	}
}
