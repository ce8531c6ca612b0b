/*
 * Turns touch or mouse input into shots for the player's gun, using pools of inactive bullets
 * built once at start. Start reads the chosen gun index, and SetGun loads that gun's level stats
 * and the three special-bullet levels, then fills the pools. Each frame, Update counts
 * bulletInterval down. While shooting is on and the pointer is held off the UI, it aims the
 * character and pulls an idle bullet from a pool when the interval has run out. ChangeBullet
 * switches to a special bullet with a limited count, and DefaultBullet switches back once that
 * count reaches zero. Gun 4 differs: holding the pointer charges it, and releasing fires one
 * stronger shot.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

/// <summary>
/// Component whose prefab, particle, marker and counter fields must be assigned in the Inspector;
/// Start also needs objects tagged "Audio", "Character" and "Nozzle" in the scene.
/// </summary>
public class BulletGenerator : MonoBehaviour {

	/// <summary>
	/// UI marker moved to the aim point while the pointer is held, and hidden otherwise.
	/// </summary>
	public RectTransform transf_ShootingMarker;

	/// <summary>
	/// Prefabs for the regular gun pools, chosen by gunIndex; gun 3 uses two prefabs that alternate
	/// in its pool.
	/// </summary>
	public Object pf_Bullet_0;
	public Object pf_Bullet_1;
	public Object pf_Bullet_2;
	public Object pf_Bullet_3_1;
	public Object pf_Bullet_3_2;
	public Object pf_Bullet_4;
	
	/// <summary>
	/// Prefabs for the special bullet pools, each holding MAX_SPECIAL_BULLETS copies.
	/// </summary>
	public Object pf_Bullet_Power;
	public Object pf_Bullet_Speed;
	public Object pf_Bullet_Laser;

	/// <summary>
	/// Pools filled in SetGun; a pooled bullet counts as free while its GameObject is inactive.
	/// </summary>
	public List<BulletScript> list_Bullet;
	public List<BulletScript> list_Bullet_Power;	
	public List<BulletScript> list_Bullet_Speed;
	public List<BulletScript> list_Bullet_Laser;

	/// <summary>
	/// Gun 4 charge effects; Update keeps them at the nozzle while a charge is held.
	/// </summary>
	public ParticleSystem prtcl_Gun5_Charging;
	public ParticleSystem prtcl_Gun5_Charged;

	public BulletCounterScript sc_BulletCounterScript;

	/// <summary>
	/// Pool sizes; gun 3 and the "Speed" bullet cycle through their pools by index and wrap at
	/// these counts.
	/// </summary>
	private const int MAX_BULLETS = 60;
	private const int MAX_SPECIAL_BULLETS = 20;

	private AudioManager sc_AudioManager;
	private Transform transf_Character;
	private Transform transf_GunNozzle;
	private Transform transf_SpecialNozzle;
	private Transform transf_BulletCharging;
	private Transform transf_BulletCharged;

	private BulletScript B;
	private Vector3 touchPos;
	private Vector3 fixTouchPos;

	/// <summary>
	/// Shots are handled only while SHOOT_MODE is true and SHOOT_MODE_CONTROLL is false; both flags
	/// are set from outside this class.
	/// </summary>
	[System.NonSerialized]
	public bool SHOOT_MODE = false;
	[System.NonSerialized]
	public bool SHOOT_MODE_CONTROLL = false;
	/// <summary>
	/// True between ChangeBullet and DefaultBullet, while special bullets replace the normal gun.
	/// </summary>
	[System.NonSerialized]
	public bool specialBullet = false;

	private float screenHeight;

	private bool chargingBullet = false; // Only used by Gun 5
	private bool isCharged = false; // Only used by Gun 5

	private string specialBulletName;
	private int gunIndex;
	/// <summary>
	/// Cycles 3, 4, 3, 4 as the index value that gun 3 passes to Init.
	/// </summary>
	private int gun_4Count = 3;
	
	/// <summary>
	/// Seconds of charge held on gun 4, capped at chargeTime; it scales the released shot.
	/// </summary>
	private float gun_5Timer = 0f;
	
	/// <summary>
	/// Special shots left; each special shot lowers it, and at zero the gun returns to normal.
	/// </summary>
	private int specialGunCount = 0;
	private int[] gun_3bullets = new int[] {1, 2, 2, 3, 3, 3};	

	private float bulletInterval = 0.5f; // Shortest interval between firing bullets
	/// <summary>
	/// Per-level reset value for bulletInterval after each shot.
	/// </summary>
	private float orignalInterVal = 0.5f;

	// Gun Skill Variables
	private float bulletSpeed = 5f;
	private float bulletPower = 1f;
	private float bulletLife;
	
	/// <summary>
	/// Gun 4 only: time to reach full charge, and the per-second gains added to power, speed and
	/// life while charging.
	/// </summary>
	private float chargeTime;
	private float bulletPower_PlusRate; 
	private float bulletSpeed_PlusRate; 
	private float bulletLife_PlusRate; 
	/// <summary>
	/// Multiplier on the released shot: 1 normally, FULL_CHARGE_BONUS_RATE once the charge is full.
	/// </summary>
	private float fullChargeBonus = 1f; 
	private float FULL_CHARGE_BONUS_RATE;

	/// <summary>
	/// Special bullet defaults; SetGun replaces the count and power for levels 1 to 4, and any
	/// other level keeps these values.
	/// </summary>
	private int power_Count = 10; 
	private float power_Interval = 0.4f;
	private float power_Speed = 6f;
	private float power_Power = 12f;
	private float power_Life = 4f;

	private int speed_Count = 50; 
	private float speed_Interval = 0.1f;
	private float speed_Speed = 9f;
	private float speed_Power = 1.5f;
	private float speed_Life = 8f;

	private int laser_Count = 20; 
	private float laser_Interval = 0.22f;
	private float laser_Power = 3.5f;
	private float laser_Speed = 7f;
	private float laser_Life = 7f;
	
	// Gun 3 Dice
	private int gun_3_BulletCounter = 0;

	private int bulletCounter = 0; // Check how many bullets do we have for special bullets cause they are rapid fire
	private int fingerNum;
	private float startShootModeTimer = 0f;
	
	/// <summary>
	/// gunIndex must be set before SetGun, because SetGun reads it to pick stats and prefabs.
	/// </summary>
	void Start () 
    {	
		gunIndex = WeaponLevelManager.instance.UsingGunNumer;		
		SetGun();

		// Tag lookups run once here; the objects must exist at start or these calls fail.
		sc_AudioManager = GameObject.FindWithTag("Audio").GetComponent<AudioManager>();
		transf_Character = GameObject.FindWithTag("Character").GetComponent<Transform>();
		transf_GunNozzle = GameObject.FindWithTag("Nozzle").GetComponent<Transform>();
		transf_BulletCharging = prtcl_Gun5_Charging.GetComponent<Transform>();
		transf_BulletCharged = prtcl_Gun5_Charged.GetComponent<Transform>();
		// Cached once, so later screen resizes do not change the aim offset ratio.
		screenHeight = Screen.height;
	}

	// Depending on Player's weapon, fill the list with
	// predefined wepaon level variables

	private void SetGun()
	{		
		// Level of the selected gun; the switches below handle levels 1 to 5, and any other level
		// leaves the field defaults in place.
		int level = WeaponLevelManager.instance.LoadWeaponLevel(gunIndex);				
		
		// Gun Zero
		if(gunIndex == 0)
		{
			switch(level)
			{
			case 1:
				bulletPower = 1.4f;
				bulletSpeed = 5.5f;
				orignalInterVal = 0.24f;
				bulletLife = 4.5f;
				break;
			case 2:
				bulletPower = 1.55f;
				bulletSpeed = 5.7f;
				orignalInterVal = 0.215f;
				bulletLife = 4.6f;
				break;
			case 3:
				bulletPower = 1.7f;
				bulletSpeed = 5.9f;
				orignalInterVal = 0.19f;
				bulletLife = 4.7f;
				break;
			case 4:					
				bulletPower = 1.85f;
				bulletSpeed = 6.1f;
				orignalInterVal = 0.165f;
				bulletLife = 4.8f;
				break;
			case 5:					
				bulletPower = 2f;
				bulletSpeed = 6.3f;
				orignalInterVal = 0.14f;
				bulletLife = 4.9f;
				break;
			}

			// Builds the pool: each copy becomes a child of this object and starts inactive, so it
			// is free to fire.
			for (int i = 0; i < MAX_BULLETS; i++) {
				B = ((GameObject)Instantiate(pf_Bullet_0)).GetComponent<BulletScript>();
                B.transform.parent = transform;
                B.gameObject.SetActive(false);
                list_Bullet.Add(B);
            }
        }
		// Gun One
		else if(gunIndex ==1)
		{
			switch(level)
			{
			case 1:
				bulletPower = 3f;
				bulletSpeed = 9.96f;
				orignalInterVal = 0.5f;
				bulletLife = 5.5f;
				break;
			case 2:
				bulletPower = 4f;
				bulletSpeed = 9.97f;
				orignalInterVal = 0.48f;
				bulletLife = 5.65f;
				break;
			case 3:
				bulletPower = 5f;
				bulletSpeed = 9.98f;
				orignalInterVal = 0.46f;
				bulletLife = 5.8f;
				break;
			case 4:					
				bulletPower = 6f;
				bulletSpeed = 9.99f;
				orignalInterVal = 0.44f;
				bulletLife = 5.95f;
				break;
			case 5:					
				bulletPower = 7f;
				bulletSpeed = 10f;
				orignalInterVal = 0.42f;
				bulletLife = 6.1f;
				break;
			}
			
			for (int i = 0; i < MAX_BULLETS; i++) {
				B = ((GameObject)Instantiate(pf_Bullet_1)).GetComponent<BulletScript>();
                B.transform.parent = transform;
                B.gameObject.SetActive(false);
                list_Bullet.Add(B);
            }
		}
		// Gun Two
		else if(gunIndex ==2)
		{
			switch(level)
			{
			case 1:
				bulletPower = 1.3f;
				bulletSpeed = 4.5f;
				orignalInterVal = 0.4f;
				bulletLife = 3.5f;
				break;
			case 2:
				bulletPower = 1.55f;
				bulletSpeed = 4.6f;
				orignalInterVal = 0.385f;
				bulletLife = 3.9f;
				break;
			case 3:
				bulletPower = 1.8f;
				bulletSpeed = 4.7f;
				orignalInterVal = 0.37f;
				bulletLife = 4.3f;
				break;
			case 4:					
				bulletPower = 2.05f;
				bulletSpeed = 4.8f;
				orignalInterVal = 0.355f;
				bulletLife = 4.7f;
				break;
			case 5:					
				bulletPower = 2.3f;
				bulletSpeed = 4.9f;
				orignalInterVal = 0.34f;
				bulletLife = 5.1f;
				break;
			}
			
			for (int i = 0; i < MAX_BULLETS; i++) {
				B = ((GameObject)Instantiate(pf_Bullet_2)).GetComponent<BulletScript>();
                B.transform.parent = transform;
                B.gameObject.SetActive(false);
                list_Bullet.Add(B);
            }
		}
		// Gun Three
		else if(gunIndex ==3)
		{
			switch(level)
			{
			case 1:
				bulletPower = 2f;
				bulletSpeed = 6.2f;
				orignalInterVal = 0.3f;
				bulletLife = 5f;
				break;
			case 2:
				bulletPower = 2.35f;
				bulletSpeed = 6.35f;
				orignalInterVal = 0.285f;
				bulletLife = 5.15f;
				break;
			case 3:
				bulletPower = 2.7f;
				bulletSpeed = 6.5f;
				orignalInterVal = 0.27f;
				bulletLife = 5.3f;
				break;
			case 4:					
				bulletPower = 3.05f;
				bulletSpeed = 6.65f;
				orignalInterVal = 0.255f;
				bulletLife = 5.45f;
				break;
			case 5:					
				bulletPower = 3.4f;
				bulletSpeed = 6.8f;
				orignalInterVal = 0.24f;
				bulletLife = 5.6f;
				break;
			}
			
			for (int i = 0; i < MAX_BULLETS; i++) 
			{
				// Even slots get pf_Bullet_3_1 and odd slots get pf_Bullet_3_2, so gun 3's
				// round-robin use alternates the two prefabs.
				if(i % 2 == 0)
				{
					B = ((GameObject)Instantiate(pf_Bullet_3_1)).GetComponent<BulletScript>();
				}
				else
				{
					B = ((GameObject)Instantiate(pf_Bullet_3_2)).GetComponent<BulletScript>();
				}
				
                B.transform.parent = transform;
                B.gameObject.SetActive(false);
                list_Bullet.Add(B);
			}
		}
		// Gun Four
		else if(gunIndex == 4)
		{	
			// Gun 4 also sets its charge values, which scale up with level; for example, at level
			// 1 a full 1.5 s charge gives power (2 + 1.5 × 3.6) × 1.1 = 8.14.
			switch(level)
			{
			case 1:
				bulletPower = 2f;
				bulletSpeed = 5f;
				orignalInterVal = 0.42f;
				bulletLife = 3f;

				chargeTime = 1.5f;
				bulletPower_PlusRate = 3.6f; 
				bulletSpeed_PlusRate = 2.5f;
				bulletLife_PlusRate = 2f;
				FULL_CHARGE_BONUS_RATE = 1.1f; 
				break;
			case 2:
				bulletPower = 2.4f;
				bulletSpeed = 5.25f;
				orignalInterVal = 0.38f;
				bulletLife = 3.1f;

				chargeTime = 1.375f;
				bulletPower_PlusRate = 4.68f; 
				bulletSpeed_PlusRate = 3.125f;
				bulletLife_PlusRate = 2.4f;
				FULL_CHARGE_BONUS_RATE = 1.125f; 
				break;
			case 3:
				bulletPower = 2.8f;
				bulletSpeed = 5.5f;
				orignalInterVal = 0.34f;
				bulletLife = 3.2f;

				chargeTime = 1.25f;
				bulletPower_PlusRate = 6.084f; 
				bulletSpeed_PlusRate = 3.906f;
				bulletLife_PlusRate = 2.88f;
				FULL_CHARGE_BONUS_RATE = 1.15f; 
				break;
			case 4:					
				bulletPower = 3.2f;
				bulletSpeed = 5.75f;
				orignalInterVal = 0.3f;
				bulletLife = 3.3f;

				chargeTime = 1.125f;
				bulletPower_PlusRate = 7.909f; 
				bulletSpeed_PlusRate = 4.883f;
				bulletLife_PlusRate = 3.456f;
				FULL_CHARGE_BONUS_RATE = 1.175f; 
				break;
			case 5:					
				bulletPower = 3.6f;
				bulletSpeed = 6f;
				orignalInterVal = 0.26f;
				bulletLife = 3.4f;

				chargeTime = 1f;
				bulletPower_PlusRate = 10.282f; 
				bulletSpeed_PlusRate = 6.104f;
				bulletLife_PlusRate = 4.147f;
				FULL_CHARGE_BONUS_RATE = 1.2f; 
                break;
			}
			
			for (int i = 0; i < MAX_BULLETS; i++) {
				B = ((GameObject)Instantiate(pf_Bullet_4)).GetComponent<BulletScript>();
                B.transform.parent = transform;
                B.gameObject.SetActive(false);
                list_Bullet.Add(B);
            }
		}

		// Special Bullet Fill List
		level = WeaponLevelManager.instance.LoadWeaponLevel(5);
		
		// Weapon slot 5 is the "Power" special, slot 6 is "Speed" and slot 7 is "Laser", matching
		// the SetGun_UI indices in ChangeBullet.
		switch(level)
		{
		case 1:
			power_Count = 8; 
			power_Power = 8f;
			break;
		case 2:
			power_Count = 10; 
			power_Power = 10f;
			break;
		case 3:
			power_Count = 12; 
			power_Power = 12f;
			break;
		case 4:
			power_Count = 14;
			power_Power = 14f;
			break;
		}

		for (int i = 0; i < MAX_SPECIAL_BULLETS; i++) {
			B = ((GameObject)Instantiate(pf_Bullet_Power)).GetComponent<BulletScript>();
            B.transform.parent = transform;
            B.gameObject.SetActive(false);
            list_Bullet_Power.Add(B);
        }

		// Speed special level; only count and power change with level, while interval, speed and
		// life keep their field values.
		level = WeaponLevelManager.instance.LoadWeaponLevel(6);
		
		switch(level)
		{
		case 1:
			speed_Count = 40; 
			speed_Power = 1.4f;
			break;
		case 2:
			speed_Count = 50; 
			speed_Power = 1.6f;
			break;
		case 3:
			speed_Count = 60; 
			speed_Power = 1.8f;
			break;
		case 4:
			speed_Count = 70;
			speed_Power = 2f;
			break;
		}

		for (int i = 0; i < MAX_SPECIAL_BULLETS; i++) {
			B = ((GameObject)Instantiate(pf_Bullet_Speed)).GetComponent<BulletScript>();
            B.transform.parent = transform;
            B.gameObject.SetActive(false);
            list_Bullet_Speed.Add(B);
        }

		// Laser special level, handled the same way as the other two.
		level = WeaponLevelManager.instance.LoadWeaponLevel(7);
		
		switch(level)
		{
		case 1:
			laser_Count = 20; 
			laser_Power = 2.6f;
			break;
		case 2:
			laser_Count = 25; 
			laser_Power = 3f;
			break;
		case 3:
			laser_Count = 30; 
			laser_Power = 3.4f;
			break;
		case 4:
			laser_Count = 35;
			laser_Power = 3.8f;
			break;
		}

		for (int i = 0; i < MAX_SPECIAL_BULLETS; i++) {
			B = ((GameObject)Instantiate(pf_Bullet_Laser)).GetComponent<BulletScript>();
            B.transform.parent = transform;
            B.gameObject.SetActive(false);
            list_Bullet_Laser.Add(B);
        }

		// Apply character's special skill buff
		if(CharacterManager.instance.UsingCharacterNum == 3)
		{
			// Character 3 raises the counts and power of all three special bullets, after the
			// level values have been set.
			power_Count += 2; 
			power_Power += 1;
			speed_Count += 10; 
			speed_Power += 0.1f;
			laser_Count += 5; 
			laser_Power += 0.2f;
		}
	}

    /// <summary>
    /// Runs in order: the interval countdown, then a gun 4 release on pointer-up, then the fire
    /// path while the pointer is held, then cancelling a charge if shoot mode has ended.
    /// </summary>
    void Update() 
    {      
        // Counts down every frame, even outside shoot mode, so a shot is ready again as soon as
        // shoot mode resumes.
        bulletInterval -= Time.deltaTime;
        
        if (SHOOT_MODE && !SHOOT_MODE_CONTROLL)
        {
			// Keeps both charge effects at the nozzle while the character turns.
			if(chargingBullet)
			{
				transf_BulletCharging.position = transf_GunNozzle.position;
				transf_BulletCharged.position = transf_GunNozzle.position;
			}

			// Release the charged shot when the touch ends
			if(gunIndex == 4 && bulletInterval < 0 && !specialBullet) 
			{
				// Release happens only on the frame the button goes up; on that frame
				// GetMouseButton is false, so the fire path below does not also run.
				if(Input.GetMouseButtonUp(0)) 
				{
					ChargingParticle(false);
					chargingBullet = false;

					// Takes the first inactive pooled bullet; if all 60 are in use the shot is
					// skipped, but the charge state is still reset.
					B = list_Bullet.FirstOrDefault(b => !b.gameObject.activeSelf);
					if(B) {
	                	// Each stat is (base + held seconds × rate) × bonus; for example, at level
	                	// 1 holding 1.5 s gives speed (5 + 1.5 × 2.5) × 1.1 = 9.625 and life (3 +
	                	// 1.5 × 2) × 1.1 = 6.6.
	                	B.Init(transf_GunNozzle.position, transf_GunNozzle.rotation, (bulletSpeed + gun_5Timer * bulletSpeed_PlusRate) * fullChargeBonus, (bulletPower + gun_5Timer * bulletPower_PlusRate) * fullChargeBonus, (bulletLife + gun_5Timer * bulletLife_PlusRate) * fullChargeBonus, 0, gun_5Timer);
	                }
					
	                gun_5Timer = 0;
	                fullChargeBonus = 1f;
	                isCharged = false;

	                sc_AudioManager.SE_Charge(false, chargeTime);
	                sc_AudioManager.PlaySE("GunShot");

					// The cooldown starts only at release, so a new charge cannot begin until it
					// runs out.
					bulletInterval = orignalInterVal;
				}
			}

			// Fire Bullet
			if (Input.GetMouseButton(0) && !EventSystem.current.IsPointerOverGameObject(Input.touchCount > 0 ? Input.GetTouch(0).fingerId : -1)) 
			{
				// touchPos is the mouse position, which follows touch 0 on a touch device.
				touchPos = Input.mousePosition;
				fingerNum = 0;
				// Depth from the camera used by ScreenToWorldPoint to place the aim point in the
				// world.
				touchPos.z = 8;				
				
                // Near the bottom of the screen the upward aim offset shrinks: ratio ≥ 0.3 adds 90
                // px, ratio 0.25 gives Lerp t = 0.5 and adds 45 px, and ratio ≤ 0.2 adds 0,
                // because Lerp clamps t.
                float ratio = touchPos.y / screenHeight;

                if (ratio < 0.3f) {
					touchPos.y += Mathf.Lerp (0, 90, (ratio - 0.2f) / 0.1f);
                }
                else {
					touchPos.y += 90;
                }

				fixTouchPos =  Camera.main.ScreenToWorldPoint(touchPos);
				// Fixed height, so LookAt turns the character toward a point at y = 0.6 no matter
				// where the screen ray lands.
				fixTouchPos.y = 0.6f;
				transf_ShootingMarker.position = new Vector2 (touchPos.x, touchPos.y);
				transf_Character.LookAt(fixTouchPos);

				if(!transf_ShootingMarker.gameObject.activeSelf) 
				{
					transf_ShootingMarker.gameObject.SetActive(true);
				}

				// Fires only once the countdown has gone below zero; each branch sets the next
				// interval.
				if(bulletInterval < 0)
				{
					// Special bullets fire from transf_SpecialNozzle, which is set only in
					// ChangeBullet, so ChangeBullet must run before this path is used.
					if(specialBullet)
					{
						switch(specialBulletName)
						{
							case "Power":
								// Power and Laser take the first inactive bullet from their pools
								// and skip the shot if none is free.
								B = list_Bullet_Power.FirstOrDefault(b => !b.gameObject.activeSelf);
								if(B) {
									B.Init(transf_SpecialNozzle.position, transf_SpecialNozzle.rotation, power_Speed, power_Power, power_Life, 0, 0);
									B.SetBulletEffect(specialBulletName);
								}
								bulletInterval = power_Interval;
								sc_AudioManager.PlaySE("PowerGun");
							break;
							
							case "Speed":
								// Speed cycles through its 20-bullet pool by index, reusing each
								// slot in turn whether or not it is still active, and wraps back
								// to 0 below.
								B = list_Bullet_Speed[bulletCounter++];
								if(B) {
									B.Init(transf_SpecialNozzle.position, transf_SpecialNozzle.rotation, speed_Speed, speed_Power, speed_Life, 0, 0);
									B.SetBulletEffect(specialBulletName);
								}
								bulletInterval = speed_Interval;

								if(bulletCounter >= list_Bullet_Speed.Count)
									bulletCounter = 0;
								sc_AudioManager.PlaySE("SpeedGun");
							break;
							
							case "Laser":
								B = list_Bullet_Laser.FirstOrDefault(b => !b.gameObject.activeSelf);
								if(B) {
									B.Init(transf_SpecialNozzle.position, transf_SpecialNozzle.rotation, laser_Speed, laser_Power, laser_Life, 0, 0);
									B.SetBulletEffect(specialBulletName);
								}
								bulletInterval = laser_Interval;

								if(bulletCounter >= list_Bullet_Laser.Count)
									bulletCounter = 0;
								sc_AudioManager.PlaySE("LaserGun");
							break;
						}

                		// The count drops on every firing tick, including when no pooled bullet
                		// was free or the name matched no case.
                		sc_BulletCounterScript.UpdateBullet_UI(--specialGunCount);
						
						// At zero, DefaultBullet switches back to the normal gun and resets the
						// interval.
						if(specialGunCount <= 0)
							DefaultBullet();
					}
					else
					{
						if(gunIndex == 0)
						{
							// Guns 0 and 1 fire one pooled bullet each, and they differ only in
							// the index value passed to Init.
							B = list_Bullet.FirstOrDefault(b => !b.gameObject.activeSelf);
							if(B) {
								B.Init(transf_GunNozzle.position, transf_GunNozzle.rotation, bulletSpeed, bulletPower, bulletLife, 5, 0);
							}
						}
						else if(gunIndex == 1)
						{
							B = list_Bullet.FirstOrDefault(b => !b.gameObject.activeSelf);
							if(B) {
								B.Init(transf_GunNozzle.position, transf_GunNozzle.rotation, bulletSpeed, bulletPower, bulletLife, 6, 0);
							}
						}
						else if(gunIndex == 2)
						{
							// 3 Bullets Per Shot
							for(int i = 0; i < 3; i++)
							{
								// Each pass searches the pool again; the three shots use different
								// bullets only if Init makes the chosen bullet active. The first
								// shot gets 1.25× power and the other two get 0.9×.
								B = list_Bullet.FirstOrDefault(b => !b.gameObject.activeSelf);
								if(i == 0)
								{
									if(B) {
										B.Init(transf_GunNozzle.position, transf_GunNozzle.rotation, bulletSpeed, bulletPower * 1.25f, bulletLife, i, 0);
									}
								}
								else
								{
									if(B) {
										B.Init(transf_GunNozzle.position, transf_GunNozzle.rotation, bulletSpeed, bulletPower * 0.9f, bulletLife, i, 0);
									}
								}
							}
						}
						else if(gunIndex == 3)
						{
							// Gun 3's Dice function
							float tempBulletLife = bulletLife;
							float tempBulletPower = bulletPower;
							// Integer range 0 to 19. Rolls 0–2 (3 in 20) cut life to 1/1.5 and
							// power to 0.95×, rolls 3–5 halve life with 0.9× power, rolls 6–8 give
							// 1.2× to both, and rolls 9–19 leave the stats unchanged.
							int randomNumber = UnityEngine.Random.Range(0, 20);
							
							if(randomNumber <= 2)
							{
								tempBulletLife = tempBulletLife / 1.5f;
								tempBulletPower = tempBulletPower * 0.95f;
							}
							else if(randomNumber <= 5)
							{
								tempBulletLife = tempBulletLife / 2f;
								tempBulletPower = tempBulletPower * 0.9f;
							}
							else if(randomNumber <= 8)
							{
								tempBulletLife = tempBulletLife * 1.2f;
								tempBulletPower = tempBulletPower * 1.2f;
							}
							
							// Gun 3 cycles through its pool by index instead of looking for an
							// inactive bullet, and wraps at MAX_BULLETS below.
							B = list_Bullet[gun_3_BulletCounter++];
							
							if(B) {
								B.Init(transf_GunNozzle.position, transf_GunNozzle.rotation, bulletSpeed, tempBulletPower, tempBulletLife, gun_4Count++, 0);
							}

							if(gun_4Count >= 5)
								gun_4Count = 3;
							
							if(gun_3_BulletCounter >= MAX_BULLETS)
								gun_3_BulletCounter = 0;
						}
						else if(gunIndex == 4)
						{							
							// Holding the pointer starts a charge once; the burst particles and
							// charge sound begin on the first frame only.
							if(!chargingBullet)
							{	
								ChargingParticle(true);
								chargingBullet = true;
								sc_AudioManager.SE_Charge(true, chargeTime);
							}

							// Adds frame time while the pointer is held. When the total passes
							// chargeTime, it is clamped to chargeTime, the charged effect plays,
							// and the bonus multiplier is applied until release.
							if(!isCharged)
							{
								gun_5Timer += Time.deltaTime; 

								if(gun_5Timer > chargeTime)
								{
									AudioManager.instance.PlaySE_Volume("Charged", 0);
									gun_5Timer = chargeTime;
									prtcl_Gun5_Charged.Play();
									fullChargeBonus = FULL_CHARGE_BONUS_RATE;
									isCharged = true;
								}
							}
						}
						else
						{
							B = list_Bullet.FirstOrDefault(b => !b.gameObject.activeSelf);
							if(B) {
								B.Init(transf_GunNozzle.position, transf_GunNozzle.rotation, bulletSpeed, bulletPower, bulletLife, 0, 0);
							}
						}

						// Gun 4 is skipped here because it resets the interval and plays its shot
						// sound at release.
						if(gunIndex != 4) 
							bulletInterval = orignalInterVal;
						
						if(gunIndex != 4) 
							sc_AudioManager.PlaySE("GunShot");
					}
				}
			}
			else
			{
                // Pointer released or over UI, so the aim marker is hidden.
                if (transf_ShootingMarker.gameObject.activeSelf) {
                    transf_ShootingMarker.gameObject.SetActive(false);
                }
            }
		}
		else
		{
            // Outside active shooting the marker stays hidden.
            if (transf_ShootingMarker.gameObject.activeSelf) {
                transf_ShootingMarker.gameObject.SetActive(false);
            }
        }

		// If you quit shooting mode but you are charging, release!
		if(!SHOOT_MODE && gunIndex == 4 && chargingBullet)
		{
			// Leaving shoot mode mid-charge drops the charge without firing and resets all charge
			// state.
			ChargingParticle(false);
			chargingBullet = false;
			gun_5Timer = 0;
			fullChargeBonus = 1f;
			isCharged = false;
			
			sc_AudioManager.SE_Charge(false, chargeTime);
		}
	}
	
	// Public functions
	
	public void ChangeBullet(string name)
	{
		// Switching to a special bullet cancels any gun 4 charge in progress, the same way leaving
		// shoot mode does.
		if(gunIndex == 4 && chargingBullet)
		{
			ChargingParticle(false);
			chargingBullet = false;
			gun_5Timer = 0;
			fullChargeBonus = 1f;
			isCharged = false;
			sc_AudioManager.SE_Charge(false, chargeTime);
		}

		// The nozzle is looked up again at each switch and used for all special shots that follow.
		transf_SpecialNozzle = GameObject.FindWithTag("Nozzle").GetComponent<Transform>();

		specialBulletName = name;
		
		// An unknown name leaves specialGunCount unchanged, but specialBullet is still set true
		// below.
		switch(name)
		{
		case "Power":
			specialGunCount = power_Count;
			sc_BulletCounterScript.SetGun_UI(5, power_Count);
			break;
		case "Speed":
			specialGunCount = speed_Count;
			sc_BulletCounterScript.SetGun_UI(6, speed_Count);
			break;
		case "Laser":
			specialGunCount = laser_Count;
			sc_BulletCounterScript.SetGun_UI(7, laser_Count);
			break;
		}

		// Set last, so the count, name and nozzle are ready before Update starts using the special
		// path.
		specialBullet = true;
	}
	
	// Private functions

	private void DefaultBullet()
	{
        // Resetting the interval makes the first normal shot wait a full cooldown after the last
        // special shot.
        bulletInterval = orignalInterVal;
		specialBullet = false;
		// Asks the player's CartController to switch back to the default gun; an object tagged
		// "Player" must exist.
		GameObject.FindWithTag("Player").GetComponent<CartController>().ChangeGun("Default");
		// Restores the counter UI for the normal gun, passing 99 as its count.
		sc_BulletCounterScript.SetGun_UI(gunIndex, 99);
	}
	
	private void ChargingParticle(bool charge)
	{
		if(charge)
		{
			// A burst of 60 particles is emitted once when charging starts. Stopping
			// clears both the charging and charged effects.
			prtcl_Gun5_Charging.Emit(60);
		}
		else
		{
			// Stop halts emission and Clear removes particles already alive, so the effects vanish
			// at once.
			prtcl_Gun5_Charging.Stop();
			prtcl_Gun5_Charging.Clear();
			
			prtcl_Gun5_Charged.Stop();
			prtcl_Gun5_Charged.Clear();
		}
	}
}
