/*
 * Controls a stationary enemy that grows in over 0.5 seconds and fires light balls at the player.
 * Update keeps it turned toward the player around the vertical axis and counts down attackTimer.
 * When the timer runs out while the priest is still ahead of the player in z, the Attack coroutine
 * plays the child charge particles for chargingTime. Attack then spawns a light ball at the charge
 * point, aimed along the priest's facing. CheckPos removes the priest once the player is more than
 * 5 units past it, and Damaged, bomb collisions and CheckPos all go through Death, which hides it
 * and deletes its HP bar if one was shown.
 */
using UnityEngine;
using System.Collections;

public class Enemy_PriestScript : MonoBehaviour {
	Transform transf_Priest;		//自分のトランスフォーム
	Transform transf_Target;		//ターゲットのトランスフォーム
	
	ParticleSystem prtcl_Damage;
	ParticleSystem prtcl_Death;
	ParticleSystem prtcl_Death_Main;
	ParticleSystem prtcl_Charge;
	
	EnemyBulletGenerator sc_EnemyBulletGenerator;
	HPbarScript sc_HPbarScript;		//HPバー
	
	float lifePoint;
	/// <summary>
	/// Seconds between attack starts. This is longer than chargingTime, so one charge ends before
	/// the next begins.
	/// </summary>
	float attackInterval = 3.0f;
	float attackTimer;
	float chargingTime = 1.5f;

	bool firstDamaged;
	bool isDead;

	public void Init(Vector3 pos, float life) {
		transf_Priest = GetComponent<Transform> ();
		transf_Target = GameObject.FindWithTag ("Player").GetComponent<Transform> ();
		
		prtcl_Damage = GameObject.FindWithTag ("Prtcl_Damage").GetComponent<ParticleSystem>();
		
		prtcl_Death = GameObject.Find ("Prtcl_Death").GetComponent<ParticleSystem> ();
		prtcl_Death_Main = GameObject.Find ("Prtcl_Death_Main").GetComponent<ParticleSystem> ();

		sc_EnemyBulletGenerator = GameObject.FindWithTag ("E_BulletList").GetComponent<EnemyBulletGenerator>();

		transf_Priest.position = new Vector3 (pos.x, 0.4f, pos.z);
		// Starts at 0.01 scale so that the ScaleTo below grows it to 0.035 over 0.5 s.
		transf_Priest.localScale = new Vector3 (0.01f, 0.01f, 0.01f);
		transf_Priest.eulerAngles = new Vector3 (0, 180, 0);
		lifePoint = life;
		// The first attack starts about 0.5 s after Init, as the grow-in finishes.
		attackTimer = 0.5f;
		firstDamaged = true;
		isDead = false;
		//有効にする
		this.gameObject.SetActive (true);
		//拡大表示
		iTween.ScaleTo(this.gameObject, new Vector3(0.035f, 0.035f, 0.035f), 0.5f);
		StartCoroutine ("CheckPos");
		// GetComponentInChildren also searches the priest's own object and returns the first
		// ParticleSystem found. The charge effect must therefore be the first one found.
		prtcl_Charge = GetComponentInChildren<ParticleSystem> ();
	}

	
	void Update () {
		transf_Priest.LookAt (transf_Target);
		// Keeps only the yaw from LookAt so the model does not pitch toward the player.
		transf_Priest.eulerAngles = new Vector3 (0, transf_Priest.eulerAngles.y, 0);

		attackTimer -= Time.deltaTime;
		if (attackTimer < 0f) {
			// Once the player has passed, no attack starts and the timer stays expired, so this
			// check repeats every frame until CheckPos despawns the priest.
			if (transf_Priest.position.z > transf_Target.position.z) {
				StartCoroutine("Attack");
				attackTimer = attackInterval;
			}
		}
	}
	/// <summary>
	/// Waits 2 seconds, then once a second hides the priest when its z is more than 5 below the
	/// player's.
	/// </summary>
	IEnumerator CheckPos() {
		yield return new WaitForSeconds (2.0f);
		for(;;) {
			if (transf_Priest.position.z < transf_Target.position.z - 5f) {
				Death ();
			}
			yield return new WaitForSeconds (1.0f);
		}
	}

	IEnumerator Attack() {
		prtcl_Charge.Play ();
		yield return new WaitForSeconds (chargingTime);
		prtcl_Charge.Stop ();
		// Clear removes the particles still alive, so the charge effect vanishes as the ball
		// appears.
		prtcl_Charge.Clear ();
		// If the priest is hidden during the charge wait, deactivation stops this coroutine and no
		// ball is spawned.
		sc_EnemyBulletGenerator.SpawnLightBall (prtcl_Charge.transform.position, transf_Priest.rotation);
	}

	public void Damaged(float damage) {
		if (isDead) {
			return;
		}
		if (firstDamaged && lifePoint - damage > 0) {
			// The bar is created only by a first hit that leaves health above zero, at height
			// offset 1.
			sc_HPbarScript = GameObject.FindWithTag ("HP").GetComponent<HPbarControllerScript> ().SpawnHPbar (transf_Priest, lifePoint, lifePoint - damage, 1f);
			firstDamaged = false;
		}
		lifePoint -= damage;
		if (lifePoint <= 0) {
			GameObject.FindWithTag("Audio").GetComponent<AudioManager> ().PlaySE ("Destroyed");
			//死亡パーティクル
			prtcl_Death.transform.position = transf_Priest.position;
			prtcl_Death_Main.transform.position = transf_Priest.position + new Vector3 (0, 0.5f, 0);
			prtcl_Death.Emit (40);
			prtcl_Death_Main.Emit (30);
			Death ();
		} else {
			// Health is positive here, so the bar was created by this hit or an earlier one.
			sc_HPbarScript.UpdateHP (lifePoint);
		}
	}
	
	void Death() {
		isDead = true;
		if (!firstDamaged) {
			sc_HPbarScript.Delete ();
		}
		this.gameObject.SetActive (false);
	}

	void OnCollisionEnter(Collision col) {
		if (col.gameObject.tag == "Bullet") {
			prtcl_Damage.transform.position = col.contacts[0].point;
			prtcl_Damage.Emit (10);
		//爆弾
		} else if (col.gameObject.tag == "Bomb") {
			prtcl_Death.transform.position = transf_Priest.position;
			// On a bomb kill the main burst sits 0.1 up, lower than the 0.5 used in Damaged;
			// lifePoint and the sound are skipped.
			prtcl_Death_Main.transform.position = transf_Priest.position + new Vector3 (0, 0.1f, 0);
			prtcl_Death.Emit (40);
			prtcl_Death_Main.Emit (30);
			Death ();
		}
	}

	/// <summary>
	/// Places the shared damage particles at the priest's centre instead of at a contact point.
	/// </summary>
	public void LaserGunParticle() {
		prtcl_Damage.transform.position = transf_Priest.position;
		prtcl_Damage.Emit (10);
	}
}
