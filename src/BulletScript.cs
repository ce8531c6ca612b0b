/*
 * Moves a pooled player bullet and applies its damage. Init places, aims and reactivates the
 * bullet for one shot, SetBulletEffect picks its Power, Laser or Speed behaviour, and Update moves
 * it forward until it has travelled lifeTime units across the ground plane. Plain bullets then
 * drop through physics for a second before disabling, Power bullets burst with a wider collider,
 * and Laser bullets vanish. Collisions and, for Laser, triggers check the other object's tag and
 * call Damaged on that tag's script, and Delete returns the bullet to its inactive state for
 * reuse.
 */
using UnityEngine;

public class BulletScript : MonoBehaviour
{
	private Transform transf_Bullet;
	private Collider col_Bullet;
	private Rigidbody rb_Bullet;
	private ParticleSystem prtcl_PowerGunExplosion;
	private TrailRenderer trail_SpeedBullet;

	/// <summary>
	/// Base size, used only when Init gets a positive scale; otherwise the object keeps whatever
	/// scale it already has.
	/// </summary>
	private Vector3 defaultScale = new Vector3(0.05f, 0.05f, 0.15f);
	private Vector2 firePos;

	private float bulletSpeed = 5f;
	/// <summary>
	/// Deceleration per second for type 6 bullets; Init recomputes it for that type, and Update
	/// subtracts it from the speed each frame.
	/// </summary>
	private float bullet2_SpeedFix = 8f;
	private float bulletPower = 1f;
	private float basePower = 1f;
	/// <summary>
	/// Force multiplier for the drop after reaching range, applied on every physics step while
	/// delete is set.
	/// </summary>
	private float fallSpeed = 100f;
	private float trailTime = 0.3f;
	/// <summary>
	/// SphereCollider radius in normal flight; the Power burst swaps in bulletPowerExplodeCol, and
	/// DeletePowerBullet puts this value back before the bullet is pooled.
	/// </summary>
	private float bulletPowerDefaultCol = 4f;
	private float bulletPowerExplodeCol = 20f;
	/// <summary>
	/// Multiplier on damage to Props only; every other target gets bulletPower unchanged.
	/// </summary>
	private float upBulletPower = 1f;

	/// <summary>
	/// These hold layer indices from NameToLayer and are converted back to ints when assigned to
	/// gameObject.layer.
	/// </summary>
	private LayerMask defaulLayer;
	private LayerMask usedLayer;

	private string bulletName;
	private int bulletType;
	/// <summary>
	/// Update compares this with the ground-plane distance from firePos, so a value of 4 ends the
	/// flight after 4 units.
	/// </summary>
	private float lifeTime;
	private bool firstPowerExplosion;
	/// <summary>
	/// Set once the bullet has reached range and is dropping; it stops movement and makes
	/// collisions ignored.
	/// </summary>
	private bool delete;
	/// <summary>
	/// Set by a Power Delete so the bullet stays still during its 0.1 s burst.
	/// </summary>
	private bool stopBullet;

