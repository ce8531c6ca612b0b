/*
 * A coin bag that rises from below ground once the player is within 5 units, pays coins as it
 * takes damage, and sinks away after 3 seconds or when broken. Init resets its state and starts
 * CheckPos. The rise tween calls StartCountTime, which schedules Hide, and Hide's sink tween calls
 * Delete to deactivate the bag for reuse. Damaged and Destroyed both pay through the coin counter,
 * and isHide and isDestroyed keep the sink and the final payout to one time each.
 */
using UnityEngine;
using System.Collections;

public class BonusCoinBagScript : MonoBehaviour {
	
	// ボーナスコインの袋としてのHP
	const float DEFAULT_HP = 40f;

	const int DESTROYED_PLUS_COIN = 5;

	const int ShowingTime=3;

	public ParticleSystem prtcl_Coin;
	public ParticleSystem prtcl_Damage;

	Transform transf_CoinBag;
	Transform transf_Target;

	CoinCounterScript sc_CoinCounterScript;

	float coinBagHP;
	float totalDamage;
	bool isHide;
	bool isDestroyed;

	// 最初に生成されたと同時に実行される(HPとポップの出現位置)
	public void Init(Vector3 pos,float hp){
		transf_Target = GameObject.FindWithTag ("Player").GetComponent<Transform>();
		transf_CoinBag = GetComponent<Transform>();

		// コインカウンターを取得しておく
		sc_CoinCounterScript = GameObject.FindWithTag ("CoinCounter").GetComponent<CoinCounterScript> ();

		transf_CoinBag.position = new Vector3(pos.x,-2f,pos.z);
		coinBagHP = DEFAULT_HP;
		totalDamage = 0;
		isHide = false;
		isDestroyed = false;

		// 最初無効にしていた場合があるので
		this.gameObject.SetActive (true);

		StartCoroutine ("CheckPos");
	}

	// プレイヤーとの距離を図る
	IEnumerator CheckPos(){
		// 出現後から2秒まつ
		yield return new WaitForSeconds (2f);

		while (true) {
			// Only z is compared: the bag qualifies when it is less than 5 units ahead of the
			// player, or already behind.
			if (transf_CoinBag.position.z - transf_Target.position.z < 5f) {
				// 移動 y 0.046
				iTween.MoveTo (this.gameObject, iTween.Hash ("y", 0.046f, "time", 2f, "oncomplete", "StartCountTime"));
				// 音を流す
				AudioManager.instance.PlaySE ("ShowCoinBag");
				StopCoroutine ("CheckPos");
			}
			yield return new WaitForSeconds (0.1f);
		}
	}

	// 一定時間後に小袋を隠す
	void StartCountTime(){
		Invoke ("Hide", ShowingTime);
	}

	// ダメージ判定
	void OnCollisionEnter(Collision col){
		switch (col.gameObject.tag) {
		case "Bullet":
			prtcl_Damage.transform.position = col.contacts [0].point;
			prtcl_Damage.Emit (10);
			break;
		case "Bomb":
			Destroyed ();
			break;
		}
	}

	// ダメージ処理 定期的にコインを生成する
	public void Damaged(float damage){
		coinBagHP -= damage;
		if (coinBagHP <= 0) {
			Destroyed ();
		} else {
			totalDamage += damage;
			int coin = 0;
			// Each 2 points of accumulated damage pays one coin and the remainder carries over.
			// Example: a hit of 3 pays 1 coin with 1 left over, and a second hit of 3 brings the
			// total to 4 and pays 2 coins.
			if (totalDamage >= 2f) {
				do {
					totalDamage -= 2f;
					coin++;
				} while(totalDamage >= 2f);

				prtcl_Coin.transform.position = transf_CoinBag.position+new Vector3(0,0.5f,0);
				prtcl_Coin.Emit (coin);
				Debug.Log ("Coins"+coin);
				sc_CoinCounterScript.UpdateCoin (coin);
				AudioManager.instance.PlaySE ("GetCoin");
			}

		}
	}

	// レーザーガンのレーザーが当たった場合
	public void LaserGunParticle(){
		prtcl_Damage.transform.position = transf_CoinBag.position;
		prtcl_Damage.Emit (10);
	}

	// 破壊された時コイン発生 + 5コイン
	void Destroyed(){
		// A broken bag pays once; later hits while it sinks pay nothing more.
		if (isDestroyed) {
			return;
		}
		isDestroyed = true;
		// Pays half the remaining HP, rounded up, plus 5: remaining HP 7 gives ceil(3.5)+5 = 9
		// coins. After a killing blow HP is at or below zero, so the payout is about the 5 bonus
		// alone.
		int coin = Mathf.CeilToInt (coinBagHP/2f);
		coin += DESTROYED_PLUS_COIN;
		prtcl_Coin.transform.position = transf_CoinBag.position+new Vector3(0,0.5f,0);
		prtcl_Coin.Emit (coin);
		sc_CoinCounterScript.UpdateCoin (coin);
		AudioManager.instance.PlaySE ("GetCoin");
		Hide ();
	}

	// 小袋を隠す(一度だけ発動できるように)
	public void Hide(){
		if (isHide) {
			return;
		}
		isHide = true;
		// 移動
		iTween.MoveTo (this.gameObject, iTween.Hash ("y", -2f, "time", 2f, "oncomplete", "Delete"));
		// 音を流す
		AudioManager.instance.PlaySE ("HideCoinBag");
	}

	void Delete(){
		this.gameObject.SetActive (false);
	}
}
