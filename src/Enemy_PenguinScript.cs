/*
 * Runs a spinning enemy that rises 2.5 units from below its spawn point and then slides across the
 * ground toward the player. Update spins it at 720 degrees per second from Init onward. Once
 * iTween's oncomplete calls Ready, Update also moves it horizontally at moveSpeed toward the
 * player's current position. After the player's z gets more than 0.5 ahead of it, or after it
 * collides with the player, touchedPlayer reverses the direction so it moves straight away from
 * the player. CheckPos waits 5 seconds and then despawns it once the player is 5 units ahead in z.
 * Damage and bombs end in Death, which hides it and removes any HP bar.
 */
using UnityEngine;
using System.Collections;

public class Enemy_PenguinScript : MonoBehaviour {
	
	Transform transf_Enemy3;		//自分のトランスフォーム
	Transform transf_Target;		//ターゲットのトランスフォーム
	
	ParticleSystem prtcl_Damage;
	ParticleSystem prtcl_Death;
	ParticleSystem prtcl_Death_Main;
	
	HPbarScript sc_HPbarScript;		//HPバー
	
	/// <summary>
	/// Set true by Init and never cleared in this class, so the spin in Update runs whenever the
	/// object is active.
	/// </summary>
	bool move;		//ペンギンが動き出してるか
	/// <summary>
	/// Set by Ready; until then the penguin spins in place during the rise.
	/// </summary>
	bool following;		//ペンギンがプレイヤーを追いかけ始めたか
	bool firstDamaged;
	bool isDead;
	
	float lifePoint;		//体力
	float rotationTimer;	//回転タイマー
	float moveSpeed;		//移動スピード
	float fixTargetPosition_x;
	float fixTargetPosition_z;
	
	Vector3 targetPos;		//目標位置
	Vector3 fix_targetPos;	//補正した目標位置（プレイヤーを抜けて後ろに行った時など）
	Vector3 moveDirection;	//正規化した方向ベクトル
	/// <summary>
	/// Once set, movement is reversed away from the player until the next Init.
	/// </summary>
	bool touchedPlayer;
	
	public void Init(Vector3 pos, float life) {
		transf_Enemy3 = GetComponent<Transform> ();
		transf_Target = GameObject.FindWithTag ("Player").GetComponent<Transform> ();
		
		prtcl_Damage = GameObject.FindWithTag ("Prtcl_Damage").GetComponent<ParticleSystem>();
		
		prtcl_Death_Main = GameObject.Find ("Prtcl_Death_Main").GetComponent<ParticleSystem> ();
		prtcl_Death = GameObject.Find ("Prtcl_Death").GetComponent<ParticleSystem> ();
		
		// Starts 2 units below the given position, so the 2.5 rise leaves it 0.5 above pos.
		transf_Enemy3.position = pos + new Vector3 (0, -2f, 0);
		lifePoint = life;
		move = true;
		following = false;
		moveSpeed = 1.5f;
		firstDamaged = true;
		isDead = false;
		touchedPlayer = false;
		
		fix_targetPos = transf_Target.position - transf_Enemy3.position;
		fix_targetPos.y = 0f;
		
		//有効にする
		this.gameObject.SetActive (true);
		//位置更新
		iTween.MoveAdd(this.gameObject, iTween.Hash("amount", new Vector3(0f, 2.5f, 0f), "time", 1f, "oncomplete", "Ready"));
		// CheckPos starts now, during the rise, giving the penguin 5 seconds before it can be
		// despawned.
		StartCoroutine ("CheckPos");
	}

	/// <summary>
	/// iTween oncomplete target; lets Update start moving after the 1-second rise.
	/// </summary>
	void Ready () {
		following = true;
	}
	
