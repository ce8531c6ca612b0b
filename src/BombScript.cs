/*
 * Places a particle burst and a sphere trigger at a given point to act as an explosion. Start sets
 * the size and particle lifetime once, from the weapon level. Bomb and EnemyBomb both move the
 * parent, play the effect and sounds, shake the camera and enable the collider for 0.1 s, after
 * which DisableCollider turns it off. They differ only in shake strength and in the order of their
 * calls.
 */
using UnityEngine;

public class BombScript : MonoBehaviour {

	Transform transf_Bomb;
	ParticleSystem prtcl_Bomb;
	SphereCollider col_Bomb;
	public PlayerBombScript sc_PlayerBombScript;

	void Start () {
		// The effect and its position live on the parent object; this child only holds the
		// collider.
		transf_Bomb = transform.parent.GetComponent<Transform> ();
		prtcl_Bomb = transf_Bomb.GetComponent<ParticleSystem>();
		col_Bomb = GetComponent<SphereCollider> ();

		int level = WeaponLevelManager.instance.LoadWeaponLevel (10);
		switch (level) {
		case 1:
			prtcl_Bomb.startLifetime = 0.3f;
			// Each level adds 1.5 to the radius and 0.1 s to the particle lifetime, so level 3
			// gives 7.5 and 0.5 s; character 3 adds 1 and 0.1 more.
			col_Bomb.radius =  4.5f;
			break;
		case 2:
			prtcl_Bomb.startLifetime = 0.4f;
			col_Bomb.radius = 6f;
			break;
		case 3:
			prtcl_Bomb.startLifetime = 0.5f;
			col_Bomb.radius = 7.5f;
			break;
		case 4:
			prtcl_Bomb.startLifetime = 0.6f;
			col_Bomb.radius = 9f;
			break;
		case 5:
			prtcl_Bomb.startLifetime = 0.7f;
			col_Bomb.radius = 10.5f;
			break;
		}
		// キャラ特別スキル：エリス
		if (CharacterManager.instance.UsingCharacterNum == 3) {
			prtcl_Bomb.startLifetime += 0.1f;
			col_Bomb.radius += 1f;
		}

	}

	// 所属しているカートから爆発する
	public void Bomb(Vector3 pos){
		transf_Bomb.position = pos;
		// 爆発エフェクト再生
		prtcl_Bomb.Play();
		// 当たり判定を有効に
		col_Bomb.enabled = true;
		// 0.1秒で当たり判定を消す
		GameObject.FindWithTag("Audio").GetComponent<AudioManager>().PlaySE("Bomb");
		GameObject.FindWithTag("Audio").GetComponent<AudioManager>().PlaySE("Destroyed");
		Camera.main.GetComponent<CameraController> ().ShakeScreen (0.3f);
		Invoke("DisableCollider",0.1f);
	}

	// 敵爆弾が爆発
	public void EnemyBomb(Vector3 pos){
		// 爆発音
		GameObject.FindWithTag("Audio").GetComponent<AudioManager>().PlaySE("Bomb");
		GameObject.FindWithTag("Audio").GetComponent<AudioManager>().PlaySE("Destroyed");
		transf_Bomb.position = pos;
		// 爆発エフェクト再生
		prtcl_Bomb.Play();
		// 当たり判定を有効に
		col_Bomb.enabled = true;
		// 0.1秒で当たり判定を消す
		Camera.main.GetComponent<CameraController> ().ShakeScreen (0.2f);
		Invoke("DisableCollider",0.1f);
	}

	// ボムのスクリプトを有効に
	public void SetPlayerBomb(){
		sc_PlayerBombScript.SetBomb (true);
	}

	void DisableCollider(){
		col_Bomb.enabled = false;
	}
}
