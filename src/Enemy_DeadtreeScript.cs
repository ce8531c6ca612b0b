/*
 * Moves a slow grid-walking enemy toward the player, gliding between cells. Init caches scene
 * objects, places the enemy at floor height and starts Move. Every 2 seconds Move recomputes the
 * cell, picks one neighbouring free cell with the same priority order as the bomb enemy and sets
 * targetPos one unit away. Update eases the transform toward targetPos every frame with
 * SmoothDamp. Each step frees the old grid cell and marks the new one 3, and Death frees the cell
 * under targetPos.
 */
using UnityEngine;
using System.Collections;

/*
 * AI 敵枯木挙動クラス
 * AI Enemy Deadtree Movement Class
 *
 */
public class Enemy_DeadtreeScript : MonoBehaviour 
{
	//----------------
	//変数
	//----------------
	Transform transf_Deadtree;
	Transform transf_Target;
	Animator anim_Deadtree;
	ParticleSystem prtcl_Damage;
	ParticleSystem prtcl_Death_Main;
	ParticleSystem prtcl_Death;
	HPbarScript sc_HPbarScript;
	MapGenerator sc_MapGenerator;
	int currentXpos;
	int currentZpos;
	float lifePoint;
	/// <summary>
	/// Smooth time passed to SmoothDamp, roughly how long the glide to a new cell takes.
	/// </summary>
	float moveTime = 0.5f;//動く間隔
	/// <summary>
	/// Cell the enemy glides toward; it starts at the spawn position, so Update holds the enemy
	/// still until the first step.
	/// </summary>
	Vector3 targetPos;
	/// <summary>
	/// Velocity state that SmoothDamp reads and updates each frame.
	/// </summary>
	Vector3 velocity;
	float fixedAngle;
	
	bool firstDamaged;
	bool isDead;

	/*
	 * Function Init()    初期化関数
	 * Arguments          引数
	 * 1、Vector3 pos     設置位置
	 * 2、float life      ライフ
	 */
	public void Init (Vector3 pos, float life)
	{
		transf_Deadtree = gameObject.GetComponent<Transform>();
		transf_Target = GameObject.FindWithTag("Player").GetComponent<Transform>();
		anim_Deadtree = transf_Deadtree.GetComponent<Animator>();
		prtcl_Damage = GameObject.FindWithTag("Prtcl_Damage").GetComponent<ParticleSystem>();
		prtcl_Death_Main = GameObject.Find("Prtcl_Death_Main").GetComponent<ParticleSystem>();
		prtcl_Death = GameObject.Find("Prtcl_Death").GetComponent<ParticleSystem>();
		sc_MapGenerator = GameObject.FindWithTag("MapGenerator").GetComponent<MapGenerator>();
		transf_Deadtree.position = new Vector3(pos.x, 0.046f, pos.z);
		anim_Deadtree.Rebind();
		lifePoint = life;
		firstDamaged = true;
		isDead = false;
		targetPos = transf_Deadtree.position;
		transf_Deadtree.gameObject.SetActive(true);
		StartCoroutine("Move");
	}//Init

	void Update()
	{
		// Runs every frame, so a step set by Move is carried out over the following frames rather
		// than as a jump.
		transf_Deadtree.position = Vector3.SmoothDamp(transf_Deadtree.position, targetPos, ref velocity, moveTime);
	}//Update

