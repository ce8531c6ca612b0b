/*
 * Drives the boss fight. Init pools the missiles, pillars and special weapon, then the boss glides
 * in for eleven seconds before StartBossBattle turns it, enables its collider and shows its HP
 * bar. From then on Update keeps the boss in front of the player or handles the current move, and
 * picks a random action whenever actionTimer runs out. The flags keepFrontPos, attacking and
 * specialCharging are passed between the action methods and the iTween or Invoke callbacks that
 * end them. Once life reaches zero, Death and the Death_toGetOut coroutine stop all activity and
 * play the retreat.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class BossController : MonoBehaviour {

	public Object pf_Bullet;
	public Object pf_Pillar;
	public Object pf_SpecialWeapon;

	public List<BossBulletScript> list_Bullet;
	public List<PropScript> list_Pillar;

	public Transform transf_Nozzle_R;
	public Transform transf_Nozzle_L;
	public MeshRenderer mesh_Boss;
	public ParticleSystem prtcl_Damage;
	public ParticleSystem prtcl_Death;
	public ParticleSystem prtcl_Death_Main;
	public ParticleSystem prtcl_Summmon;
	public ParticleSystem prtcl_BossExplosion;
	public ParticleSystem prtcl_MisslePuff;
	public HPbarControllerScript sc_HPbarControllerScript;
	public MapGenerator sc_MapGenerator;
	public Material[] mat_Boss;
	public ParticleSystem prtcl_Stone;


	private Transform transf_Boss;
	private Transform transf_Target;

	private BossBulletScript bullet;
	private PropScript pillar;
	private BossSpecialWeaponScript specialWeapon;

	// Action patterns: attack, missile, summon, stone pillar, special weapon
	private string[] actionPatterns = new string[] {"attack", "missile", "summon", "pillar", "special"};
	private string actionName;


	private Vector3 moveTargetPos;
	private Vector3 moveVelocity;
	private Vector3 appearVelocity;
	private Vector3 deathPosition;

	private float totalDamage;

	private float actionTimer;
	private float bulletLife;
	private float bulletSpeed;
	private float lifePoint;
	private int pillarCount;
	private float attackPoint;

	private int bombDamage;

	private bool attacking;
	private bool specialCharging;
	private bool isStartBossBattle;
	private bool isDead;
	private bool isGettingOut;


	private const float MAX_LIFE_POINT = 1000f;
	private const float DEFAULT_Y_POSITION = 0.4f;
	private const float START_Y_POSITION = 1.2f;
	private const float STONE_PILLAR_LIFE = 10.0f;
	private const float APPEAR_TIME = 11.0f;
	private const float HEAL_HP_RATIO = 0.2f;
	private const float BOOS_FROND_POSITION = 5.5f;
	private const float DEFAULT_ATTACK_POINT = 2.5f;

	public float moveSpeed = 1.6f;
	private float actionInterval = 6.0f;
	private float startBulletLife = 5.0f;					// Initial bullet life
	private float startBulletSpeed = 1.8f;					// Initial bullet speed
	private float attackSpeed = 1.0f;
	private float attackReturnSpeed = 1.0f;

	private bool keepFrontPos = true;
	private bool isAppearTime = true;

	private float DEATH_MOVE_TIME = 10.0f;

	/// <summary>
	/// Places the boss 8 units behind the player at height 1.2 with its collider off, so it cannot
	/// be hit while it flies in.
	/// </summary>
	public void Init () {

		AudioManager.instance.ControllBGM ("FadeOut");
		AudioManager.instance.ControllBGM ("Boss");

		transf_Boss = GetComponent<Transform>();
		transf_Target = GameObject.FindWithTag ("Player").GetComponent<Transform>();

		transf_Boss.position = new Vector3(0.0f, START_Y_POSITION, transf_Target.position.z - 8.0f);
		transf_Boss.eulerAngles = Vector3.zero;
		GetComponent<Collider>().enabled = false;

		actionTimer = actionInterval;
		bulletLife = startBulletLife;
		bulletSpeed = startBulletSpeed;
		pillarCount = 1;
		totalDamage = 0.0f;
		attackPoint = DEFAULT_ATTACK_POINT;
		
		int bombLevel = WeaponLevelManager.instance.LoadWeaponLevel(10);
		
		// Character 3 gets one extra bomb level; level 5 plus this bonus (6) keeps the highest damage.
		if (CharacterManager.instance.UsingCharacterNum == 3) {
			bombLevel += 1;
		}
		
		switch (bombLevel) {
			
		case 1:
			bombDamage = 20;
			break;
			
		case 2:
			bombDamage = 35;
			break;
			
		case 3:
			bombDamage = 50;
			break;
			
		case 4:
			bombDamage = 65;
			break;
			
		case 5:
		case 6:
			bombDamage = 80;
			break;
		// Any level outside 1–6, such as 0, falls back to the lowest damage.
		default:
			bombDamage = 20;
			break;
		}

		lifePoint = MAX_LIFE_POINT;

		// Only two missiles exist, and the missile action always reuses slots 0 and 1, so at most
		// two are in flight at once.
		for (int i = 0; i < 2; i++) {
			bullet = ((GameObject)Instantiate (pf_Bullet)).GetComponent<BossBulletScript> ();
			bullet.gameObject.SetActive (false);
			list_Bullet.Add (bullet);
		}

		for (int i = 0; i < 10; i++) {
			pillar = ((GameObject)Instantiate (pf_Pillar)).GetComponent<PropScript> ();
			pillar.gameObject.SetActive (false);
			list_Pillar.Add (pillar);
		}

		specialWeapon = ((GameObject)Instantiate (pf_SpecialWeapon)).GetComponent<BossSpecialWeaponScript> ();
		specialWeapon.gameObject.SetActive (false);

		gameObject.SetActive(true);

		// The delay matches the smooth time of the entrance move in Update, so the battle starts
		// about when the boss arrives.
		Invoke ("StartBossBattle", APPEAR_TIME);
	}


	void StartBossBattle () {

		isAppearTime = false;
		// Turns the boss 180 degrees over one second through Rotating, so it faces back toward the
		// player.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 180.0f, "time", 1, "easetype", "easeOutQuad", "onupdate", "Rotating"));

		GetComponent<Collider>().enabled = true;

		sc_HPbarControllerScript.SpawnHPbarBoss (MAX_LIFE_POINT, lifePoint);

		isStartBossBattle = true;
	}


	void Rotating (float value) {

		transf_Boss.eulerAngles = new Vector3(0.0f, value, 0.0f);
	}


	void Update () {

		if (isDead) {
			return;
		}

		if (isAppearTime) {	
			// The target works out to (0, player y, player z + 45): centred on x and 45 units
			// ahead of the player.
			transf_Boss.position = Vector3.SmoothDamp (transf_Boss.position, transf_Target.position + new Vector3 (-transf_Target.position.x, 0.0f, 45.0f), ref appearVelocity, 11.0f);
			return;
		}

		if (!isStartBossBattle) {
			return;
		}

		// Only one mode runs per frame, in the order shown: front-hover first, then charging, then
		// the return from an attack. The hover bobs between y 0.2 and 0.6 and stays 5.5 ahead of
		// the player.
		if (keepFrontPos) {
			// The bob amplitude is 0.2, so y moves between 0.2 and 0.6.
			moveTargetPos = new Vector3 (transf_Target.position.x, DEFAULT_Y_POSITION + Mathf.Sin(Time.time) * 0.2f, transf_Target.position.z + BOOS_FROND_POSITION);
			transf_Boss.position = Vector3.SmoothDamp (transf_Boss.position, moveTargetPos, ref moveVelocity, moveSpeed);

		} else if (specialCharging) {
			moveTargetPos = new Vector3 (transf_Boss.position.x, DEFAULT_Y_POSITION, transf_Target.position.z + 5.0f);
			transf_Boss.position = Vector3.SmoothDamp (transf_Boss.position, moveTargetPos, ref moveVelocity, moveSpeed);

		} else if (attacking) {
			transf_Boss.position = Vector3.SmoothDamp (transf_Boss.position, new Vector3 (transf_Target.position.x, DEFAULT_Y_POSITION, transf_Target.position.z + 6.0f), ref moveVelocity, attackReturnSpeed);
		}

		// The timer keeps running during attacks and charging, so a new action can begin before
		// the previous one has finished.
		actionTimer -= Time.deltaTime;
		
		if (actionTimer < 0.0f) {
			SetNextAction();
		}
	}


	void SetNextAction () {

		// Picks each of the five patterns with equal chance.
		actionName = actionPatterns[Random.Range(0, actionPatterns.Length)];

		if (actionName == "attack") {
			keepFrontPos = false;
			// The lunge chain runs MoveTo, then Attacking sets attacking for attackReturnSpeed
			// seconds while Update eases back to 6 ahead, and Attacked finally restores the front
			// hover.
			iTween.MoveTo(gameObject, iTween.Hash("x", transf_Target.position.x, "z", transf_Target.position.z + attackPoint, "easetype", "easeOutQuad", "time", attackSpeed, "oncomplete", "Attacking"));

		} else if (actionName == "missile") {
			// The right nozzle fires at once and FireBullet2 fires the left one a second later.
			list_Bullet[0].Init (transf_Nozzle_R.position, bulletLife, bulletSpeed);
			Invoke ("FireBullet2", 1.0f);

		} else if (actionName == "summon") {
			// The priest appears two seconds later at the spot where the summon effect plays.
			prtcl_Summmon.transform.position = new Vector3(Random.Range(-2.5f, 2.5f), DEFAULT_Y_POSITION, transf_Target.position.z + (Random.Range(3.5f, 7.0f)));
			prtcl_Summmon.Play ();
			Invoke("SummonPriest", 2.0f);

		} else if (actionName == "pillar") {
			StartCoroutine ("SetPillar");

		} else if (actionName == "special") {
			specialWeapon.Fire (transf_Boss.position, transf_Boss);
			specialCharging = true;
			keepFrontPos = false;
		}


		// The difficulty is set after the action is chosen, so it applies from the next action
		// onward. Example: 400 life gives a ratio of 0.4, so the next wait is 5.5 s, missiles get
		// 8 life and 2.0 speed, 2 pillars are raised, and the lunge stops 2 units from the player.
		// Above half life only the timer is reset.
		if (lifePoint / MAX_LIFE_POINT > 0.5f) {
			actionTimer = actionInterval;

		} else if (lifePoint / MAX_LIFE_POINT > 0.25f) {
			actionTimer = actionInterval - 0.5f;
			bulletLife = startBulletLife + 3.0f;				// Add bullet life
			bulletSpeed = startBulletSpeed + 0.2f;				// Add bullet speed
			pillarCount = 2;
			attackPoint = 2.0f;

		} else {
			actionTimer = actionInterval - 1.0f;
			bulletLife = startBulletLife + 6.0f;
			bulletSpeed = startBulletSpeed + 0.5f;
			pillarCount = 3;
			attackPoint = 1.5f;
		}
	}


	void Attacking () {

		attacking = true;
		Invoke ("Attacked", attackReturnSpeed);
	}


	void Attacked () {

		attacking = false;
		keepFrontPos = true;
	}


	private IEnumerator FireBullet () {

		// Fires the right then the left missile one second apart, then goes straight to the next
		// action.
		int count = 0;

		list_Bullet[count++].Init(transf_Nozzle_R.position, bulletLife, bulletSpeed);
		prtcl_MisslePuff.transform.position = transf_Nozzle_R.position;
		prtcl_MisslePuff.Emit (15);

		yield return new WaitForSeconds(1.0f);

		list_Bullet[count].Init(transf_Nozzle_L.position, bulletLife, bulletSpeed);
		prtcl_MisslePuff.transform.position = transf_Nozzle_L.position;
		prtcl_MisslePuff.Emit (15);

		SetNextAction();
	}


	private void FireBullet2 () {

		if (isDead) {
			return;
		}

		list_Bullet[1].Init(transf_Nozzle_L.position, bulletLife, bulletSpeed);
	}

	void SummonPriest () {

		if (isDead) {
			return;
		}

		EnemyGenerator.instance.Spawn ("Priest", prtcl_Summmon.transform.position);
	}


	private IEnumerator SetPillar () {

		// The do-while places at least one pillar and waits half a second between placements.
		int count = pillarCount;
		int zPos;
		int xPos;
		int mapValue;

		do {
			do {
				// Random.Range with int arguments excludes the maximum, so z is 4–7 ahead of the
				// rounded player z and x runs from -2 to 2.
				zPos = Mathf.RoundToInt(transf_Target.position.z) + Random.Range(4, 8);
				xPos = Random.Range(-2, 3);
				mapValue = sc_MapGenerator.GetMapListNum(zPos, xPos);

			} while(mapValue != 1);

			// The cell is set to 2 before the pillar appears, so later placements in this loop
			// skip it.
			sc_MapGenerator.SetMapListNum(zPos, xPos, 2);

			// If all ten pooled pillars are active, the map cell is still changed but no pillar is
			// shown.
			pillar = list_Pillar.FirstOrDefault(p => !p.gameObject.activeSelf);
			
			if (pillar) {
				pillar.Init("StonePillar", new Vector3(xPos, 1.0f, zPos), STONE_PILLAR_LIFE, prtcl_Stone);
			}
			
			count--;

			yield return new WaitForSeconds(0.5f);

		} while (count > 0);
	}

	/// <summary>
	/// Called by the special weapon when its charge finishes, to hand the boss back to the front
	/// hover.
	/// </summary>
	public void FinishedCharging () {

		specialCharging = false;
		keepFrontPos = true;
	}


	void OnCollisionEnter (Collision col) {
	
		if (col.gameObject.tag == "Bullet") {
			prtcl_Damage.transform.position = col.contacts[0].point;
			prtcl_Damage.Emit(10);
		
		} else if (col.gameObject.tag == "Bomb") {
			prtcl_Damage.transform.position = col.contacts[0].point;
			prtcl_Damage.Emit(10);
			Damaged(bombDamage);
		}
	}


	public void LaserGunParticle () {
		
		prtcl_Damage.transform.position = transf_Boss.position;
		prtcl_Damage.Emit(10);
	}


	/// <summary>
	/// Every hit, lethal or not, swaps in mat_Boss[1] for 0.05 s as a flash and updates the boss HP
	/// bar.
	/// </summary>
	public void Damaged (float damage) {

		lifePoint -= damage;
		totalDamage += damage;

		mesh_Boss.material = mat_Boss[1];
		Invoke ("ResetNormalMat", 0.05f);

		sc_HPbarControllerScript.UpdateBossHP (lifePoint);

		if (lifePoint <= 0.0f) {

			GameObject.FindWithTag("Audio").GetComponent<AudioManager>().PlaySE("Destroyed");
			
			prtcl_Death.transform.position = transf_Boss.position;
			prtcl_Death_Main.transform.position = transf_Boss.position + new Vector3(0.0f, 0.5f, 0.0f);
			prtcl_Death.Emit(40);
			prtcl_Death_Main.Emit(30);

			Death();
		}
	}


	void ResetNormalMat () {

		mesh_Boss.material = mat_Boss[0];
	}


	/// <summary>
	/// The isDead guard keeps later lethal hits from running the shutdown twice. Update also
	/// returns early once it is set.
	/// </summary>
	void Death () {

		if (isDead) {
			return;
		}

		isDead = true;

		specialWeapon.Delete ();
		transf_Target.GetComponent<CartController>().GameClear_StopCart();

		GameManager.instance.BossHp = 0.0f;

		StopCoroutine ("FireBullet");
		StopCoroutine ("SetPillar");

		GameObject[] priests = GameObject.FindGameObjectsWithTag ("Enemy_Priest");

		foreach (GameObject priest in priests) {
			priest.GetComponent<Enemy_PriestScript>().Damaged(999);
		}

		prtcl_BossExplosion.transform.position = transf_Boss.position + new Vector3(0.0f, 0.7f, 0.0f);
		prtcl_BossExplosion.Play ();

		deathPosition = transf_Target.position + new Vector3(0.0f, 0.0f, 15.0f);

		// When the boss is less than 5 ahead, the retreat time changes by half the gap: a gap of 3
		// gives 10 + 1.5 = 11.5 s.
		if (transf_Boss.position.z - transf_Target.position.z < 5.0f) {
			DEATH_MOVE_TIME += (transf_Boss.position.z - transf_Target.position.z) / 2.0f;
		}

		AudioManager.instance.ControllBGM ("FadeOut");
		GameObject.FindWithTag ("Canvas").GetComponent<UIScript>().HidePlayerButton();
		StartCoroutine ("Death_toGetOut");
	}


	/// <summary>
	/// Plays five explosion sounds over about 1.2 s, waits one more second, then starts the slow
	/// move to 15 units ahead of the player.
	/// </summary>
	private IEnumerator Death_toGetOut () {

		yield return new WaitForSeconds(0.2f);
		AudioManager.instance.PlaySE ("BossExplosion");
		yield return new WaitForSeconds(0.1f);
		AudioManager.instance.PlaySE ("BossExplosion");
		yield return new WaitForSeconds(0.2f);
		AudioManager.instance.PlaySE ("BossExplosion");
		yield return new WaitForSeconds(0.2f);
		AudioManager.instance.PlaySE ("BossExplosion");
		yield return new WaitForSeconds(0.5f);
		AudioManager.instance.PlaySE ("BossExplosion");
		yield return new WaitForSeconds(1.0f);

		isGettingOut = true;
		iTween.MoveTo (gameObject, iTween.Hash ("position", deathPosition, "time", DEATH_MOVE_TIME, "easeType", "easeInQuad", "oncomplete", "StopDeathMove"));

		float minusVolume = 0.1f;


		while (true) {

			Vector3 particlePos = transf_Boss.position + new Vector3(Random.Range(-0.5f, 0.5f), Random.Range(0.0f, 1.0f), Random.Range(-0.5f, 0.5f));

			prtcl_Death_Main.transform.position = particlePos;
			prtcl_Death.transform.position = particlePos;
			prtcl_Death_Main.Emit(30);
			prtcl_Death.Emit(40);

			AudioManager.instance.PlaySE_Volume("Destroyed", 0.07f * minusVolume);


			// StopDeathMove clears isGettingOut when the retreat move ends, and the next pass then
			// shows the clear window and stops this coroutine by name.
			if (!isGettingOut) {
				transf_Target.GetComponent<CartController>().GameClear_ShowWindow();
				StopCoroutine("Death_toGetOut");
			}
		
			if (minusVolume <= 0.3f) {
				minusVolume = Random.Range(0.6f, 1.0f);

			} else {
				minusVolume = Random.Range(0.1f, 0.3f);
			}

			yield return new WaitForSeconds(minusVolume);
		}
	}


	private void StopDeathMove () {

		isGettingOut = false;
	}


	/// <summary>
	/// Stores the current life in GameManager.
	/// </summary>
	public void SaveBossHP () {

		GameManager.instance.BossHp = lifePoint;
	}
}