	/// <summary>
	/// Must run for every shot, since pooled bullets keep state from their last flight. It resets
	/// position, aim, speed, power, the delete and stop flags and the layer, and activates the
	/// object last. It leaves bulletName and the rigidbody's velocity untouched.
	/// </summary>
	public void Init(Vector3 nozzlePos, Quaternion _rotation, float _speed, float _power, float life, int type, float scale){
		transf_Bullet = GetComponent<Transform>();
		rb_Bullet = GetComponent<Rigidbody>();
		GetComponent<MeshRenderer>().enabled = true;

		defaulLayer = LayerMask.NameToLayer("Bullet");
		usedLayer = LayerMask.NameToLayer("UsedBullet");

		// Chosen per shot from the current character, so it follows character changes between
		// shots.
		if(CharacterManager.instance.UsingCharacterNum == 4){
			upBulletPower = 1.2f;
		}else{
			upBulletPower = 1f;
		}

		bulletType = type;
		// Each type sets a start offset along world x and a yaw around the nozzle's heading; the
		// nozzle's pitch and roll are dropped. Types 3 to 6 add a random spread, for example up to
		// 7 degrees either way for type 5.
		switch(bulletType){
		case 0: // ノーマル
			transf_Bullet.position = nozzlePos;
			transf_Bullet.eulerAngles = new Vector3(0, _rotation.eulerAngles.y, 0);
			break;
		case 1: // ツイン-右
			transf_Bullet.position = nozzlePos + new Vector3(0.05f,0,0);
			transf_Bullet.eulerAngles = new Vector3(0, _rotation.eulerAngles.y + 13f, 0);
			break;
		case 2: // ツイン-左
			transf_Bullet.position = nozzlePos + new Vector3(-0.05f,0,0);
			transf_Bullet.eulerAngles = new Vector3(0, _rotation.eulerAngles.y - 13f, 0);
			break;
		case 3: // トリプル-右
			transf_Bullet.position = nozzlePos + new Vector3(0.08f,0,0);
			transf_Bullet.eulerAngles = new Vector3(0, _rotation.eulerAngles.y + Random.Range(0f,6f), 0);
			break;
		case 4: // トリプル-左
			transf_Bullet.position = nozzlePos + new Vector3(-0.08f,0,0);
			transf_Bullet.eulerAngles = new Vector3(0, _rotation.eulerAngles.y + Random.Range(-6f,0f), 0);
			break;
		case 5: // トリプル-ノーマル
			transf_Bullet.position = nozzlePos;
			transf_Bullet.eulerAngles = new Vector3(0, _rotation.eulerAngles.y + Random.Range(-7f,7f), 0);
			break;
		case 6: // メガ
			transf_Bullet.position = nozzlePos;
			transf_Bullet.eulerAngles = new Vector3(0, _rotation.eulerAngles.y + Random.Range(-3f,3f), 0);
			// Deceleration grows as speed rises past 9.96. A speed of 9.96 gives 8.4, and a speed
			// of 10 gives 8.4 - 0.2 * 4 = 7.6, so that bullet comes to rest after about 1.3 s.
			bullet2_SpeedFix = 8.4f - 0.2f * ((_speed - 9.96f) * 100f);
			break;
		}

		lifeTime = life;

		bulletSpeed = _speed;

		bulletPower = _power;
		basePower = _power;
		// Range is measured on x and z only, so height changes during flight do not count.
		firePos = new Vector2(nozzlePos.x,nozzlePos.z);
		delete = false;
		stopBullet = false;
		// Undoes the used layer that was set when a previous flight ended in a drop.
		gameObject.layer = defaulLayer;

		if(scale > 0){
			// Length grows twice as fast as width: scale 1 gives 0.1 by 0.1 by 0.45.
			transf_Bullet.localScale = new Vector3(defaultScale.x * (scale + 1f),defaultScale.y * (scale + 1f),defaultScale.z * (scale * 2f + 1f));
		}
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Call this after Init when the bullet needs a special behaviour; the name stays set over
	/// later Inits. For Speed it also restores the trail time that Delete zeroed.
	/// </summary>
	public void SetBulletEffect(string name){
		bulletName = name;
		if(bulletName == "Power"){
			prtcl_PowerGunExplosion = (GameObject.Find("Prtcl_PowerGunExplosion")).GetComponent<ParticleSystem>();
			firstPowerExplosion = true;
		}else if(bulletName == "Speed"){
			trail_SpeedBullet = GetComponent<TrailRenderer>();
			trail_SpeedBullet.time = trailTime;
		}
	}

	void Update()
	{
		if(!delete && !stopBullet){
			// Translate works in local space, so the yaw set in Init is the flight direction.
			if(bulletType == 6){
				bulletSpeed -= Time.deltaTime * bullet2_SpeedFix;
				transf_Bullet.Translate(Vector3.forward * bulletSpeed * Time.deltaTime);
			}else{
				transf_Bullet.Translate(Vector3.forward * bulletSpeed * Time.deltaTime);
			}
		}

		if(!delete && !stopBullet){
			// Once past range, a Power bullet bursts where it is, a Laser bullet is removed, and
			// any other bullet switches to the used layer and drops for one second before
			// FallBullet removes it.
			if(Vector2.Distance(firePos,new Vector2(transf_Bullet.position.x,transf_Bullet.position.z)) > lifeTime){
				if(bulletName == "Power"){
					AudioManager.instance.PlaySE("Destroyed");
					GetComponent<SphereCollider>().radius = bulletPowerExplodeCol;
					prtcl_PowerGunExplosion.transform.position = transf_Bullet.position;
					prtcl_PowerGunExplosion.Play();
					GetComponent<MeshRenderer>().enabled = false;
					firstPowerExplosion = false;
					Delete();
				}else if(bulletName == "Laser"){
					Delete();
				}else{
					Invoke("FallBullet",1f);
					gameObject.layer = usedLayer;
					delete = true;
				}
			}
		}
	}

	void FixedUpdate()
	{
		if(delete){
			rb_Bullet.AddForce((new Vector3(0,-0.9f,0) + transf_Bullet.forward) * fallSpeed);
		}
	}

	/// <summary>
	/// Clears the drop's velocity before disabling, since Init does not reset the rigidbody.
	/// </summary>
	private void FallBullet(){
		rb_Bullet.velocity = Vector3.zero;
		Delete();
	}

	void OnCollisionEnter(Collision col)
	{
		// A dropping bullet deals no damage.
		if(delete) return;
		
		// The burst does not return, so the object hit still takes damage below. The enlarged
		// collider stays for 0.1 s, and because delete stays false, anything it collides with in
		// that time also reaches the tag checks.
		if(bulletName == "Power" && firstPowerExplosion){
			AudioManager.instance.PlaySE("Destroyed");
			GetComponent<SphereCollider>().radius = bulletPowerExplodeCol;
			prtcl_PowerGunExplosion.transform.position = col.contacts[0].point;
			prtcl_PowerGunExplosion.Play();
			GetComponent<MeshRenderer>().enabled = false;
			firstPowerExplosion = false;
			Delete();
		}else if(bulletType == 6){
			// t is the fraction of range still left, so power falls with distance. With lifeTime 4
			// and a hit 1 unit from firePos, t is 0.75 and power equals basePower; at full range
			// it is a quarter of basePower.
			float t = (lifeTime - Vector2.Distance(firePos,new Vector2(transf_Bullet.position.x,transf_Bullet.position.z))) / lifeTime;
			// Worked out from the launch power, so a further hit before deletion is not reduced twice.
			bulletPower = basePower * t + basePower * 0.25f;
		}

		// Each known tag calls Damaged on its own script and then Delete; an unlisted tag deals no
		// damage, and the bullet keeps flying.
		string target_tag = col.gameObject.tag;

		// A Props object with neither script is still removed, without damage.
		if(target_tag == "Props"){
			if(col.gameObject.GetComponent<PropScript>() != null){
				col.gameObject.GetComponent<PropScript>().Damaged(bulletPower * upBulletPower);
			}else if(col.gameObject.GetComponent<MushroomScript>() != null){
				col.gameObject.GetComponent<MushroomScript>().Damaged(bulletPower * upBulletPower);
			}
			Delete();
		}else if(target_tag == "Chest"){
			col.gameObject.GetComponent<ChestScript>().Damaged(bulletPower);
			Delete();
		}else if(target_tag == "CoinBag"){
			col.gameObject.GetComponent<BonusCoinBagScript>().Damaged(bulletPower);
			Delete();
		}else if(target_tag == "Enemy_Goast"){
			col.gameObject.GetComponent<Enemy_GoastScript>().Damaged(bulletPower);
			Delete();
		}else if(target_tag == "Enemy_Rabbit"){
			col.gameObject.GetComponent<Enemy_RabbitScript>().Damaged(bulletPower);
			Delete();
		}else if(target_tag == "Enemy_Penguin"){
			col.gameObject.GetComponent<Enemy_PenguinScript>().Damaged(bulletPower);
			Delete();
		}else if(target_tag == "Enemy_Cannon"){
			col.gameObject.GetComponent<Enemy_CannonScript>().Damaged(bulletPower);
			Delete();
		}else if(target_tag == "Enemy_Scarecrow"){
			col.gameObject.GetComponent<Enemy_ScarecrowScript>().Damaged(bulletPower);
			Delete();
		}else if(target_tag == "Enemy_Bombman"){
			col.gameObject.GetComponent<Enemy_BombmanScript>().Damaged(bulletPower);
			Delete();
		}else if(target_tag == "Enemy_FlameDragon"){
			col.gameObject.GetComponent<Enemy_FlameDragonScript>().Damaged(bulletPower);
			Delete();
		}else if(target_tag == "Enemy_Seagull"){
			col.gameObject.GetComponent<Enemy_SeagullScript>().Damaged(bulletPower);
			Delete();
		}else if(target_tag == "Enemy_Rafflesia"){
			col.gameObject.GetComponent<Enemy_RafflesiaScript>().Damaged(bulletPower);
			Delete();
		}else if(target_tag == "Enemy_Phantom"){
			col.gameObject.GetComponent<Enemy_PhantomScript>().Damaged(bulletPower);
			Delete();
		}else if(target_tag == "Enemy_Shellfish"){
			// A hit on the Body child is passed to the script on its parent.
			if(col.gameObject.name == "Body"){
				col.transform.parent.GetComponent<Enemy_ShellfishScript>().Damaged(bulletPower);
			}else{
				col.gameObject.GetComponent<Enemy_ShellfishScript>().Damaged(bulletPower);
			}
			Delete();
		}else if(target_tag == "Enemy_Squid"){
			col.gameObject.GetComponent<Enemy_SquidScript>().Damaged(bulletPower);
			Delete();
		}else if(target_tag == "Enemy_Priest"){
			col.gameObject.GetComponent<Enemy_PriestScript>().Damaged(bulletPower);
			Delete();
		}else if(target_tag == "Enemy_Deadtree"){
			col.gameObject.GetComponent<Enemy_DeadtreeScript>().Damaged(bulletPower);
			Delete();
		}
		else if(target_tag == "Boss"){
			col.gameObject.GetComponent<BossController>().Damaged(bulletPower);
			Delete();
		}else if(target_tag == "Boss_Bullet"){
			col.gameObject.GetComponent<BossBulletScript>().Damaged(bulletPower);
			Delete();
		}else if(target_tag == "Enemy_RollingStone"){
			col.gameObject.GetComponent<Enemy_RollingStoneScript>().Damaged(bulletPower);
			Delete();
		}
	}

	void OnTriggerEnter(Collider col)
	{
		// Laser bullets damage each trigger they pass and show its laser particle, but they are
		// not removed, so one laser can hit several targets before reaching range.
		if(bulletName == "Laser"){
			string target_tag = col.tag;
			if(target_tag == "Props"){
				if(col.gameObject.GetComponent<PropScript>() != null){
					col.gameObject.GetComponent<PropScript>().Damaged(bulletPower * upBulletPower);
					col.gameObject.GetComponent<PropScript>().LaserGunParticle();
				}else if(col.gameObject.GetComponent<MushroomScript>() != null){
					col.gameObject.GetComponent<MushroomScript>().Damaged(bulletPower * upBulletPower);
					col.gameObject.GetComponent<MushroomScript>().LaserGunParticle();
				}
			}else if(target_tag == "Chest"){
				col.gameObject.GetComponent<ChestScript>().Damaged(bulletPower);
				col.gameObject.GetComponent<ChestScript>().LaserGunParticle();
			}else if(target_tag == "CoinBag"){
				col.gameObject.GetComponent<BonusCoinBagScript>().Damaged(bulletPower);
				col.gameObject.GetComponent<BonusCoinBagScript>().LaserGunParticle();
			}else if(target_tag == "Enemy_Goast"){
				col.gameObject.GetComponent<Enemy_GoastScript>().Damaged(bulletPower);
				col.gameObject.GetComponent<Enemy_GoastScript>().LaserGunParticle();
			}else if(target_tag == "Enemy_Rabbit"){
				col.gameObject.GetComponent<Enemy_RabbitScript>().Damaged(bulletPower);
				col.gameObject.GetComponent<Enemy_RabbitScript>().LaserGunParticle();
			}else if(target_tag == "Enemy_Penguin"){
				col.gameObject.GetComponent<Enemy_PenguinScript>().Damaged(bulletPower);
				col.gameObject.GetComponent<Enemy_PenguinScript>().LaserGunParticle();
			}else if(target_tag == "Enemy_Cannon"){
				col.gameObject.GetComponent<Enemy_CannonScript>().Damaged(bulletPower);
				col.gameObject.GetComponent<Enemy_CannonScript>().LaserGunParticle();
			}else if(target_tag == "Enemy_Scarecrow"){
				col.gameObject.GetComponent<Enemy_ScarecrowScript>().Damaged(bulletPower);
				col.gameObject.GetComponent<Enemy_ScarecrowScript>().LaserGunParticle();
			}else if(target_tag == "Enemy_Bombman"){
				col.gameObject.GetComponent<Enemy_BombmanScript>().Damaged(bulletPower);
				col.gameObject.GetComponent<Enemy_BombmanScript>().LaserGunParticle();
			}else if(target_tag == "Enemy_FlameDragon"){
				col.gameObject.GetComponent<Enemy_FlameDragonScript>().Damaged(bulletPower);
				col.gameObject.GetComponent<Enemy_FlameDragonScript>().LaserGunParticle();
			}else if(target_tag == "Enemy_Seagull"){
				col.gameObject.GetComponent<Enemy_SeagullScript>().Damaged(bulletPower);
				col.gameObject.GetComponent<Enemy_SeagullScript>().LaserGunParticle();
			}else if(target_tag == "Enemy_Rafflesia"){
				col.gameObject.GetComponent<Enemy_RafflesiaScript>().Damaged(bulletPower);
				col.gameObject.GetComponent<Enemy_RafflesiaScript>().LaserGunParticle();
			}else if(target_tag == "Enemy_Phantom"){
				col.gameObject.GetComponent<Enemy_PhantomScript>().Damaged(bulletPower);
				col.gameObject.GetComponent<Enemy_PhantomScript>().LaserGunParticle();
			}else if(target_tag == "Enemy_Shellfish"){
				if(col.gameObject.name == "Body"){
					col.transform.parent.GetComponent<Enemy_ShellfishScript>().Damaged(bulletPower);
					col.transform.parent.GetComponent<Enemy_ShellfishScript>().LaserGunParticle();
				}else{
					col.gameObject.GetComponent<Enemy_ShellfishScript>().Damaged(bulletPower);
					col.gameObject.GetComponent<Enemy_ShellfishScript>().LaserGunParticle();
				}
			}else if(target_tag == "Enemy_Squid"){
				col.gameObject.GetComponent<Enemy_SquidScript>().Damaged(bulletPower);
				col.gameObject.GetComponent<Enemy_SquidScript>().LaserGunParticle();
			}else if(target_tag == "Enemy_Priest"){
				col.gameObject.GetComponent<Enemy_PriestScript>().Damaged(bulletPower);
				col.gameObject.GetComponent<Enemy_PriestScript>().LaserGunParticle();
			}else if(target_tag == "Enemy_Deadtree"){
				col.gameObject.GetComponent<Enemy_DeadtreeScript>().Damaged(bulletPower);
				col.gameObject.GetComponent<Enemy_DeadtreeScript>().LaserGunParticle();
			}else if(target_tag == "Enemy_RollingStone"){
				col.gameObject.GetComponent<Enemy_RollingStoneScript>().Damaged(bulletPower);
				col.gameObject.GetComponent<Enemy_RollingStoneScript>().LaserGunParticle();
			}else if(target_tag == "Boss"){
				col.gameObject.GetComponent<BossController>().Damaged(bulletPower);
				col.gameObject.GetComponent<BossController>().LaserGunParticle();
			}else if(target_tag == "Boss_Bullet"){
				col.gameObject.GetComponent<BossBulletScript>().Damaged(bulletPower);
				col.gameObject.GetComponent<BossBulletScript>().LaserGunParticle();
			}
		}
	}

	/// <summary>
	/// Power bullets stay active and still for 0.1 s so the burst collider can act; the others
	/// disable at once.
	/// </summary>
	private void Delete(){
		if(bulletName == "Power"){
			stopBullet = true;
			Invoke("DeletePowerBullet",0.1f);
		}else{
			if(bulletName == "Speed"){
				// Zeroes the trail so it does not carry over to the next flight.
				trail_SpeedBullet.time = 0f;
			}
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Restores the flight radius so the next shot starts small.
	/// </summary>
	private void DeletePowerBullet(){
		GetComponent<SphereCollider>().radius = bulletPowerDefaultCol;
		gameObject.SetActive(false);
	}
}