	void Update () {
		if (move) {
			rotationTimer += Time.deltaTime;
			// The angle is absolute, 720 degrees per second of rotationTimer. This is why the
			// translation below uses world space, not the spinning local axes.
			transf_Enemy3.eulerAngles = new Vector3 (0f, 720f, 0f) * rotationTimer;
			if (following) {
				targetPos = transf_Target.position;
				// The vector is normalized before y is zeroed, so a height difference slows
				// horizontal motion. For example, offset (3,4,0) normalizes to (0.6,0.8,0), which
				// leaves 0.6 of moveSpeed.
				moveDirection = (targetPos - transf_Enemy3.position).normalized;
				moveDirection.y = 0;
				if (touchedPlayer) {
					// After passing or touching the player, the penguin heads directly away from
					// them at the same speed.
					moveDirection *= -1;
				} else {
					// Counts as passed once the player's z exceeds the penguin's by more than 0.5.
					if (transf_Target.position.z - transf_Enemy3.position.z > 0.5f) {
						touchedPlayer = true;
					}
				}
				transf_Enemy3.Translate (moveDirection * moveSpeed * Time.deltaTime, Space.World);
			}
		}
	}

	/// <summary>
	/// After 5 seconds, checks once a second and despawns when the player is more than 5 units
	/// ahead in z.
	/// </summary>
	IEnumerator CheckPos() {
		yield return new WaitForSeconds (5f);
		for(;;) {
			if (transf_Target.position.z - transf_Enemy3.position.z > 5f) {
				Death ();
			}
			yield return new WaitForSeconds (1.0f);
		}
	}
	
	IEnumerator FixTargetPos() {
		for (;;) {
			targetPos = transf_Target.position;
			if (Vector3.Distance (transf_Enemy3.position, transf_Target.position) < 0.5f) {
				targetPos = -targetPos - fix_targetPos;
				StopCoroutine("FixTargetPos");
			}
			yield return new WaitForEndOfFrame ();
		}
	}

	public void Damaged(float damage) {
		if (isDead) {
			return;
		}
		if (firstDamaged && lifePoint - damage > 0) {
			// The bar is created only by a first hit that leaves health above zero, at height
			// offset 0.7; a first hit that kills shows no bar.
			sc_HPbarScript = GameObject.FindWithTag ("HP").GetComponent<HPbarControllerScript> ().SpawnHPbar (transf_Enemy3, lifePoint, lifePoint - damage, 0.7f);
			firstDamaged = false;
		}
		lifePoint -= damage;
		if (lifePoint <= 0) {
			GameObject.FindWithTag("Audio").GetComponent<AudioManager> ().PlaySE ("Destroyed");
			//死亡パーティクル
			prtcl_Death.transform.position = transf_Enemy3.position;
			prtcl_Death_Main.transform.position = transf_Enemy3.position + new Vector3 (0, 0.5f, 0);
			prtcl_Death.Emit (40);
			prtcl_Death_Main.Emit (30);
			Death ();
		} else {
			// Health is positive here, so the block above has already created the bar.
			sc_HPbarScript.UpdateHP (lifePoint);
		}
	}

	void Death() {
		isDead = true;
		if (!firstDamaged) {
			sc_HPbarScript.Delete ();
		}
		transf_Enemy3.gameObject.SetActive (false);
	}
	
	void OnCollisionEnter(Collision col) {
		// Contact with the player also switches to fleeing; this check runs before the bullet and
		// bomb checks.
		if (col.collider.tag == "Player" && !touchedPlayer) {
			touchedPlayer = true;
		}
		if (col.gameObject.tag == "Bullet") {
			prtcl_Damage.transform.position = col.contacts[0].point;
			prtcl_Damage.Emit (10);
		//爆弾
		} else if (col.gameObject.tag == "Bomb") {
			// A bomb kills outright, without changing lifePoint or playing the destroyed sound.
			prtcl_Death.transform.position = transf_Enemy3.position;
			prtcl_Death_Main.transform.position = transf_Enemy3.position + new Vector3 (0, 0.5f, 0);
			prtcl_Death.Emit (40);
			prtcl_Death_Main.Emit (30);
			Death ();
		}
	}
	
	/// <summary>
	/// Places the shared damage particles at the penguin's centre instead of at a contact point.
	/// </summary>
	public void LaserGunParticle() {
		prtcl_Damage.transform.position = transf_Enemy3.position;
		prtcl_Damage.Emit (10);
	}
}
