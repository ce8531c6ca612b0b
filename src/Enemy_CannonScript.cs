/*
 * Runs a stationary turret enemy that tracks and shoots at the player. Init places the root at
 * floor height, finds the child turret and nozzle, and starts CheckPos. After 5 seconds, CheckPos
 * checks once a second whether the player has passed the turret and removes it if so. Update turns
 * the turret toward the player inside 5.5 units and fires through EnemyBulletGenerator every 2.5
 * seconds; outside that range the turret spins idly. Damage, bomb hits and Death follow the same
 * pattern as the walking enemies and free the turret's grid cell.
 */
using UnityEngine;
using System.Collections;

/*
 * AI 敵大砲挙動クラス
 * AI Enemy Cannon movement class
 *
 */
public class Enemy_CannonScript : MonoBehaviour 
{
	//----------------
	//定数
	//----------------
	const float defaultHeight = 0.046f;
	const float FIRE_RANGE = 5.5f;
	/// <summary>
	/// Seconds between shots and the value fireTimer resets to, so the first shot comes 2.5 s after
	/// the player enters range.
	/// </summary>
	float fireInterval = 2.5f;
	Transform transf_Enemy_Cannon;
	Transform transf_Nozzle;
	Transform transf_Target;
	ParticleSystem prtcl_Damage;
	ParticleSystem prtcl_Death;
	ParticleSystem prtcl_Death_Main;
	HPbarScript sc_HPbarScript;
	EnemyBulletGenerator sc_EnemyBulletGenerator;
	float lifePoint;
	bool inFireRange;
	float fireTimer;
	bool firstDamaged;
	bool isDead;
	Vector3 lookTarget;
	Quaternion targetRotation;

	/*
	 * Function Init()    初期化関数
	 * Arguments          引数
	 * 1、Vector3 pos     設置位置
	 * 2、float life      ライフ
	 */
	public void Init(Vector3 pos, float life)
	{
		transform.position = new Vector3(pos.x, defaultHeight, pos.z);
		// Rotation and range use this child, while placement and the freed grid cell use the root
		// transform.
		transf_Enemy_Cannon = transform.FindChild("Enemy_Cannon").GetComponent<Transform>();
		transf_Nozzle = transf_Enemy_Cannon.FindChild("Nozzle").GetComponent<Transform>();
		transf_Target = GameObject.FindWithTag("Player").GetComponent<Transform>();
		prtcl_Damage = GameObject.FindWithTag("Prtcl_Damage").GetComponent<ParticleSystem>();
		prtcl_Death = GameObject.Find("Prtcl_Death").GetComponent<ParticleSystem>();
		prtcl_Death_Main = GameObject.Find("Prtcl_Death_Main").GetComponent<ParticleSystem>();
		sc_EnemyBulletGenerator = GameObject.FindWithTag("E_BulletList").GetComponent<EnemyBulletGenerator>();
		lifePoint = life;
		inFireRange = false;
		firstDamaged = true;
		isDead = false;
		fireTimer = fireInterval;

		gameObject.SetActive(true);
		StartCoroutine("CheckPos");
	}//Init
	
	void Update()
	{
		//距離が5.5N以下だったら発射する
		if(Vector3.Distance(transf_Target.position, transf_Enemy_Cannon.position) < FIRE_RANGE)
		{
			lookTarget = transf_Target.position - transf_Enemy_Cannon.position;
			// Zeroes the y of the look vector, so the turret turns only around the vertical axis.
			lookTarget.y = 0f;
			targetRotation = Quaternion.LookRotation(lookTarget, Vector3.up);  
			// Turns a fraction of 10 x deltaTime of the remaining angle each frame, e.g. 1/6 at 60
			// fps, so the turret eases toward the player.
			transf_Enemy_Cannon.rotation = Quaternion.Lerp(transf_Enemy_Cannon.rotation, targetRotation, 10f * Time.deltaTime);
			inFireRange = true;
		}//if
		else
		{
			inFireRange = false;
			// Leaving range resets the timer, so each time the player returns the turret waits a
			// full interval before shooting; meanwhile the turret spins 90 degrees per second.
			fireTimer = fireInterval;
			transf_Enemy_Cannon.Rotate(new Vector3(0f, 90f, 0f) * Time.deltaTime);
		}//else 発射範囲内でなければ

		if(inFireRange == true)
		{
			fireTimer -= Time.deltaTime;
			if(fireTimer < 0)
			{
				//Z位置の差が1.5以下だったら発射する
				if(transf_Target.position.z - transf_Enemy_Cannon.position.z < 1.5f)
				{
					// Fires only if the player is less than 1.5 units further along +z than the
					// turret; the timer resets whether or not a shot is fired.
					sc_EnemyBulletGenerator.SpawnCannonBullet(transf_Nozzle.position, transf_Enemy_Cannon.rotation);
				}//if
				fireTimer = fireInterval;
			}//if
		}//if
	}//Update