	/*
	 * Function Move()   移動処理
	 */
	IEnumerator Move ()
	{
		while (true) 
		{
			// Gaps and cell come from the current position, which may still be short of the last
			// targetPos; rounding snaps it to the nearest cell.
			int Zdis = Mathf.Abs(Mathf.RoundToInt(transf_Target.position.z - transf_Deadtree.position.z));
			int Xdis = Mathf.Abs(Mathf.RoundToInt(transf_Target.position.x - transf_Deadtree.position.x));
			currentXpos = Mathf.RoundToInt(transf_Deadtree.position.x);
			currentZpos = Mathf.RoundToInt(transf_Deadtree.position.z);

			// Player mostly behind in z and the enemy ahead: step back toward the player first,
			// then sideways toward the player's x side, then forward.
			if(Zdis > Xdis && transf_Deadtree.position.z > transf_Target.position.z)
			{
				if(sc_MapGenerator.GetMapListNum(currentZpos - 1, currentXpos) == 1)
				{
					MoveDown();
				}//if 後ろ
				else if(transf_Deadtree.position.x > transf_Target.position.x)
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
			else if(Zdis < Xdis && transf_Deadtree.position.z > transf_Target.position.z)
			{
				// The x gap is larger with the enemy ahead, so a sideways step toward the player's
				// side comes first.
				if(transf_Deadtree.position.x > transf_Target.position.x)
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
					// Enemy level with or behind the player and the z gap larger: forward first.
					MoveUp();
				}
				else if(transf_Deadtree.position.x > transf_Target.position.x)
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
				}
				else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1)
				{
					MoveLeft();
				}//else if
				else if(sc_MapGenerator.GetMapListNum(currentZpos - 1, currentXpos) == 1)
				{
					MoveDown();
				}//else if　後ろに床があったら後ろに下がる
			}//if z
			else if(transf_Deadtree.position.x > transf_Target.position.x)
			{
				// Remaining cases with the enemy right of the player: left, right, forward, then
				// back.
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
				// Enemy x not greater than the player's, including equal x: right is tried first.
				MoveRight();
			}//else if
			else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1)
			{
				MoveLeft();
			}//else if
			else if(sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos ) == 1)
			{
				MoveUp();
			}//else if
			else if(sc_MapGenerator.GetMapListNum(currentZpos - 1, currentXpos) == 1)
			{
				MoveDown();
			}
			// With no free neighbour nothing changes on this pass, and targetPos stays put until
			// the next check 2 seconds later.
			yield return new WaitForSeconds (2f);
		}//while
	}//Move

	/*
	 * Function MoveDown()   下に移動する
	 */
	void MoveDown()
	{
		// Yaw 180 faces -z.
		transf_Deadtree.eulerAngles = new Vector3(0f, -180f, 0f);
		anim_Deadtree.SetTrigger("Move_t");
		// The target is one unit from the current position, not from the previous targetPos.
		targetPos = new Vector3(transf_Deadtree.position.x, transf_Deadtree.position.y, transf_Deadtree.position.z - 1f);
		// The neighbour cells are offsets from currentZpos and currentXpos, which are left
		// unchanged because Move recomputes both each pass.
		sc_MapGenerator.SetMapListNum(currentZpos, currentXpos, 1);
		sc_MapGenerator.SetMapListNum(currentZpos - 1, currentXpos, 3);
	}//MoveDown

	/*
	 * Function MoveUp()   上に移動する
	 */
	void MoveUp()
	{
		transf_Deadtree.eulerAngles = Vector3.zero;
		anim_Deadtree.SetTrigger("Move_t");
		// Yaw 0 faces +z; the target is one unit forward at floor height.
		targetPos = new Vector3(transf_Deadtree.position.x, 0.046f, transf_Deadtree.position.z + 1f);
		sc_MapGenerator.SetMapListNum(currentZpos, currentXpos, 1);
		sc_MapGenerator.SetMapListNum(currentZpos + 1, currentXpos, 3);
	}//MoveUp

	/*
	 * Function MoveRight()   右に移動する
	 */
	void MoveRight()
	{
		transf_Deadtree.eulerAngles = new Vector3(0f, 90f, 0f);
		anim_Deadtree.SetTrigger("Move_t");
		// Yaw 90 faces +x; the target is one unit to the right.
		targetPos = new Vector3(transf_Deadtree.position.x + 1f, 0.046f, transf_Deadtree.position.z);
		sc_MapGenerator.SetMapListNum(currentZpos, currentXpos, 1);
		sc_MapGenerator.SetMapListNum(currentZpos, currentXpos + 1, 3);
	}//MoveRight

	/*
	 * Function MoveLeft()   左に移動する
	 */
	void MoveLeft()
	{
		transf_Deadtree.eulerAngles = new Vector3(0f, 270f, 0f);
		anim_Deadtree.SetTrigger("Move_t");
		// Yaw 270 faces -x; the target is one unit to the left.
		targetPos = new Vector3(transf_Deadtree.position.x - 1f, 0.046f, transf_Deadtree.position.z);
		sc_MapGenerator.SetMapListNum(currentZpos, currentXpos, 1);
		sc_MapGenerator.SetMapListNum(currentZpos, currentXpos - 1, 3);
	}//MoveLeft

	/*
	 * Function Damage()   ダメージを受ける
	 * Arguments           引数
	 * 1、float damage     ダメージ
	 */
	public void Damaged (float damage)
	{
		if(isDead)
		{
			return;
		}//if　死ぬ判定を確定したらダメージパーティクルを出さない

		// Bar height offset is 1.5; the bar is spawned only on the first hit that leaves life
		// above zero, e.g. life 8 and damage 3 show 8 to 5.
		if(firstDamaged && lifePoint - damage > 0)
		{
			sc_HPbarScript = GameObject.FindWithTag("HP").GetComponent<HPbarControllerScript>().SpawnHPbar
				(transf_Deadtree, lifePoint, lifePoint - damage, 1.5f);
			firstDamaged = false;
		}//if HPバー生成
		
		lifePoint -= damage;
		
		if(lifePoint <= 0)
		{
			// Lethal damage plays the sound and the death burst; a bomb hit in OnCollisionEnter
			// skips the sound.
			GameObject.FindWithTag("Audio").GetComponent<AudioManager>().PlaySE("Destroyed");
			prtcl_Death.transform.position = transf_Deadtree.position;
			prtcl_Death_Main.transform.position = transf_Deadtree.position + new Vector3(0f, 0.5f, 0f);
			prtcl_Death.Emit(40);
			prtcl_Death_Main.Emit(30);
			Death();
		}//if
		else
		{
			// Reached only after the bar exists, since the first non-lethal hit created it above.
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
		}
		// Frees the cell marked 3 in the last move (the spawn cell before any), even mid-glide.
		sc_MapGenerator.SetMapListNum(Mathf.RoundToInt(targetPos.z), Mathf.RoundToInt(targetPos.x), 1);
		// Deactivation halts Move, and Update stops running while the object is inactive.
		gameObject.SetActive(false);
	}//Death

	void OnCollisionEnter (Collision col)
	{
		if (col.gameObject.tag == "Bullet")
		{
			// Shows particles only; life is changed through Damaged.
			prtcl_Damage.transform.position = col.contacts[0].point;
			prtcl_Damage.Emit(10);
		}//if 弾に当たったらパーティクル
		else if (col.gameObject.tag == "Bomb")
		{
			prtcl_Death.transform.position = transf_Deadtree.position;
			prtcl_Death_Main.transform.position = transf_Deadtree.position + new Vector3(0f, 0.5f, 0f);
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
		// Laser hits place particles at the enemy's position rather than at a contact point.
		prtcl_Damage.transform.position = transf_Deadtree.position;
		prtcl_Damage.Emit(10);
	}//LaserGunParticle

}//Enemy_DeadtreeScript
