/*
 * Shows the current gun and its remaining ammo as 3D digit objects, tinted with that gun's colour.
 * It shows one pooled digit per place, hiding the previous one before showing the next, and shows
 * an infinity object when ammo is 99 or more.
 */
using UnityEngine;
using System.Collections.Generic;

public class BulletCounterScript : MonoBehaviour {

	private Transform transf_BulletCounter;
	private Transform transf_Camera;

	public List<GameObject> list_Gun;
	public List<GameObject> list_One;
	public List<GameObject> list_Ten;

	public GameObject number_Infinity;

	public List<Color> list_GunColor;
	public Material mat_BulletCounter;


	private GameObject preNum_One = null;
	private GameObject preNum_Ten = null;

	private int gunIndex;
	private int one;
	private int ten;

	private int usableBullets = 99;

	private Vector3 cameraDefaultPos;

	void Start () {

		transf_BulletCounter = GetComponent<Transform>();
		transf_Camera = Camera.main.GetComponent<Transform>();

		cameraDefaultPos = transf_Camera.position;
	
		// Set gun
		gunIndex = WeaponLevelManager.instance.UsingGunNumer;
		list_Gun[gunIndex].SetActive(true);

		mat_BulletCounter.color = list_GunColor[gunIndex];
	}
	

	void Update () {
	
		// Keeps the counter shifted by exactly the distance the camera has moved since Start.
		transf_BulletCounter.position = transf_Camera.position - cameraDefaultPos;
	}


	public void SetGun_UI (int nameIndex, int bullets) {

		list_Gun[gunIndex].SetActive(false);
		list_Gun[nameIndex].SetActive(true);
		gunIndex = nameIndex;

		mat_BulletCounter.color = list_GunColor[gunIndex];

		// Both digits are hidden when infinity is shown, so a later number starts from a clear
		// display.
		if (bullets >= 99) {

			if (preNum_One != null) {
				preNum_One.SetActive(false);
			}

			if (preNum_Ten != null) {
				preNum_Ten.SetActive(false);
			}

			number_Infinity.SetActive(true);

		} else {

			usableBullets = bullets;
			// Example: 47 gives a ones digit of 7 and a tens digit of 4. For 5, the tens digit is
			// 0, so only the ones digit is shown.
			one = usableBullets % 10;
			ten = (Mathf.FloorToInt(usableBullets / 10)) % 10;

			if (number_Infinity.activeSelf) {
				number_Infinity.SetActive(false);
			}

			if (preNum_One != null) {
				preNum_One.SetActive(false);
			}

			preNum_One = list_One[one];
			preNum_One.SetActive(true);
		
			if (preNum_Ten != null) {
				preNum_Ten.SetActive(false);
			}

			// A zero tens digit is left blank instead of drawing a leading zero.
			if (ten == 0) {
				return;
			}

			preNum_Ten = list_Ten[ten];
			preNum_Ten.SetActive(true);
		}
	}


	public void UpdateBullet_UI (int num) {

		usableBullets = num;
		one = usableBullets % 10;
		ten = (Mathf.FloorToInt(usableBullets / 10)) % 10;
	
		if (preNum_One != null) {
			preNum_One.SetActive(false);
		}
		
		preNum_One = list_One[one];
		preNum_One.SetActive(true);
		
		if (preNum_Ten != null) {
			preNum_Ten.SetActive(false);
		}
		
		if (ten == 0) {
			return;
		}
		
		preNum_Ten = list_Ten[ten];
		preNum_Ten.SetActive(true);
	}
}
