/*
 * Moves a pooled poison cloud toward where the player stood when Init ran. It starts moving after
 * one second and deactivates after ten seconds or on touching a player, prop or chest.
 */
using UnityEngine;

public class RafflesiaPoisonScript : MonoBehaviour {

	Transform transf_RafflesiaPoison, transf_Target;
	ParticleSystem prtcl_RafflesiaPoison;
	float speed = 1.0f, lifeTime = 10f, startMoveTimer = 1.0f;
	Vector3 targetPos;

	public void Init(Vector3 pos)
	{
		transf_RafflesiaPoison = GetComponent<Transform>();
		transf_Target = GameObject.FindWithTag("Player").GetComponent<Transform>();
		prtcl_RafflesiaPoison = GetComponent<ParticleSystem>();

		transf_RafflesiaPoison.position = pos;
		lifeTime = 10f;
		startMoveTimer = 1.0f;
		// The vector is normalized before y is cleared, so when the heights differ each step is
		// shorter than speed. The direction is never updated afterwards.
		targetPos = (transf_Target.position - transf_RafflesiaPoison.position).normalized;
		targetPos.y = 0;
		
		gameObject.SetActive(true);
		prtcl_RafflesiaPoison.Play();
	}

	void Update()
	{
		lifeTime -= Time.deltaTime;
		startMoveTimer -= Time.deltaTime;

		if(lifeTime < 0)
		{
			Delete();
		}
		if(startMoveTimer<0)
		{
			// Translate defaults to local space, so the direction is applied along the object's
			// own axes.
			transf_RafflesiaPoison.Translate(targetPos * speed * Time.deltaTime);
		}
	}
	
	void OnCollisionEnter(Collision col)
	{
		if(col.gameObject.tag=="Player" || col.gameObject.tag=="Props" || col.gameObject.tag=="Chest")
		{
			Delete();
		}
	}

	void Delete()
	{
		prtcl_RafflesiaPoison.Stop();
		// Velocities are cleared so a reused instance starts without leftover motion.
		GetComponent<Rigidbody>().velocity = Vector3.zero;
		GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
		gameObject.SetActive(false);
	}
}
