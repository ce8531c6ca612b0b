/*
 * Drives one pooled destructible prop from activation to removal. Init places and activates it and
 * starts CheckPos. Later, Damaged, a Bomb collision or CheckPos calls Delete, which marks the
 * prop's map cell and deactivates it so its pool can hand it out again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PropScript : MonoBehaviour {

	Transform transf_Prop, transf_Target;
	ParticleSystem prtcl_Damage, prtcl_Destroyed;
	HPbarScript sc_HPbarScript;
	float lifePoint, heightHPbar;
	bool firstDamaged, checkDestroyed;

	public void Init(string name, Vector3 pos, float life, ParticleSystem prtcl)
	{
		transf_Prop = GetComponent<Transform>();
		transf_Prop.position = pos;
		transf_Target = GameObject.FindWithTag("Player").GetComponent<Transform>();
		// Particle
		prtcl_Damage = GameObject.FindWithTag("Prtcl_Damage").GetComponent<ParticleSystem>();
		prtcl_Destroyed = prtcl;

		lifePoint = life;
		heightHPbar = 1.0f;
		firstDamaged = true;
		checkDestroyed = false;

		gameObject.SetActive(true);
		if(name=="StonePillar")
		{
			// Jump
			iTween.MoveTo(gameObject, iTween.Hash("y",0.046f,"time",0.5f,"easingtype","easeInQuint"));
			heightHPbar = 1.2f;
			// Casts up to 10 units straight down from the pillar; if a Rail lies under it, that
			// rail is told an obstacle now sits on it.
			Ray ray = new Ray(transf_Prop.position, -transf_Prop.up);
			RaycastHit hit;
			if(Physics.Raycast(ray, out hit, 10.0f))
			{
				if(hit.collider.tag == "Rail")
				{
					hit.collider.GetComponent<RailScript>().RailOnObstacle();
				}
			}
		}
		StartCoroutine ("CheckPos");
	}
	// Only when Errors, objects should be deleted by coroutine.
	IEnumerator CheckPos()
	{
		// Deactivating the GameObject in Delete stops this coroutine, and the next Init starts a
		// new one. Example: with the player at z 20, a prop at z 14 is removed at the next check
		// (20 - 14 = 6 > 5), but one at z 15 is not (20 - 15 = 5).
		yield return new WaitForSeconds(5.0f);
		while(true)
		{
			if(transf_Target.position.z - transf_Prop.position.z > 5.0f)
			{
				Delete();
			}
			yield return new WaitForSeconds(1.0f);
		}
	}

	public void Damaged(float damage)
	{
		// Example: with life 30, a first hit of 10 spawns a bar showing 30 falling to 20. A first
		// hit of 30 or more destroys the prop without ever creating a bar.
		if(firstDamaged && lifePoint-damage>0)
		{
			sc_HPbarScript = GameObject.FindWithTag("HP").GetComponent<HPbarControllerScript>().SpawnHPbarObj(transf_Prop, lifePoint, lifePoint-damage, heightHPbar);
			firstDamaged = false;
		}

		lifePoint -= damage;
		if(lifePoint <= 0)
		{
			prtcl_Destroyed.transform.position = transf_Prop.position;
			prtcl_Destroyed.Emit(20);
			GameObject.FindWithTag("Audio").GetComponent<AudioManager>().PlaySE("Destroyed");
			Delete();
		}
		else
		{
			sc_HPbarScript.UpdateHP(lifePoint);
		}
	}

	void Delete()
	{
		// firstDamaged is still true when no HP bar was spawned, so there is no bar to remove.
		if(!firstDamaged)
		{
			sc_HPbarScript.Delete();
		}
		// Writes 1 to the map cell at the prop's rounded z and x.
		GameObject.FindWithTag("MapGenerator").GetComponent<MapGenerator>().SetMapListNum(Mathf.RoundToInt(transf_Prop.position.z), Mathf.RoundToInt(transf_Prop.position.x), 1);
		gameObject.SetActive(false);
	}

	void OnCollisionEnter(Collision col)
	{
		// Main bullet effect
		if(col.gameObject.tag == "Bullet")
		{
			prtcl_Damage.transform.position = col.contacts[0].point;
			prtcl_Damage.Emit(10);
		}
		else if(col.gameObject.tag == "Bomb")
		{
			// A Bomb destroys the prop outright, whatever life it has left.
			prtcl_Destroyed.transform.position = transf_Prop.position;
			prtcl_Destroyed.Emit(20);
			Delete();
		}
	}
	
	public void LaserGunParticle()
	{
		// Main bullet effect
		prtcl_Damage.transform.position = transf_Prop.position;
		prtcl_Damage.Emit(10);
	}

}
