/*
 * Controls an enemy that rises 2.3 units over 2 seconds and then moves toward the player in steps.
 * Update turns it every frame to face the player horizontally. Once Ready sets move, Update picks
 * a point every 2 seconds that lies moveSpeed units along the direction to the player at height
 * 0.3, and eases toward it with SmoothDamp. After the player passes it in z, the step shrinks to
 * 0.5. CheckPos despawns it when the player is 5 units ahead, and Damaged and bomb hits end in
 * Death, which hides it and removes its HP bar.
 */
using UnityEngine;
using System.Collections;

public class Enemy_PhantomScript : MonoBehaviour {

	Transform transf_Phantom;		//自分のトランスフォーム
	Transform transf_Target;		//ターゲットのトランスフォーム
	
	ParticleSystem prtcl_Damage;
	ParticleSystem prtcl_Death;
	ParticleSystem prtcl_Death_Main;

	HPbarScript sc_HPbarScript;		//HPバー

	float lifePoint;			//体力
	bool move;					//動くかどうか
	float moveSpeed = 2f;		//ターゲットへ動くスピード
	Vector3 targetPos;			//ターゲットの位置
	/// <summary>
	/// SmoothDamp's running velocity, carried between frames by the ref argument.
	/// </summary>
	Vector3 velocity;
	bool firstDamaged;
	bool isDead;
	float moveInterval = 2f;	//移動間隔
	
	public void Init(Vector3 pos, float life) {
		transf_Phantom = GetComponent<Transform> ();
		transf_Target = GameObject.FindWithTag ("Player").GetComponent<Transform> ();
		
		prtcl_Damage = GameObject.FindWithTag ("Prtcl_Damage").GetComponent<ParticleSystem>();
		
		prtcl_Death = GameObject.Find ("Prtcl_Death").GetComponent<ParticleSystem> ();
		prtcl_Death_Main = GameObject.Find ("Prtcl_Death_Main").GetComponent<ParticleSystem> ();
		
		// Height -2 plus the 2.3 rise ends at 0.3, the same height Update gives each step target.
		transf_Phantom.position = new Vector3 (pos.x, -2.0f, pos.z);
		lifePoint = life;
		moveSpeed = 2.0f;
		// Negative so that Update picks a step on the first moving frame instead of waiting 2
		// seconds.
		moveInterval = -1;
		move = false;
		firstDamaged = true;
		isDead = false;
		//有効にする
		this.gameObject.SetActive (true);
		//位置更新
		iTween.MoveAdd(this.gameObject, iTween.Hash("amount", new Vector3(0f, 2.3f, 0f), "time", 2f, "oncomplete", "Ready"));
		StartCoroutine ("CheckPos");
	}

	void Ready () {
		move = true;
	}
	
	void Update () {
		// The target's y is replaced with the phantom's own, so it only yaws; this runs even
		// before Ready.
		transf_Phantom.LookAt (new Vector3 (transf_Target.position.x, transf_Phantom.position.y, transf_Target.position.z));
		if (move) {
			moveInterval -= Time.deltaTime;
			//一定間隔ごとにはターゲットの方を向きながら移動する
			if (moveInterval < 0) {
				// Example: phantom at (0,0.3,10), player at (0,0.3,4) and speed 2 give a target of
				// (0,0.3,8). The line after then forces y to 0.3.
				targetPos = ((transf_Target.position - transf_Phantom.position).normalized) * moveSpeed + transf_Phantom.position;	//移動位置
				targetPos.y = 0.3f;
				moveInterval = 2f;
			}
			// Smooth time is 0.2 s, so the phantom reaches the step quickly and then waits there
			// until the next pick.
			transf_Phantom.position = Vector3.SmoothDamp (transf_Phantom.position, targetPos, ref velocity, 0.2f);
			if (transf_Target.position.z > transf_Phantom.position.z) {
				// From now on, steps are 0.5 units long; only Init sets moveSpeed back to 2.
				moveSpeed = 0.5f;
			}
		}
	}
	
	/// <summary>
	/// Waits 3 seconds, then once a second despawns the phantom when the player's z exceeds its own
	/// by more than 5.
	/// </summary>
	IEnumerator CheckPos() {
		yield return new WaitForSeconds (3.0f);
		for(;;) {
			if (transf_Target.position.z - transf_Phantom.position.z > 5f) {
				Death ();
			}
			yield return new WaitForSeconds (1.0f);
		}
	}

	public void Damaged(float damage) {
		if (isDead) {
			return;
		}
		if (firstDamaged && lifePoint - damage > 0) {
			// The bar is created only by a first hit that leaves health above zero, at height
			// offset 0.9.
			sc_HPbarScript = GameObject.FindWithTag ("HP").GetComponent<HPbarControllerScript> ().SpawnHPbar (transf_Phantom, lifePoint, lifePoint - damage, 0.9f);
			firstDamaged = false;
		}
		lifePoint -= damage;
		if (lifePoint <= 0) {
			GameObject.FindWithTag("Audio").GetComponent<AudioManager> ().PlaySE ("Destroyed");
			//死亡パーティクル
			prtcl_Death.transform.position = transf_Phantom.position;
			prtcl_Death_Main.transform.position = transf_Phantom.position + new Vector3 (0, 0.1f, 0);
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
			// A bomb kills outright, skipping lifePoint and the destroyed sound.
			prtcl_Death.transform.position = transf_Phantom.position;
			prtcl_Death_Main.transform.position = transf_Phantom.position + new Vector3 (0, 0.1f, 0);
			prtcl_Death.Emit (40);
			prtcl_Death_Main.Emit (30);
			Death ();
		}
	}
	
	/// <summary>
	/// Places the shared damage particles at the phantom's centre instead of at a contact point.
	/// </summary>
	public void LaserGunParticle() {
		prtcl_Damage.transform.position = transf_Phantom.position;
		prtcl_Damage.Emit (10);
	}
}
