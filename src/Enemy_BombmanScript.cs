/*
 * Drives a grid-walking enemy that steps toward the player and blows up when close. Init caches
 * scene objects, places the enemy at floor height and starts the Move coroutine. Every 0.8 seconds
 * Move does one of three things: it removes the enemy once the player has passed it, hands over to
 * the Explosion coroutine when the player is within 3 units, or picks one neighbouring cell
 * through MapGenerator. The step methods turn the enemy, fire the move animation and update the
 * shared grid, stepping only into cells holding 1 and marking the held cell 3. They do not move
 * the transform themselves. Damaged, bomb hits, Death and Explosion all free the held cell and
 * deactivate the object.
 */
using UnityEngine;
using System.Collections;

/*
 * AI 敵ボンドマン挙動クラス
 * AI Enemy Bombman Movement Class
 * 
 */
public class Enemy_BombmanScript : MonoBehaviour 
{
	//----------------
	//変数
	//----------------
	Transform transf_Enemy_Bombman;
	Transform transf_Target;
	Animator anim_Enemy_Bombman;
	MeshRenderer mesh_Bombman;
	/// <summary>
	/// Assigned in the Inspector; Explosion alternates it with the default material to make the
	/// enemy flash before it blows up.
	/// </summary>
	public Material mat_BombmanExplosion;
	/// <summary>
	/// Material the renderer had at Init, put back on Explosion's odd steps and by Death.
	/// </summary>
	Material mat_BombmanDefault;
	HPbarScript sc_HPbarScript;
	ParticleSystem prtcl_Damage;
	ParticleSystem prtcl_Death;
	ParticleSystem prtcl_Death_Main;
	MapGenerator sc_MapGenerator;
	/// <summary>
	/// Grid cell as column x and row z for MapGenerator calls, which take the row first; Move
	/// re-reads it from the rounded position each pass, then a step method shifts it by one.
	/// </summary>
	int currentXpos;
	int currentZpos;
	float lifePoint;
	
	/// <summary>
	/// True until an HP bar has been spawned; Death and Explosion delete the bar only when it is
	/// false.
	/// </summary>
	bool firstDamaged;
	/// <summary>
	/// Set by Death so later Damaged calls do nothing.
	/// </summary>
	bool isDead;
	
	/*
	 * Function Init()   初期化関数
	 * Arguments         引数
	 * 1、Vector3 pos    設置位置座標
	 * 2、float life     ライフ
	 */
	public void Init (Vector3 pos, float life)
	{
		transf_Enemy_Bombman = gameObject.GetComponent<Transform>();
		transf_Target = GameObject.FindWithTag("Player").GetComponent<Transform>();
		anim_Enemy_Bombman = transf_Enemy_Bombman.GetComponent<Animator>();
		mesh_Bombman = GetComponent<MeshRenderer>();
		mat_BombmanDefault = mesh_Bombman.material;
		prtcl_Damage = GameObject.FindWithTag("Prtcl_Damage").GetComponent<ParticleSystem>();
		prtcl_Death = GameObject.Find("Prtcl_Death").GetComponent<ParticleSystem>();
		prtcl_Death_Main = GameObject.Find("Prtcl_Death_Main").GetComponent<ParticleSystem>();
		sc_MapGenerator = GameObject.Find("MapGenerator").GetComponent<MapGenerator>();
		// Only x and z of pos are used; y is pinned to the floor height 0.046 that Update and
		// FixPosition also use.
		transf_Enemy_Bombman.position = new Vector3(pos.x, 0.046f, pos.z);
		// Example: pos (3.2, 0, 7.6) gives column 3, row 8.
		currentXpos = Mathf.RoundToInt(pos.x);
		currentZpos = Mathf.RoundToInt(pos.z);
		transf_Enemy_Bombman.localScale = Vector3.one;
		// Rebind resets the Animator so it starts again from its default state.
		anim_Enemy_Bombman.Rebind();
		lifePoint = life;
		firstDamaged = true;
		isDead = false;
		transf_Enemy_Bombman.gameObject.SetActive(true);
		// Started by name so that Move can stop itself with StopCoroutine("Move").
		StartCoroutine("Move");
	}//Init

	//床に埋もれ防止
	void Update()
	{
		// Lifts the enemy back to 0.046 whenever it has sunk below 0.04, e.g. y 0.02 becomes
		// 0.046; greater heights are left alone.
		if (transf_Enemy_Bombman.position.y < 0.04f)
		{
			transf_Enemy_Bombman.position = 
				new Vector3(transf_Enemy_Bombman.position.x, 0.046f, transf_Enemy_Bombman.position.z);
		}
	}//Update

