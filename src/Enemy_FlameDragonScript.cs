/*
 * Drives a fire-breathing enemy that a spawner reuses by calling Init. Init looks up the player,
 * the shared particle systems and the bullet generator, places the dragon below ground facing
 * inward along x, and tweens it up 2.3 units. When the tween finishes, Ready starts SpitFire,
 * which launches a fireball from the nozzle every 1.5 seconds. CheckPos runs alongside and removes
 * the dragon once the player is more than 5 units past it in z. Damaged creates an HP bar on the
 * first non-lethal hit and updates it after that, and Death hides the object and deletes that bar
 * if one exists.
 */
using UnityEngine;
using System.Collections;

public class Enemy_FlameDragonScript : MonoBehaviour {
	/// <summary>
	/// Seconds between fireballs in SpitFire.
	/// </summary>
	const float FIRE_INTERVAL = 1.5f;
	Transform transf_FlameDragon;		//自分のトランスフォーム
	Transform transf_Nozzle;			//炎の射出口
	Transform transf_Target;			//自機のトランスフォーム
	ParticleSystem prtcl_Damage;
	ParticleSystem prtcl_Death;
	ParticleSystem prtcl_Death_Main;
	HPbarScript sc_HPbarScript;			//HPバー
	EnemyBulletGenerator sc_EnemyBulletGenerator;
	
	float lifePoint;		//体力
	/// <summary>
	/// True until the first non-lethal hit creates sc_HPbarScript; Death reads it to know whether
	/// there is a bar to delete.
	/// </summary>
	bool firstDamaged;
	/// <summary>
	/// Set by Death so that Damaged calls arriving after the dragon is hidden do nothing.
	/// </summary>
	bool isDead;
	
	public void Init(Vector3 pos, float life) {
		transf_FlameDragon = GetComponent<Transform> ();
		transf_Nozzle = transf_FlameDragon.FindChild ("Nozzle").GetComponent<Transform> ();
		transf_Target = GameObject.FindWithTag ("Player").GetComponent<Transform> ();
		
		prtcl_Damage = GameObject.FindWithTag ("Prtcl_Damage").GetComponent<ParticleSystem>();
		
		prtcl_Death = GameObject.Find ("Prtcl_Death").GetComponent<ParticleSystem> ();
		prtcl_Death_Main = GameObject.Find ("Prtcl_Death_Main").GetComponent<ParticleSystem> ();
		
		sc_EnemyBulletGenerator = GameObject.FindWithTag ("E_BulletList").GetComponent<EnemyBulletGenerator>();
		
		// Height -3.3 plus the 2.3 rise of the tween ends the dragon at -1.0.
		transf_FlameDragon.position = new Vector3 (pos.x, -3.3f, pos.z);
		// Yaw 90 faces +x when spawned at negative x, and yaw 270 faces -x otherwise, so fireballs
		// that use this rotation head toward x = 0.
		if (pos.x < 0) {
			transf_FlameDragon.eulerAngles = new Vector3 (0, 90, 0);
		} else {
			transf_FlameDragon.eulerAngles = new Vector3 (0, 270, 0);
		}
		lifePoint = life;
		firstDamaged = true;
		isDead = false;
		//有効にする
		this.gameObject.SetActive (true);
		//位置更新
		iTween.MoveAdd(this.gameObject, iTween.Hash("amount", new Vector3(0f, 2.3f, 0f), "time", 1f, "oncomplete", "Ready"));
		// The position check starts now, during the rise; firing waits for Ready.
		StartCoroutine ("CheckPos");
	}
	
	/// <summary>
	/// Called through iTween's oncomplete after the 1-second rise, so firing starts only once the
	/// dragon has emerged.
	/// </summary>
	void Ready() {
		StartCoroutine ("SpitFire");
	}
	
	/// <summary>
	/// The first fireball fires at once, then one every FIRE_INTERVAL. The loop ends when
	/// deactivation stops the coroutine.
	/// </summary>
	IEnumerator SpitFire() {
		for (;;) {
			sc_EnemyBulletGenerator.SpawnFireball (transf_Nozzle.position, transf_FlameDragon.rotation);
			yield return new WaitForSeconds (FIRE_INTERVAL);
		}
	}
	
	/// <summary>
	/// Waits 3 seconds, then once a second despawns the dragon when the player's z exceeds its own
	/// by more than 5, e.g. player z 12 and dragon z 6.5.
	/// </summary>
	IEnumerator CheckPos() {
		yield return new WaitForSeconds (3.0f);
		for(;;) {
			if (transf_Target.position.z - transf_FlameDragon.position.z > 5f) {
				Death ();
			}
			yield return new WaitForSeconds (1.0f);
		}
	}
	
	void OnCollisionEnter(Collision col) {
		if (col.gameObject.tag == "Bullet") {
			// A bullet hit only shows the effect at the first contact point; this handler leaves
			// lifePoint unchanged.
			prtcl_Damage.transform.position = col.contacts[0].point;
			prtcl_Damage.Emit (10);
		//爆弾
		} else if (col.gameObject.tag == "Bomb") {
			// A bomb kills outright without lowering lifePoint or playing the destroyed sound.
			prtcl_Death.transform.position = transf_FlameDragon.position;
			prtcl_Death_Main.transform.position = transf_FlameDragon.position + new Vector3 (0, 0.5f, 0);
			prtcl_Death.Emit (40);
			prtcl_Death_Main.Emit (30);
			Death ();
		}
	}
	
	public void LaserGunParticle() {
		prtcl_Damage.transform.position = transf_FlameDragon.position;
		prtcl_Damage.Emit (10);
	}
	
	public void Damaged(float damage) {
		if (isDead) {
			return;
		}
		// The bar is created only by a hit that leaves health above zero, and it starts from the
		// old and new values. For example, life 10 and damage 3 spawn a bar going from 10 to 7 at
		// offset 2.1. A first hit that kills skips this, and firstDamaged stays true.
		if (firstDamaged && lifePoint - damage > 0) {
			sc_HPbarScript = GameObject.FindWithTag ("HP").GetComponent<HPbarControllerScript> ().SpawnHPbar (transf_FlameDragon, lifePoint, lifePoint - damage, 2.1f);
			firstDamaged = false;
		}
		lifePoint -= damage;
		if (lifePoint <= 0) {
			GameObject.FindWithTag("Audio").GetComponent<AudioManager> ().PlaySE ("Destroyed");
			//死亡パーティクル
			prtcl_Death.transform.position = transf_FlameDragon.position;
			prtcl_Death_Main.transform.position = transf_FlameDragon.position + new Vector3 (0, 0.5f, 0);
			prtcl_Death.Emit (40);
			prtcl_Death_Main.Emit (30);
			Death ();
		} else {
		// Reached only while lifePoint > 0, which means the block above has already created the
		// bar on this hit or an earlier one.
		sc_HPbarScript.UpdateHP (lifePoint);
		}
	}

	/// <summary>
	/// Deactivating the object also stops CheckPos and SpitFire, and isDead blocks damage until the
	/// next Init.
	/// </summary>
	void Death() {
		isDead = true;
		if (!firstDamaged) {
			sc_HPbarScript.Delete ();
		}
		this.gameObject.SetActive (false);
	}
}
