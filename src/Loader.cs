/*
 * Creates each global manager from its prefab when the scene wakes.
 */
using UnityEngine;

public class Loader : MonoBehaviour {
	public GameObject gameManager;
	public GameObject audioManager;
	public GameObject enemyGenerator;
	public GameObject weaponLevelManager;
	public GameObject characterManager;
	public GameObject paymentManager;

	// Use this for initialization
	void Awake () {
		// Each prefab is instantiated only while that manager's static instance is still null, so
		// a scene loaded after a manager already exists adds no second copy.
		if(GameManager.instance == null) {
			Instantiate(gameManager);
		}

		if(AudioManager.instance == null) {
			Instantiate(audioManager);
		}

		if(EnemyGenerator.instance == null) {
			Instantiate(enemyGenerator);
		}

		if(WeaponLevelManager.instance == null) {
			Instantiate(weaponLevelManager);
		}

		if(CharacterManager.instance == null) {
			Instantiate(characterManager);
		}
	 if(PaymentManager.instance==null){
			Instantiate(paymentManager);
		}

	}
}
