/*
 * Holds five pools of enemy projectiles, built in Start as inactive children: five each of the
 * plain bullet, fireball, cannon bullet and light ball, and ten poison objects. Each spawn method
 * takes the first inactive object from its pool and calls its Init with the given position, plus
 * rotation or charge transform where it takes one. When a pool is exhausted the request is
 * dropped. Spawn calls that arrive before Start find the lists without the objects created here.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class EnemyBulletGenerator : MonoBehaviour {
	
	/// <summary>
	/// Pool size for every projectile type except the poison, which uses 10.
	/// </summary>
	private const int MAX_EnemyBullet = 5;
	
	public Object pf_EnemyBullet;
	public Object pf_Fireball;
	public Object pf_CannonBullet;
	public Object pf_RafflesiaPoison;
	public Object pf_LightBall;
	
	public List<EnemyBulletScript> list_EnemyBullet;
	public List<FireballScript> list_Fireball;
	public List<CannonBulletScript> list_CannonBullet;
	public List<RafflesiaPoisonScript> list_RafflesiaPoison;
	public List<LightBallScript> list_LightBall;
	
	private EnemyBulletScript EnemyBullet;
	private FireballScript Fireball;
	private CannonBulletScript CannonBullet;
	private RafflesiaPoisonScript RafflesiaPoison;
	private LightBallScript LightBall;
	
	void Start() {
		for(int i = 0; i < MAX_EnemyBullet; i++) {
			// The cast needs the prefab to be a GameObject, because Instantiate returns a clone of
			// the same type as its argument.
			EnemyBullet = ((GameObject)Instantiate(pf_EnemyBullet)).GetComponent<EnemyBulletScript>();
			EnemyBullet.transform.parent = transform;
			EnemyBullet.gameObject.SetActive(false);
			list_EnemyBullet.Add(EnemyBullet);
		}
		
		for(int i = 0; i < MAX_EnemyBullet; i++) {
			Fireball = ((GameObject)Instantiate(pf_Fireball)).GetComponent<FireballScript>();
			Fireball.transform.parent = transform;
			Fireball.gameObject.SetActive(false);
			list_Fireball.Add(Fireball);
		}
		
		for(int i = 0; i < MAX_EnemyBullet; i++) {
			CannonBullet = ((GameObject)Instantiate(pf_CannonBullet)).GetComponent<CannonBulletScript>();
			CannonBullet.transform.parent = transform;
			CannonBullet.gameObject.SetActive(false);
			list_CannonBullet.Add(CannonBullet);
		}

		// The poison pool is twice the size of the others.
		for(int i = 0; i < 10; i++) {
			RafflesiaPoison = ((GameObject)Instantiate(pf_RafflesiaPoison)).GetComponent<RafflesiaPoisonScript>();
			RafflesiaPoison.transform.parent = transform;
			RafflesiaPoison.gameObject.SetActive(false);
			list_RafflesiaPoison.Add(RafflesiaPoison);
		}

		for(int i = 0; i < MAX_EnemyBullet; i++) {
			LightBall = ((GameObject)Instantiate(pf_LightBall)).GetComponent<LightBallScript>();
			LightBall.transform.parent = transform;
			LightBall.gameObject.SetActive(false);
			list_LightBall.Add(LightBall);
		}
	}

	public GameObject Spawn(Transform _ChargePos) {
		EnemyBullet = list_EnemyBullet.FirstOrDefault(e => e.gameObject.activeSelf == false);
		
		if(EnemyBullet) {
			// Hands the caller whatever the bullet's Init returns; callers get null when every
			// bullet is in use.
			return EnemyBullet.Init(_ChargePos);
		}
		
		return null;
	}

	public void SpawnFireball(Vector3 pos, Quaternion rotation) {
		Fireball = list_Fireball.FirstOrDefault(f => f.gameObject.activeSelf == false);
		
		if(Fireball) {
			Fireball.Init(pos, rotation);
		}
	}

	public void SpawnCannonBullet(Vector3 pos, Quaternion rotation) {
		CannonBullet = list_CannonBullet.FirstOrDefault(c => c.gameObject.activeSelf == false);
		
		if(CannonBullet) {
			CannonBullet.Init(pos, rotation);
		}
	}

	public void SpawnRafflesiaPoison(Vector3 pos) {
		RafflesiaPoison = list_RafflesiaPoison.FirstOrDefault(r => r.gameObject.activeSelf == false);
		
		if(RafflesiaPoison) {
			RafflesiaPoison.Init(pos);
		}
	}

	public void SpawnLightBall(Vector3 pos, Quaternion rotation) {
		LightBall = list_LightBall.FirstOrDefault(f => f.gameObject.activeSelf == false);
		
		if(LightBall) {
			LightBall.Init(pos, rotation);
		}
	}
}
