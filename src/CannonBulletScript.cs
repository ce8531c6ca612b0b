using UnityEngine;

public class CannonBulletScript : MonoBehaviour
{
	private Transform transf_CannonBullet;

	private float speed = 4f;
	private float lifeTime = 5f;

	private LayerMask defaulLayer;
	private LayerMask usedLayer;
	private bool move;

	/// <summary>
	/// Resets lifetime, layer and motion so a pooled shot can be reused.
	/// </summary>
	public void Init(Vector3 pos, Quaternion rotation){
		transf_CannonBullet = GetComponent<Transform>();
		transf_CannonBullet.position = pos;
		transf_CannonBullet.rotation = rotation;

		defaulLayer = LayerMask.NameToLayer("EnemyBullet");
		usedLayer = LayerMask.NameToLayer("UsedBullet");

		lifeTime = 5f;
		move = true;
		GetComponent<Rigidbody>().velocity = Vector3.zero;
		gameObject.layer = defaulLayer;
		gameObject.SetActive(true);
	}

	void Update()
	{
		lifeTime -= Time.deltaTime;
		// Deactivates after 5 seconds whether flying or falling.
		if(lifeTime < 0){
			gameObject.SetActive(false);
		}

		if(move){
			transf_CannonBullet.Translate(Vector3.forward * speed * Time.deltaTime);
		}else{
			// After hitting a prop or chest the shot stops flying straight and is pulled down at 9.8
			// per second squared; the used layer keeps it from counting as an enemy bullet.
			GetComponent<Rigidbody>().AddForce(Vector3.up * -9.8f * Time.deltaTime, ForceMode.VelocityChange);
		}
	}

	void OnCollisionEnter(Collision col)
	{
		if(col.gameObject.tag == "Player"){
			gameObject.SetActive(false);
		}else if(col.gameObject.tag == "Props" || col.gameObject.tag == "Chest"){
			gameObject.layer = usedLayer;
			move = false;
		}
	}
}
