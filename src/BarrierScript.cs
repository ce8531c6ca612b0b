/*
 * Gives the cart a timed shield whose HP is its lifetime in seconds; Update drains it by one per
 * second and shows it on a spawned HP bar. EnableBarrier sets the HP from the weapon level and the
 * character, finds the parent CartController and activates the object. Delete removes the bar and
 * passes control back to the cart's DisableBarrier.
 */
using UnityEngine;

public class BarrierScript : MonoBehaviour{

	private const float ENEMY_DAMAGE = 2.5f;

	//HPバー
	public HPbarControllerScript sc_HPbarControllerScript;
	HPbarScript sc_HPbarScript;

	// 所属しているカートのスクリプト
	CartController sc_CartController;

	// バリアのHP
	float max_Barrier_HP;
	float barrierHP;

	public void EnableBarrier(){

		int level = WeaponLevelManager.instance.LoadWeaponLevel (8);
		switch (level) {
		case 1:
			// Level 1 gives 2.5*2 + 1.5 = 6.5 seconds, and each level adds 0.75, up to 9.5 at
			// level 5; any other level keeps the previous max value.
			max_Barrier_HP = ENEMY_DAMAGE * 2f + 1.5f;
			break;
		case 2:
			max_Barrier_HP = ENEMY_DAMAGE * 2f + 2.25f;
			break;
		case 3:
			max_Barrier_HP = ENEMY_DAMAGE * 2f + 3f;
			break;
		case 4:
			max_Barrier_HP = ENEMY_DAMAGE * 2f + 3.75f;
			break;
		case 5:
			max_Barrier_HP = ENEMY_DAMAGE * 2f + 4.5f;
			break;
		}
		// キャラ特別スキル：エリス
		if (CharacterManager.instance.UsingCharacterNum == 3) {
			max_Barrier_HP += 1.5f;
		}

		sc_CartController = GetComponentInParent<CartController> ();
		barrierHP = max_Barrier_HP;
		sc_HPbarScript = sc_HPbarControllerScript.SpawnHPbarBarrier (this.transform, barrierHP ,barrierHP, 1f);
		this.gameObject.SetActive (true);
	}

	void Update(){
		barrierHP -= Time.deltaTime;
		if (barrierHP <= 0) {
			Delete ();
		}
		sc_HPbarScript.UpdateHP (barrierHP);
	}

	void OnTriggerEnter(Collider col){
		switch (col.tag) {
		case "Props":
		case "Chest":
			// HPバーを削除
			sc_HPbarScript.Delete();
			sc_CartController.Damaged (999);
			break;
		case "EnemyBullet":
			// 弾も消滅
			col.gameObject.SetActive (false);
			break;
		}
	}

	public void Delete(){
		sc_HPbarScript.Delete();
		sc_CartController.DisableBarrier ();
	}
}
