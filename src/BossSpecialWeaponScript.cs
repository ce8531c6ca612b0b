/*
 * Runs the boss's charged shot. Fire places it just in front of the boss and grows it from nothing
 * to full size over three seconds, fading the core in while Update keeps it attached to the boss.
 * Ready then enables its collider, starts its flight and calls BossController.FinishedCharging.
 */
using UnityEngine;

public class BossSpecialWeaponScript : MonoBehaviour {

	private Transform transf_Special;
	private Transform transf_Boss;

	private Collider col_Special;

	private MeshRenderer mesh_Core;

	private ParticleSystem prtcl_Charge;

	private float lifePoint;
	private bool fire;

	private float scaleTime = 3.0f;
	private float bulletSpeed = 2.0f;


	public void Fire (Vector3 pos, Transform boss) {

		transf_Special = GetComponent<Transform>();
		transf_Boss = boss;

		col_Special = GetComponent<Collider>();
		mesh_Core = transf_Special.FindChild ("Core").GetComponent<MeshRenderer>();
		
		// It sits 0.7 high and one unit toward the player, matching the position Update keeps
		// while charging.
		transf_Special.position = new Vector3(pos.x, 0.7f, pos.z - 1.0f);
		transf_Special.localScale = Vector3.zero;
		col_Special.enabled = false;

		lifePoint = 5.0f;
		fire = false;
		
		gameObject.SetActive(true);

		prtcl_Charge = transf_Special.FindChild("Prtcl_Charge").GetComponent<ParticleSystem>();
		prtcl_Charge.Play ();

		// The tween feeds 0→1 into Charging, which uses it as both scale and core alpha.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", scaleTime, "easetype", "easeOutCirc", "onupdate", "Charging", "oncomplete", "Ready"));
	}


	void Charging (float num) {

		transf_Special.localScale = new Vector3(num, num, num);
		mesh_Core.material.color = new Color(0.0f, 0.79f, 1.0f, num);
	}


	void Ready () {

		transf_Special.localScale = Vector3.one;
		mesh_Core.material.color = new Color(0.0f, 0.79f, 1.0f, 1.0f);
		prtcl_Charge.Stop ();
		prtcl_Charge.Clear ();
		col_Special.enabled = true;
		fire = true;

		transf_Boss.GetComponent<BossController>().FinishedCharging ();
	}

	void Update () {
	
		if (fire) {

			// The shot flies for five seconds at 2 units per second along its local -z, then hides
			// itself.
			lifePoint -= Time.deltaTime;

			if (lifePoint < 0.0f) {
				gameObject.SetActive(false);
			}

			transf_Special.Translate(-Vector3.forward * bulletSpeed * Time.deltaTime);
			
		} else {
			
			transf_Special.position = new Vector3(transf_Boss.position.x, 0.7f, transf_Boss.position.z - 1.0f);
		}
	}


	void OnCollisionEnter (Collision col) {

		if (col.gameObject.tag == "Props") {
			// Props and chests in its path take 999 damage.
			col.gameObject.GetComponent<PropScript>().Damaged(999);
		
		} else if (col.gameObject.tag == "Chest") {
			col.gameObject.GetComponent<ChestScript>().Damaged(999);
		}
	}


	public void Delete () {

		// Removing any running iTween ends a charge that was still in progress, so Ready cannot
		// fire after the boss is gone.
		if (gameObject.GetComponent<iTween>() != null) {
			Destroy(gameObject.GetComponent<iTween>());
		}
		gameObject.SetActive(false);
	}
}
