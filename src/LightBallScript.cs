/*
 * Moves a particle projectile along its own forward axis and deactivates it when its lifetime ends
 * or when it hits certain objects, so Init can reactivate it.
 */
using UnityEngine;

public class LightBallScript : MonoBehaviour {
	private Transform transf_LightBall;
	private ParticleSystem prtcl_LightBall;

	private float speed = 3.5f, lifeTime = 3f;

	public void Init(Vector3 pos, Quaternion rotation) {
		transf_LightBall = GetComponent<Transform> ();
		prtcl_LightBall = GetComponent<ParticleSystem> ();
		transf_LightBall.position = pos;
		transf_LightBall.rotation = rotation;
		// Each Init resets the lifetime to 5 s, overriding the field's first value of 3; at speed
		// 3.5 the ball covers about 17.5 units.
		lifeTime = 5;

		gameObject.SetActive (true);
		prtcl_LightBall.Play ();
	}
	
	// Update is called once per frame
	void Update () {
		lifeTime -= Time.deltaTime;
		if (lifeTime < 0) {
			prtcl_LightBall.Stop ();
			gameObject.SetActive (false);
		}
		transf_LightBall.Translate(Vector3.forward * speed * Time.deltaTime);
	}

	void OnCollisionEnter(Collision col) {
		if (col.gameObject.tag == "Player" || col.gameObject.tag == "Props" || col.gameObject.tag == "Chest") {
			prtcl_LightBall.Stop ();
			gameObject.SetActive (false);
		}
	}
}
