/*
 * Flies one tutorial bullet. Init places and aims it at a nozzle. Update moves it straight until
 * it has covered lifeTime units in the XZ plane. FixedUpdate then pushes it forward and down until
 * FallBullet deactivates it one second later. Init resets the flags, the layer and the active
 * state, so a deactivated bullet can be fired again by calling Init.
 */
using UnityEngine;

public class TutorialBulletScript : MonoBehaviour
{
	private Transform transf_Bullet;
	private Collider col_Bullet;
	private Rigidbody rb_Bullet;
	private ParticleSystem prtcl_PowerGunExplosion;
	private TrailRenderer trail_SpeedBullet;

	private Vector2 firePos;

	private LayerMask defaulLayer;
	private LayerMask usedLayer;
	private string bulletName;
	private Vector3 defaultScale = new Vector3(0.05f, 0.05f, 0.15f);

	private float bulletSpeed = 5f;
	private float bulletPower = 1f;
	/// <summary>
	/// Despite its name, this is a distance in world units, not a time: Update compares it with the
	/// XZ distance flown since firePos.
	/// </summary>
	private float lifeTime;
	private float fallSpeed = 100f;

	private float trailTime = 0.3f;

	private float bulletPowerDefaultCol = 4f;
	private float bulletPowerExplodeCol = 20f;

	private bool firstPowerExplosion;

	private bool delete;
	private bool stopBullet;

	/// <summary>
	/// Multiplies damage to props and chests only; Init sets it to 1.5 when CharacterManager
	/// reports character number 3, otherwise to 1.
	/// </summary>
	private float upBulletPower = 1.5f;

	public void Init(Vector3 nozzlePos, Quaternion _rotation, float _speed, float _power, float life, int bulletType, float scale)
	{
		transf_Bullet = GetComponent<Transform>();
		rb_Bullet = GetComponent<Rigidbody>();
		GetComponent<MeshRenderer>().enabled = true;

		defaulLayer = LayerMask.NameToLayer("Bullet");
		usedLayer = LayerMask.NameToLayer("UsedBullet");

		if(CharacterManager.instance.UsingCharacterNum == 3)
		{
			upBulletPower = 1.5f;
		}
		else
		{
			upBulletPower = 1f;
		}

		// Offsets are along world x. Types 1 and 2 give a fixed ±10° spread. Types 3 and 4 give a
		// random 0–10° spread to one side. Types 5 and 6 add ±6° and ±3° jitter. Any other value
		// keeps the previous position and rotation.
		switch (bulletType)
		{
		case 0:
			transf_Bullet.position = nozzlePos;
			transf_Bullet.eulerAngles = new Vector3(0, _rotation.eulerAngles.y, 0);
			break;
		case 1:
			transf_Bullet.position = nozzlePos + new Vector3(0.05f, 0, 0);
			transf_Bullet.eulerAngles = new Vector3(0, _rotation.eulerAngles.y + 10, 0);
			break;
		case 2:
			transf_Bullet.position = nozzlePos + new Vector3(-0.05f, 0, 0);
			transf_Bullet.eulerAngles = new Vector3(0, _rotation.eulerAngles.y - 10, 0);
			break;
		case 3:
			transf_Bullet.position = nozzlePos + new Vector3(0.08f, 0, 0);
			transf_Bullet.eulerAngles = new Vector3(0, _rotation.eulerAngles.y + Random.Range(0f, 10f), 0);
			break;
		case 4:
			transf_Bullet.position = nozzlePos + new Vector3(-0.08f, 0, 0);
			transf_Bullet.eulerAngles = new Vector3(0, _rotation.eulerAngles.y + Random.Range(-10f, 0f), 0);
			break;
		case 5:
			transf_Bullet.position = nozzlePos;
			transf_Bullet.eulerAngles = new Vector3(0, _rotation.eulerAngles.y + Random.Range(-6f, 6f), 0);
			break;
		case 6:
			transf_Bullet.position = nozzlePos;
			transf_Bullet.eulerAngles = new Vector3(0, _rotation.eulerAngles.y + Random.Range(-3f, 3f), 0);
			break;
		}

		lifeTime = life;
		bulletSpeed = _speed;
		bulletPower = _power;
		firePos = new Vector2(nozzlePos.x, nozzlePos.z);
		delete = false;
		stopBullet = false;
		gameObject.layer = defaulLayer;

		if(scale>0)
		{
			// Width and height grow by scale+1 and length by 2·scale+1, so scale 1 gives 0.1 × 0.1
			// × 0.45. A scale of 0 or less keeps whatever localScale the object already has.
			transf_Bullet.localScale = new Vector3(defaultScale.x * (scale +1), defaultScale.y * (scale +1), defaultScale.z * (scale*2 +1));
		}
		gameObject.SetActive(true);
	}

	void Update()
	{
		if(!delete && !stopBullet)
		{
			transf_Bullet.Translate(Vector3.forward * bulletSpeed * Time.deltaTime);
		}

		if(!delete && !stopBullet)
		{
			if(Vector2.Distance(firePos, new Vector2(transf_Bullet.position.x, transf_Bullet.position.z)) > lifeTime)
			{
				// Setting delete stops the straight flight, starts the falling force in
				// FixedUpdate and makes OnCollisionEnter ignore hits for the second before
				// FallBullet runs.
				Invoke("FallBullet", 1);
				gameObject.layer = usedLayer;
				delete = true;
			}
		}
	}

	void FixedUpdate()
	{
		if(delete)
		{
			// This force is applied every physics step while falling, as 100 × (forward − 0.9 up),
			// so the bullet arcs down while still moving forward.
			rb_Bullet.AddForce((new Vector3(0,-0.9f,0) + transf_Bullet.forward) * fallSpeed);
		}
	}

	void FallBullet()
	{
		rb_Bullet.velocity = Vector3.zero;
		Delete();
	}

	void OnCollisionEnter(Collision col)
	{
		if(delete)return;

		switch(col.gameObject.tag)
		{
		case "Props":
			if(col.gameObject.GetComponent<TutorialPropScript>() != null)
			{
				col.gameObject.GetComponent<TutorialPropScript>().Damaged(bulletPower * upBulletPower);
			}
			break;
		case "Chest":
			col.gameObject.GetComponent<TutorialPropScript>().Damaged(bulletPower * upBulletPower);
			break;
		case "Enemy_Rabbit":
			col.gameObject.GetComponent<TutorialEnemyScript>().Damaged(bulletPower);
			break;
		}
	}

	void Delete()
	{
		gameObject.SetActive(false);
	}
}
