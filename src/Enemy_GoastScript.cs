/*
 * Controls an enemy that glides forward until it is within 3 units of the player in z. It then
 * stops, keeps turning to face the player and fires charged shots. Each shot plays the child
 * charge particles for 2 seconds and asks the shared bullet generator to spawn a bullet at the
 * charge point. The returned bullet is kept so that Death can switch it off. Update drives all
 * movement and timing, while Damaged, bomb collisions and the passing check in Update each end in
 * Death, which hides the object.
 */
using UnityEngine;

public class Enemy_GoastScript : MonoBehaviour {

	Transform transf_Enemy1;		//Enemyのトランスフォーム
	Transform transf_Target;		//ターゲットのトランスフォーム
	
	ParticleSystem prtcl_Damage;
	ParticleSystem prtcl_Death;
	ParticleSystem prtcl_Death_Main;
	ParticleSystem prctl_Charge;
	
	EnemyBulletGenerator sc_EnemyBulletGenerator;
	/// <summary>
	/// The bullet from the most recent shot, turned off by Death so it disappears with its owner.
	/// </summary>
	GameObject go_EnemyBullet;

	HPbarScript sc_HPbarScript;		//HPバー

	
	float lifePoint;		//体力
	/// <summary>
	/// Countdown to the next shot while stopped; Init resets it to 6, and later shots reload it to
	/// 7.
	/// </summary>
	float bulletInterval = 6.0f;
	float enemySpeed = 1f;	//敵の移動スピード
	/// <summary>
	/// False while advancing. The first shot sets it, switching Update to the turn-and-shoot
	/// branch.
	/// </summary>
	bool STOP;	//弾を発射したかどうか
	bool firstDamaged;
	bool isDead;

	public void Init(Vector3 pos, float life) {
		transf_Enemy1 = GetComponent<Transform> ();
		transf_Target = GameObject.FindWithTag ("Player").GetComponent<Transform> ();
		
		prtcl_Damage = GameObject.FindWithTag ("Prtcl_Damage").GetComponent<ParticleSystem>();
		
		prtcl_Death = GameObject.Find ("Prtcl_Death").GetComponent<ParticleSystem> ();
		prtcl_Death_Main = GameObject.Find ("Prtcl_Death_Main").GetComponent<ParticleSystem> ();
		
		prctl_Charge = transf_Enemy1.FindChild ("Prtcl_EnemyCharge").GetComponent<ParticleSystem> ();
		
		sc_EnemyBulletGenerator = GameObject.FindWithTag ("E_BulletList").GetComponent<EnemyBulletGenerator>();
		
		// Fixed height 0.6 and yaw 180, so local forward points toward lower z.
		transf_Enemy1.position = new Vector3 (pos.x, 0.6f, pos.z);
		transf_Enemy1.eulerAngles = new Vector3(0, 180, 0);
		lifePoint = life;
		bulletInterval = 6.0f;
		STOP = false;
		firstDamaged = true;
		go_EnemyBullet = null;

		isDead = false;
		//有効にする
		this.gameObject.SetActive (true);
	}
	
	void Update () {
		if (!STOP) {
			// Translate uses local axes, so with yaw 180 this lowers z by enemySpeed units per
			// second.
			transf_Enemy1.Translate(Vector3.forward * enemySpeed * Time.deltaTime);
			// Stops and fires once the enemy is less than 3 units ahead of the player in z, e.g.
			// enemy z 12.9 and player z 10.
			if (transf_Enemy1.position.z - transf_Target.position.z < 3f) {
				//パーティクル表示
				prctl_Charge.Play();
				// StopCharge ends the charge effect 2 seconds later, while the bullet is spawned
				// right away.
				Invoke ("StopCharge", 2f);
				//弾発射
				go_EnemyBullet = sc_EnemyBulletGenerator.Spawn(prctl_Charge.GetComponent<Transform>());
				STOP = true;
			}
		} else {
			// Uses the enemy's own height so LookAt only yaws and never tilts toward the player.
			Vector3 pos = transf_Target.position;
			pos.y = transf_Enemy1.position.y;
			transf_Enemy1.LookAt(pos);
			bulletInterval -= Time.deltaTime;
			if (bulletInterval < 0) {
				//パーティクル表示
				prctl_Charge.Play();
				Invoke ("StopCharge", 2f);
				//弾発射
				go_EnemyBullet = sc_EnemyBulletGenerator.Spawn(prctl_Charge.GetComponent<Transform>());
				// The second shot comes 6 seconds after the first, and every later shot comes 7
				// seconds apart.
				bulletInterval = 7f;
			}
		}
		//見失ったら消す
		if (transf_Enemy1.position.z - transf_Target.position.z < -3f) {
			// Runs every frame in both branches; the enemy despawns once the player is more than 3
			// units past it in z.
			Death();
		}
	}

	//弾発射パーティクル非表示
	void StopCharge() {
		prctl_Charge.Stop ();
	}

	public void Damaged(float damage) {
		if (isDead) {
			return;
		}
		if (firstDamaged && lifePoint - damage > 0) {
			// Same HP-bar rule as below: the bar is created only by a first hit that leaves health
			// above zero, at height offset 0.5.
			sc_HPbarScript = GameObject.FindWithTag ("HP").GetComponent<HPbarControllerScript> ().SpawnHPbar (transf_Enemy1, lifePoint, lifePoint - damage, 0.5f);
			firstDamaged = false;
		}
		lifePoint -= damage;
		if (lifePoint <= 0) {
			GameObject.FindWithTag("Audio").GetComponent<AudioManager> ().PlaySE ("Destroyed");
			//死亡パーティクル
			prtcl_Death.transform.position = transf_Enemy1.position;
			prtcl_Death_Main.transform.position = transf_Enemy1.position + new Vector3 (0, 0.5f, 0);
			prtcl_Death.Emit (40);
			prtcl_Death_Main.Emit (30);
			Death ();
		} else {
			// Reached only while health is positive, which means the bar exists from this hit or
			// an earlier one.
			sc_HPbarScript.UpdateHP (lifePoint);
		}
	}

	void Death() {
		isDead = true;
		if (!firstDamaged) {
			sc_HPbarScript.Delete ();
		}
		// Only the bullet from the latest shot is referenced here.
		if (go_EnemyBullet != null) {
			go_EnemyBullet.GetComponent<EnemyBulletScript> ().SetFalse ();
		}
		this.gameObject.SetActive (false);
	}

	void OnCollisionEnter(Collision col) {
		// A bullet hit only shows the effect at the contact point; lifePoint changes only through
		// Damaged.
		if (col.gameObject.tag == "Bullet") {
			prtcl_Damage.transform.position = col.contacts[0].point;
			prtcl_Damage.Emit (10);
		//爆弾
		} else if (col.gameObject.tag == "Bomb") {
			prtcl_Death.transform.position = transf_Enemy1.position;
			prtcl_Death_Main.transform.position = transf_Enemy1.position + new Vector3 (0, 0.5f, 0);
			prtcl_Death.Emit (40);
			prtcl_Death_Main.Emit (30);
			Death ();
		}
	}
	
	/// <summary>
	/// Places the shared damage particles at the enemy's centre instead of at a contact point.
	/// </summary>
	public void LaserGunParticle() {
		prtcl_Damage.transform.position = transf_Enemy1.position;
		prtcl_Damage.Emit (10);
	}
}