	/*
	 * Function Move()    移動処理
	 */
	IEnumerator Move ()
	{
		while (true) 
		{
			//Z位置の差が3以上だったら
			if(transf_Target.position.z - transf_Enemy_Bombman.position.z > 3)
			{
				// The player is more than 3 units further along +z, e.g. player z 10 against enemy
				// z 6.5 gives 3.5, so the enemy has been left behind and is removed; yield break
				// ends the loop after Death has deactivated it.
				Death();
				yield break;
			}//if
			
			//距離が3N以下だったら爆発する
			if(Vector3.Distance(transf_Target.position, transf_Enemy_Bombman.position) < 3.0f)
			{
				// Within 3 units the enemy plays the explode animation and hands over to
				// Explosion; stopping Move by name keeps further steps from being chosen while it
				// flashes.
				anim_Enemy_Bombman.SetTrigger("Explode_t");
				StartCoroutine("Explosion");
				StopCoroutine("Move");
			}
			else
			{
				// Whole-cell gaps to the player; together with whether the enemy is ahead (greater
				// z), they pick which branch below runs.
				int Zdis = Mathf.Abs(Mathf.RoundToInt(transf_Target.position.z - transf_Enemy_Bombman.position.z));
				int Xdis = Mathf.Abs(Mathf.RoundToInt(transf_Target.position.x - transf_Enemy_Bombman.position.x));
				// Resyncs the cell from the actual position before any neighbour lookup, because
				// the step methods changed only the counters.
				currentXpos = Mathf.RoundToInt(transf_Enemy_Bombman.position.x);
				currentZpos = Mathf.RoundToInt(transf_Enemy_Bombman.position.z);
				
				// Player mostly behind in z and the enemy ahead of it: step back toward the player
				// first, then sideways toward the player's x side, then forward. Example: enemy at
				// x 2, z 8 and player at x 0, z 3 give Zdis 5 and Xdis 2, so row 7, column 2 is
				// checked first.
				if(Zdis > Xdis && transf_Enemy_Bombman.position.z > transf_Target.position.z)
				{
					if(sc_MapGenerator.GetMapListNum(currentZpos - 1, currentXpos) == 1)
					{
						MoveDown();
					}//if 後ろ
					else if(transf_Enemy_Bombman.position.x > transf_Target.position.x)
					{
						if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1)
						{
							MoveLeft();
						}//if 左
						else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1)
						{
							MoveRight();
						}//else if 右
						else if(sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos) == 1)
						{
							MoveUp();
						}
					}//else if 床
					else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1)
					{
						MoveRight();
					}//else if 右
					else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1)
					{
						MoveLeft();
					}//else if 左
					else if(sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos) == 1)
					{
						MoveUp();
					}
				}//if z > x
				//Zの距離が近かったら
				else if(Zdis < Xdis && transf_Enemy_Bombman.position.z > transf_Target.position.z)
				{
					// Here x is the larger gap, so a sideways step toward the player is tried
					// before backing up or moving forward.
					if(transf_Enemy_Bombman.position.x > transf_Target.position.x)
					{
						if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1)
						{
							MoveLeft();
						}//if 左
						else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1)
						{
							MoveRight();
						}//else if 右
						else if(sc_MapGenerator.GetMapListNum(currentZpos - 1, currentXpos) == 1)
						{
							MoveDown();
						}
						else if(sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos) == 1)
						{
							MoveUp();
						}//else if 床
					}
					else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1)
					{
						MoveRight();
					}//else if 右
					else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1)
					{
						MoveLeft();
					}//else if 左
					else if(sc_MapGenerator.GetMapListNum(currentZpos - 1, currentXpos) == 1)
					{
						MoveDown();
					}//else if 後ろ
					else if(sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos) == 1)
					{
						MoveUp();
					}
				}//if z < x
				
				//もしXよりZのほうが遠かったら
				else if(Zdis > Xdis)
				{
					//上に床がある時
					if(sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos) == 1)
					{
						// Enemy level with or behind the player and the z gap larger: moving
						// forward is tried first.
						MoveUp();
					}
					else if(transf_Enemy_Bombman.position.x > transf_Target.position.x)
					{
						if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1)
						{
							MoveLeft();
						}//if 左
						else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1)
						{
							MoveRight();
						}//else if 右
						else if(sc_MapGenerator.GetMapListNum(currentZpos - 1, currentXpos) == 1)
						{
							MoveDown();
						}//else if 後ろ
					}//else if
					//もし左右に床があったら
					else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1)
					{
						MoveRight();
					}//直進したら爆発するので
					else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1)
					{
						MoveLeft();
					}//else if
					else if(sc_MapGenerator.GetMapListNum(currentZpos - 1, currentXpos) == 1)
					{
						MoveDown();
					}//else if　後ろに床があったら後ろに下がる
				}//if z
				else if(transf_Enemy_Bombman.position.x > transf_Target.position.x)
				{
					// Remaining cases (equal gaps, or a larger x gap with the enemy not ahead)
					// with the enemy right of the player: left, right, forward, then back.
					if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1)
					{
						MoveLeft();
					}//if 左
					else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1)
					{
						MoveRight();
					}//else if 右
					else if(sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos) == 1)
					{
						MoveUp();
					}//else if 上
					else if(sc_MapGenerator.GetMapListNum(currentZpos - 1, currentXpos) == 1)
					{
						MoveDown();
					}//else if 後ろ
				}//else if
				else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1)
				{
					// Reached when the enemy's x is not greater than the player's, including equal
					// x, so right is tried before left.
					MoveRight();
				}//else if
				else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1)
				{
					MoveLeft();
				}//else if
				else if(sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos) == 1)
				{
					MoveUp();
				}//else if
				else if(sc_MapGenerator.GetMapListNum(currentZpos - 1, currentXpos) == 1)
				{
					MoveDown();
				}//else if

			}//else 爆発範囲内でなければ
			// If no neighbouring cell holds 1, no step is taken and the enemy waits for the next
			// pass.
			yield return new WaitForSeconds (0.8f);
		}//while
	}//Move

	/*
	 * Function MoveDown()   下に移動する
	 */
	void MoveDown()
	{
		// Yaw 180 faces -z. The old cell is freed first, then the pre-decrement both updates
		// currentZpos and marks the new cell 3, so a later Death or Explosion frees the cell just
		// claimed.
		transf_Enemy_Bombman.eulerAngles = new Vector3(0f, -180f, 0f);
		anim_Enemy_Bombman.SetTrigger("Move_t");
		sc_MapGenerator.SetMapListNum(currentZpos, currentXpos, 1);
		sc_MapGenerator.SetMapListNum(--currentZpos, currentXpos, 3);
	}//MoveDown

	/*
	 * Function MoveUp()   上に移動する
	 */
	void MoveUp()
	{
		// Yaw 0 faces +z; same free-then-claim order as MoveDown, with the row counter
		// incremented.
		transf_Enemy_Bombman.eulerAngles = Vector3.zero;
		anim_Enemy_Bombman.SetTrigger("Move_t");
		sc_MapGenerator.SetMapListNum(currentZpos, currentXpos, 1);
		sc_MapGenerator.SetMapListNum(++currentZpos, currentXpos, 3);
	}//MoveUp

	/*
	 * Function MoveRight()   右に移動する
	 */
	void MoveRight()
	{
		// Yaw 90 faces +x; the column counter is incremented as the new cell is claimed.
		transf_Enemy_Bombman.eulerAngles = new Vector3(0f, 90f, 0f);
		anim_Enemy_Bombman.SetTrigger("Move_t");
		sc_MapGenerator.SetMapListNum(currentZpos, currentXpos, 1);
		sc_MapGenerator.SetMapListNum(currentZpos, ++currentXpos, 3);
	}//MoveRight

	/*
	 * Function MoveLeft()   左に移動する
	 */
	void MoveLeft()
	{
		// Yaw 270 faces -x; the column counter is decremented as the new cell is claimed.
		transf_Enemy_Bombman.eulerAngles = new Vector3(0f, 270f, 0f);
		anim_Enemy_Bombman.SetTrigger("Move_t");
		sc_MapGenerator.SetMapListNum(currentZpos, currentXpos, 1);
		sc_MapGenerator.SetMapListNum(currentZpos, --currentXpos, 3);
	}//MoveLeft
	
	/*
	 * Function Damaged()    ダメージを与える
	 * Arguments             引数
	 * 1、float damage       ダメージ
	 */
	public void Damaged (float damage)
	{
		// Hits after Death are ignored, so the death effects and HP bar work do not run twice.
		if(isDead)
		{
			return;
		}//if
		
		// The bar is spawned only on the first hit that leaves life above zero, showing the drop
		// from old to new life at height offset 1.6; a first hit that kills skips it, leaving
		// firstDamaged true so Death does not delete a bar.
		if(firstDamaged && lifePoint - damage > 0)
		{
			sc_HPbarScript = GameObject.FindWithTag("HP").GetComponent<HPbarControllerScript>().SpawnHPbar
				(transf_Enemy_Bombman, lifePoint, lifePoint - damage, 1.6f);
			firstDamaged = false;
		}//if HPバー生成

		// Example: life 10 and damage 4 spawn the bar (10 to 6) and UpdateHP(6) runs; a later 6
		// damage brings life to 0 and kills.
		lifePoint -= damage;

		if(lifePoint <= 0)
		{
			GameObject.FindWithTag("Audio").GetComponent<AudioManager>().PlaySE("Destroyed");
			prtcl_Death.transform.position = transf_Enemy_Bombman.position;
			prtcl_Death_Main.transform.position = transf_Enemy_Bombman.position + new Vector3(0f, 0.5f, 0f);
			// 40 and 30 are the particle counts emitted for the death burst.
			prtcl_Death.Emit(40);
			prtcl_Death_Main.Emit(30);
			Death();
		}//if
		else
		{
			// Every non-lethal hit gets here only after the first such hit has spawned the bar.
			sc_HPbarScript.UpdateHP(lifePoint);
		}//ダメージを受けたらゲージ更新
	}//Damaged

	/*
	 * Function Death()   死ぬ
	 */
	void Death ()
	{
		isDead = true;
		if(!firstDamaged)
		{
			sc_HPbarScript.Delete();
		}//ゲージがあるときだけ削除
		// Restores the default material in case Death lands during Explosion's flashing.
		mesh_Bombman.material = mat_BombmanDefault;
		// This frees the cell the enemy is standing on or last marked 3, even mid-step.
		sc_MapGenerator.SetMapListNum(currentZpos, currentXpos, 1);
		// Deactivating the GameObject also halts its running coroutines, including Move or
		// Explosion.
		gameObject.SetActive(false);
	}//Death

	void OnCollisionEnter (Collision col)
	{
		if (col.gameObject.tag == "Bullet")
		{
			// Bullets only place hit particles at the first contact point; life is not changed in
			// this method.
			prtcl_Damage.transform.position = col.contacts[0].point;
			prtcl_Damage.Emit(10);
		}//if 弾に当たったらパーティクル
		else if(col.gameObject.tag == "Bomb")
		{
			// A bomb kills outright without touching life or playing the death sound, unlike the
			// lethal path in Damaged.
			prtcl_Death.transform.position = transf_Enemy_Bombman.position;
			prtcl_Death_Main.transform.position = transf_Enemy_Bombman.position + new Vector3(0f, 0.5f, 0f);
			prtcl_Death.Emit(40);
			prtcl_Death_Main.Emit(30);
			Death();
		}//else if 爆弾に当たったら死ぬ
	}//OnCollisionEnter
	
	/*
	 * Function LaserGunParticle()   レーザーガンが当たったときのパーティクル
	 *
	 */
	public void LaserGunParticle()
	{
		// Laser hits have no contact point here, so the particles appear at the enemy's position.
		prtcl_Damage.transform.position = transf_Enemy_Bombman.position;
		prtcl_Damage.Emit(10);
	}//LaserGunParticle
	
	/*
	 * Function Explosion()   爆発
	 */
	IEnumerator Explosion()
	{
		// Eight steps of 0.15 s give about 1.2 s of flashing. Even steps show the explosion
		// material and odd steps the default, so the flashing ends on the default.
		float emissionInterval = 0.15f;
		for(int i = 0; i < 8; ++i)
		{
			if(i == 0 || i % 2 == 0)
			{
				mesh_Bombman.material = mat_BombmanExplosion;
			}
			else
			{
				mesh_Bombman.material = mat_BombmanDefault;
			}//点滅させる
		
			yield return new WaitForSeconds (emissionInterval);
		}//for
		// Hands the blast to the BombScript on the object tagged EnemyBomb, half a unit above the
		// enemy.
		GameObject.FindWithTag("EnemyBomb").GetComponent<BombScript>().EnemyBomb(transf_Enemy_Bombman.position + new Vector3(0f, 0.5f, 0f));
		//ゲージがあるときだけ削除
		if(!firstDamaged)
		{
			sc_HPbarScript.Delete();
		}
		// Frees the grid cell last claimed before the object is deactivated.
		sc_MapGenerator.SetMapListNum(currentZpos, currentXpos, 1);
		//削除
		gameObject.SetActive(false);
	}//Explosion

	/*
	 * Function FixPosition()　位置ずれ修正
	 */
	public void FixPosition()
	{
		// Unlike Update, this resets y to 0.046 whatever the current height.
		transf_Enemy_Bombman.position = new Vector3(transf_Enemy_Bombman.position.x, 0.046f, transf_Enemy_Bombman.position.z);
	}//FixPosition

}//Enemy_BombmanScript