	IEnumerator CheckPos ()
	{
		// Delays the first passed-player check by 5 seconds after Init.
		yield return new WaitForSeconds (5f);
		while (true) 
		{
			//Z位置の差が3以上だったら
			if(transf_Target.position.z - transf_Enemy_Cannon.position.z > 3)
			{
				// Death deactivates the object, which halts this loop.
				Death();
			}//if
			yield return new WaitForSeconds (1f);
		}
	}//CheckPos
	
	/*
	 * Function Damaged()   ダメージを受ける
	 * Arguments            引数
	 * 1、float damage      ダメージ
	 */
	public void Damaged (float damage)
	{
		if(isDead)
		{
			return;
		}//if
		
		if(firstDamaged && lifePoint - damage > 0)
		{
			// Bar height offset is 0.9 here; as in the other enemies, the bar appears only on the
			// first hit that leaves life above zero.
			sc_HPbarScript = GameObject.FindWithTag("HP").GetComponent<HPbarControllerScript>().SpawnHPbar
				(transf_Enemy_Cannon, lifePoint, lifePoint - damage, 0.9f);
			firstDamaged = false;
		}//if HPバー生成

		lifePoint -= damage;

		if(lifePoint <= 0)
		{
			GameObject.FindWithTag("Audio").GetComponent<AudioManager>().PlaySE("Destroyed");
			prtcl_Death.transform.position = transf_Enemy_Cannon.position;
			prtcl_Death_Main.transform.position = transf_Enemy_Cannon.position + new Vector3(0f, 0.5f, 0f);
			prtcl_Death.Emit(40);
			prtcl_Death_Main.Emit(30);
			Death();
		}//if
		else
		{
			sc_HPbarScript.UpdateHP(lifePoint);
		}//ダメージを受けたらゲージ更新
	}//Damaged

	/*
	 * Function Death()   死ぬ
	 */
	void Death ()
	{
		isDead = true;
		if(!firstDamaged)
		{
			sc_HPbarScript.Delete();
		}
		// Finds MapGenerator by tag and frees the cell at the rounded root position, row z then
		// column x.
		GameObject.FindWithTag("MapGenerator").GetComponent<MapGenerator>().SetMapListNum(Mathf.RoundToInt(transform.position.z), Mathf.RoundToInt(transform.position.x), 1);
		gameObject.SetActive(false);
	}//Death()

	void OnCollisionEnter (Collision col)
	{
		if (col.gameObject.tag == "Bullet")
		{
			prtcl_Damage.transform.position = col.contacts[0].point;
			prtcl_Damage.Emit(10);
		}//if 弾に当たったらパーティクル
		else if (col.gameObject.tag == "Bomb")
		{
			prtcl_Death.transform.position = transf_Enemy_Cannon.position;
			prtcl_Death_Main.transform.position = transf_Enemy_Cannon.position + new Vector3(0f, 0.5f, 0f);
			prtcl_Death.Emit(40);
			prtcl_Death_Main.Emit(30);
			Death();
		}//else if 爆弾に当たったら死ぬ
	}//OnCollisionEnter

	/*
	 * Function LaserGunParticle()   レーザーガンが当たったときのパーティクル
	 *
	 */
	public void LaserGunParticle()
	{
		prtcl_Damage.transform.position = transf_Enemy_Cannon.position;
		prtcl_Damage.Emit(10);
	}//LaserGunParticle()
	
}//Enemy_CannonScript
