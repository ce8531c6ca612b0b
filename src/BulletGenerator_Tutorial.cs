/*
 * Keeps a pool of 60 inactive tutorial bullets under this object and, while SHOOT_MODE is on and
 * SHOOT_MODE_CONTROLL is off, fires one from the nozzle whenever the pointer is held and a
 * cooldown has run out. Start fills the pool and the tag lookups that Update depends on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;

public class BulletGenerator_Tutorial : MonoBehaviour
{
	private const int MAX_BULLETS = 60;

	private AudioManager sc_AudioManager;
	private Transform transf_Character;
	private Transform transf_GunNozzle;
	private Transform transf_SpecialNozzle;
	public Object pf_TutorialBullet;
	private Transform transf_BulletCharge;
    public List<TutorialBulletScript> list_TutorialBulletScript;

	private float bulletInterval = 0.5f;
	private float orignalInterVal = 0.5f;
	private float bulletSpeed = 5f;
	private float bulletPower = 1f;
	[System.NonSerialized]
	public bool SHOOT_MODE;
	[System.NonSerialized]
	public bool SHOOT_MODE_CONTROLL;

	private TutorialBulletScript TB;
	private Vector3 touchPos;
	private Vector3 fixTouchPos;
	private bool chargingBullet;
	private int gunIndex;
	private float bulletLife;

	void Start ()
	{
		gunIndex = 0;
		bulletPower = 1.25f;
		bulletSpeed = 5f;
		orignalInterVal = 0.25f;
		bulletLife = 4f;

		for(int i=0;i<MAX_BULLETS;i++){
			TutorialBulletScript bullet = (Instantiate(pf_TutorialBullet) as GameObject).GetComponent<TutorialBulletScript>();
			bullet.transform.parent = transform;
			bullet.gameObject.SetActive(false);
			list_TutorialBulletScript.Add(bullet);
		}
		sc_AudioManager = (GameObject.FindWithTag("Audio")).GetComponent<AudioManager>();
		transf_Character = (GameObject.FindWithTag("Character")).GetComponent<Transform>();
		transf_GunNozzle = (GameObject.FindWithTag("Nozzle")).GetComponent<Transform>();
	}

	void Update ()
	{
		if(SHOOT_MODE && !SHOOT_MODE_CONTROLL){
			if(chargingBullet){
				transf_BulletCharge.position = transf_GunNozzle.position;
			}

			// The countdown keeps falling while the button is up, so the first press after a pause
			// fires at once; each shot restarts it at 0.25 s, which allows about four shots a
			// second at most.
			bulletInterval -= Time.deltaTime;
            if (bulletInterval < 0f && Input.GetMouseButton(0))
            {
				// Uses the first touch (or the mouse) unless it is over UI, in which case the second
				// touch aims; a lone finger on UI aims and fires nothing.
				if (!EventSystem.current.IsPointerOverGameObject (Input.touchCount > 0 ? Input.GetTouch(0).fingerId : -1))
                {
					touchPos = Input.mousePosition;
				}else if (Input.touchCount > 1){
					touchPos = Input.GetTouch (1).position;
				}else{
					// Leaving here skips the cooldown reset, so a shot follows as soon as a finger
					// lands off the UI.
					return;
				}
				
				// With z at 8, ScreenToWorldPoint gives the point 8 units in front of the camera;
				// its height is then pinned to 0.6 before the character turns to face it.
				touchPos.z = 8f;
				fixTouchPos = Camera.main.ScreenToWorldPoint (touchPos);
				fixTouchPos.y = 0.6f;
				transf_Character.LookAt (fixTouchPos);

					if(gunIndex == 0){
					TB = list_TutorialBulletScript.FirstOrDefault(b => !b.gameObject.activeSelf);
					if (TB)
						TB.Init (transf_GunNozzle.position, transf_GunNozzle.rotation, bulletSpeed, bulletPower, bulletLife, 5, 0f);
					}

				// This runs even when every pooled bullet was active and nothing was fired.
				bulletInterval = orignalInterVal;
				sc_AudioManager.PlaySE("GunShot");
			}
		}
    }
}
