/*
 * Drives a tutorial rabbit enemy that tries to step one grid cell toward the player every three
 * seconds, using the MapGenerator grid to find open cells. Each Move* call turns the rabbit, fires
 * the move animation, sets the next cell as targetPos and updates the grid. FixPos then snaps the
 * facing and lets Update glide to targetPos. Damaged counts down lifePoint and shows an HP bar
 * from the first hit the rabbit survives. Death from damage, a bomb, or falling too far behind the
 * player ends in Death, which frees the grid cell and deactivates the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialEnemyScript : MonoBehaviour {
	public bool checkDestroyed;

	private Transform transf_Enemy2;
	private Transform transf_Target;
	private Animator anim_Enemy2;

	private ParticleSystem prtcl_Damage;
	private ParticleSystem prtcl_Death_Main;
	private ParticleSystem prtcl_Death;

	/// <summary>
	/// Set only once a hit leaves the rabbit alive. firstDamaged stays true until then, and that
	/// flag keeps Death from touching a bar that does not exist.
	/// </summary>
	private HPbarScript sc_HPbarScript;

	private MapGenerator sc_MapGenerator;

	/// <summary>
	/// Starts at 6 hit points. For example, three hits of 2 kill it, and the first of them spawns
	/// the bar going from 6 to 4.
	/// </summary>
	private float lifePoint = 6;

	/// <summary>
	/// Gates the SmoothDamp glide in Update. Each move and Death clear it, and only FixPos sets it.
	/// </summary>
	private bool fixPos;

	/// <summary>
	/// Holds the cell the rabbit is moving to or last reached. Start seeds it with the spawn
	/// position, so a Death before any move frees the spawn cell.
	/// </summary>
	private Vector3 targetPos;
	/// <summary>
	/// Holds SmoothDamp's running velocity, kept between frames through the ref argument.
	/// </summary>
	private Vector3 velocity;

	//角度固定
	private float fixedAngle;
	private bool firstDamaged;
	private bool isDead;

	void Start()
	{
		transf_Enemy2 = GetComponent<Transform>();
		transf_Target = GameObject.FindWithTag ("Player").GetComponent<Transform> ();
		anim_Enemy2 = transf_Enemy2.GetComponent<Animator>();
		prtcl_Damage = GameObject.FindWithTag ("Prtcl_Damage").GetComponent<ParticleSystem>();
		prtcl_Death_Main = GameObject.Find ("Prtcl_Death_Main").GetComponent<ParticleSystem>();
		prtcl_Death = GameObject.Find ("Prtcl_Death").GetComponent<ParticleSystem>();
		sc_MapGenerator = GameObject.FindWithTag ("MapGenerator").GetComponent<MapGenerator> ();
		firstDamaged = true;
		isDead = false;
		targetPos = transf_Enemy2.position;
		transf_Enemy2.gameObject.SetActive (true);
		// Deactivating the object in Death ends this coroutine along with the object.
		StartCoroutine ("Move");
	}

	void Update()
	{
		if (fixPos) 
		{
			// Eases toward targetPos with a 0.1 s smooth time. This runs only after FixPos, not
			// straight after a Move* call.
			transf_Enemy2.position = Vector3.SmoothDamp (transf_Enemy2.position, targetPos, ref velocity, 0.1f);
		}
	}

	IEnumerator Move()
	{
		while (true)
		{
			// Despawns once the player is more than 5 units further along +z, whether or not it
			// was killed; the loop ends with Death.
			if (transf_Target.position.z - transf_Enemy2.position.z > 5)
			{
				Death ();
				yield break;
			}

			// Both distances are rounded to whole cells before comparing, so gaps of 2.4 and 2.6
			// count as 2 and 3. On a tie, one of the two side-first branches at the end is used.
			int Zdis = Mathf.Abs (Mathf.RoundToInt (transf_Target.position.z - transf_Enemy2.position.z));
			int Xdis = Mathf.Abs (Mathf.RoundToInt (transf_Target.position.x - transf_Enemy2.position.x));

			// The rabbit only ever enters grid cells that read as 1. Example: rabbit at x=3, z=10
			// and player at x=1, z=4 give Zdis 6 and Xdis 2. The rabbit tries z=9 first, then,
			// since 3 > 1, x=2, then x=4, and finally z=11.
			if (Zdis > Xdis && transf_Enemy2.position.z > transf_Target.position.z) //ターゲットとの距離が遠い方向に優先的に移動する  //ターゲットより手前(下)にいるとき
			{
				if (sc_MapGenerator.GetMapListNum (Mathf.RoundToInt (transf_Enemy2.position.z) - 1, Mathf.RoundToInt (transf_Enemy2.position.x)) == 1)
				{
					//下へ移動
					MoveDown ();
				}
				else if (transf_Enemy2.position.x > transf_Target.position.x)
				{
					if (sc_MapGenerator.GetMapListNum (Mathf.RoundToInt (transf_Enemy2.position.z), Mathf.RoundToInt (transf_Enemy2.position.x) - 1) == 1)
					{
						//左へ移動
						MoveLeft ();
					}
					else if (sc_MapGenerator.GetMapListNum (Mathf.RoundToInt (transf_Enemy2.position.z), Mathf.RoundToInt (transf_Enemy2.position.x) + 1) == 1)
					{
						//右へ移動
						MoveRight ();
					}
					else if (sc_MapGenerator.GetMapListNum (Mathf.RoundToInt (transf_Enemy2.position.z + 1), Mathf.RoundToInt (transf_Enemy2.position.x)) == 1)
					{
						//上へ移動
						MoveUp ();
					}
				}
				else
				{
					if (sc_MapGenerator.GetMapListNum (Mathf.RoundToInt (transf_Enemy2.position.z), Mathf.RoundToInt (transf_Enemy2.position.x) + 1) == 1)
					{
						//右へ移動
						MoveRight ();
					}
					else if (sc_MapGenerator.GetMapListNum (Mathf.RoundToInt (transf_Enemy2.position.z), Mathf.RoundToInt (transf_Enemy2.position.x) - 1) == 1)
					{
						//左へ移動
						MoveLeft ();
					}
					else if (sc_MapGenerator.GetMapListNum (Mathf.RoundToInt (transf_Enemy2.position.z + 1), Mathf.RoundToInt (transf_Enemy2.position.x)) == 1)
					{
						//上へ移動
						MoveUp ();
					}
				}
			}
			else if (Zdis < Xdis && transf_Enemy2.position.z > transf_Target.position.z)
			{
				// Here the rabbit is ahead in z but farther off in x. It tries sideways toward the
				// player first, then the other side, then down, and up last.
				if (transf_Enemy2.position.x > transf_Target.position.x)
				{
					if (sc_MapGenerator.GetMapListNum (Mathf.RoundToInt (transf_Enemy2.position.z), Mathf.RoundToInt (transf_Enemy2.position.x) - 1) == 1)
					{
						//左へ移動
						MoveLeft ();
					}
					else if (sc_MapGenerator.GetMapListNum (Mathf.RoundToInt (transf_Enemy2.position.z), Mathf.RoundToInt (transf_Enemy2.position.x) + 1) == 1)
					{
						//右へ移動
						MoveRight ();
					}
					else if (sc_MapGenerator.GetMapListNum (Mathf.RoundToInt (transf_Enemy2.position.z) - 1, Mathf.RoundToInt (transf_Enemy2.position.x)) == 1)
					{
						//下へ移動
						MoveDown ();
					}
					else if (sc_MapGenerator.GetMapListNum (Mathf.RoundToInt (transf_Enemy2.position.z + 1), Mathf.RoundToInt (transf_Enemy2.position.x)) == 1)
					{
						//上へ移動
						MoveUp ();
					}
				}
				else
				{
					if (sc_MapGenerator.GetMapListNum (Mathf.RoundToInt (transf_Enemy2.position.z), Mathf.RoundToInt (transf_Enemy2.position.x) + 1) == 1)
					{
						//右へ移動
						MoveRight ();
					}
					else if (sc_MapGenerator.GetMapListNum (Mathf.RoundToInt (transf_Enemy2.position.z), Mathf.RoundToInt (transf_Enemy2.position.x) - 1) == 1)
					{
						//左へ移動
						MoveLeft ();
					}
					else if (sc_MapGenerator.GetMapListNum (Mathf.RoundToInt (transf_Enemy2.position.z) - 1, Mathf.RoundToInt (transf_Enemy2.position.x)) == 1)
					{
						//下へ移動
						MoveDown ();
					}
					else if (sc_MapGenerator.GetMapListNum (Mathf.RoundToInt (transf_Enemy2.position.z + 1), Mathf.RoundToInt (transf_Enemy2.position.x)) == 1)
					{
						//上へ移動
						MoveUp ();
					}
				}
			}
			else if (Zdis > Xdis) //X方向の方が近ければ
			{
				// Here the rabbit is level with or behind the player and farther off in z. It
				// tries stepping up (+z) before any sideways move, and down only last.
				if (sc_MapGenerator.GetMapListNum (Mathf.RoundToInt (transf_Enemy2.position.z + 1), Mathf.RoundToInt (transf_Enemy2.position.x)) == 1)
				{
					//上へ移動
					MoveUp ();
				}
				else if (transf_Enemy2.position.x > transf_Target.position.x)
				{
					if (sc_MapGenerator.GetMapListNum (Mathf.RoundToInt (transf_Enemy2.position.z), Mathf.RoundToInt (transf_Enemy2.position.x) - 1) == 1)
					{
						//左へ移動
						MoveLeft ();
					}
					else if (sc_MapGenerator.GetMapListNum (Mathf.RoundToInt (transf_Enemy2.position.z), Mathf.RoundToInt (transf_Enemy2.position.x) + 1) == 1)
					{
						//右へ移動
						MoveRight ();
					}
					else if (sc_MapGenerator.GetMapListNum (Mathf.RoundToInt (transf_Enemy2.position.z) - 1, Mathf.RoundToInt (transf_Enemy2.position.x)) == 1)
					{
						//下へ移動
						MoveDown ();
					}
				}
				else
				{
					if (sc_MapGenerator.GetMapListNum (Mathf.RoundToInt (transf_Enemy2.position.z), Mathf.RoundToInt (transf_Enemy2.position.x) + 1) == 1)
					{
						//右へ移動
						MoveRight ();
					}
					else if (sc_MapGenerator.GetMapListNum (Mathf.RoundToInt (transf_Enemy2.position.z), Mathf.RoundToInt (transf_Enemy2.position.x) - 1) == 1)
					{
						//左へ移動
						MoveLeft ();
					}
					else if (sc_MapGenerator.GetMapListNum (Mathf.RoundToInt (transf_Enemy2.position.z) - 1, Mathf.RoundToInt (transf_Enemy2.position.x)) == 1)
					{
						//下へ移動
						MoveDown ();
					}
				}
			}
			else if (transf_Enemy2.position.x > transf_Target.position.x)
			{
				// These are the remaining cases, including equal rounded distances: sideways
				// toward the player, then the other side, then up, then down. If no neighbour
				// reads 1, the rabbit stays put this round.
				if (sc_MapGenerator.GetMapListNum (Mathf.RoundToInt (transf_Enemy2.position.z), Mathf.RoundToInt (transf_Enemy2.position.x) - 1) == 1)
				{
					//左へ移動
					MoveLeft ();
				}
				else if (sc_MapGenerator.GetMapListNum (Mathf.RoundToInt (transf_Enemy2.position.z), Mathf.RoundToInt (transf_Enemy2.position.x) + 1) == 1)
				{
					//右へ移動
					MoveRight ();
				}
				else if (sc_MapGenerator.GetMapListNum (Mathf.RoundToInt (transf_Enemy2.position.z + 1), Mathf.RoundToInt (transf_Enemy2.position.x)) == 1)
				{
					//上へ移動
					MoveUp ();
				}
				else if (sc_MapGenerator.GetMapListNum (Mathf.RoundToInt (transf_Enemy2.position.z) - 1, Mathf.RoundToInt (transf_Enemy2.position.x)) == 1)
				{
					//下へ移動
					MoveDown ();
				}
			}
			else
			{
				if (sc_MapGenerator.GetMapListNum (Mathf.RoundToInt (transf_Enemy2.position.z), Mathf.RoundToInt (transf_Enemy2.position.x) + 1) == 1)
				{
					//右へ移動
					MoveRight ();
				}
				else if (sc_MapGenerator.GetMapListNum (Mathf.RoundToInt (transf_Enemy2.position.z), Mathf.RoundToInt (transf_Enemy2.position.x) - 1) == 1)
				{
					//左へ移動
					MoveLeft ();
				}
				else if (sc_MapGenerator.GetMapListNum (Mathf.RoundToInt (transf_Enemy2.position.z + 1), Mathf.RoundToInt (transf_Enemy2.position.x)) == 1)
				{
					//上へ移動
					MoveUp ();
				}
				else if (sc_MapGenerator.GetMapListNum (Mathf.RoundToInt (transf_Enemy2.position.z) - 1, Mathf.RoundToInt (transf_Enemy2.position.x)) == 1)
				{
					//下へ移動
					MoveDown ();
				}
			}
			// One step is attempted every 3 s, whether or not the glide has finished.
			yield return new WaitForSeconds (3.0f);
		}
	}

	/// <summary>
	/// All four moves share this pattern, with z as the grid row and x as the column. The cell left
	/// is set back to 1 and the cell entered is set to 3, so other rabbits on the same grid will
	/// not step into it. MoveDown keeps the current height, while the other three set y to 0.046.
	/// </summary>
	void MoveDown()
	{
		fixPos = false;
		transf_Enemy2.eulerAngles = new Vector3 (0, 180, 0);
		anim_Enemy2.SetTrigger("Move_t");
		targetPos = new Vector3 (transf_Enemy2.position.x, transf_Enemy2.position.y, transf_Enemy2.position.z - 1);
		sc_MapGenerator.SetMapListNum (Mathf.RoundToInt (transf_Enemy2.position.z), Mathf.RoundToInt (transf_Enemy2.position.x), 1);
		sc_MapGenerator.SetMapListNum (Mathf.RoundToInt (transf_Enemy2.position.z) - 1, Mathf.RoundToInt (transf_Enemy2.position.x), 3);
	}

	void MoveUp()
	{
		fixPos = false;
		transf_Enemy2.eulerAngles = Vector3.zero;
		anim_Enemy2.SetTrigger("Move_t");
		targetPos = new Vector3 (transf_Enemy2.position.x, 0.046f, transf_Enemy2.position.z + 1);
		sc_MapGenerator.SetMapListNum (Mathf.RoundToInt (transf_Enemy2.position.z), Mathf.RoundToInt (transf_Enemy2.position.x), 1);
		sc_MapGenerator.SetMapListNum (Mathf.RoundToInt (transf_Enemy2.position.z) + 1, Mathf.RoundToInt (transf_Enemy2.position.x), 3);
	}

	void MoveRight()
	{
		fixPos = false;
		transf_Enemy2.eulerAngles = new Vector3 (0, 90, 0);
		anim_Enemy2.SetTrigger("Move_t");
		targetPos = new Vector3 (transf_Enemy2.position.x + 1, 0.046f, transf_Enemy2.position.z);
		sc_MapGenerator.SetMapListNum (Mathf.RoundToInt (transf_Enemy2.position.z), Mathf.RoundToInt (transf_Enemy2.position.x), 1);
		sc_MapGenerator.SetMapListNum (Mathf.RoundToInt (transf_Enemy2.position.z), Mathf.RoundToInt (transf_Enemy2.position.x) + 1, 3);
	}

	void MoveLeft()
	{
		fixPos = false;
		transf_Enemy2.eulerAngles = new Vector3 (0, 270, 0);
		anim_Enemy2.SetTrigger("Move_t");
		targetPos = new Vector3 (transf_Enemy2.position.x - 1, 0.046f, transf_Enemy2.position.z);
		sc_MapGenerator.SetMapListNum (Mathf.RoundToInt (transf_Enemy2.position.z), Mathf.RoundToInt (transf_Enemy2.position.x), 1);
		sc_MapGenerator.SetMapListNum (Mathf.RoundToInt (transf_Enemy2.position.z),Mathf.RoundToInt ( transf_Enemy2.position.x) - 1, 3);
	}

	public void Damaged(float damage)
	{
		if(isDead == true)
		{
			return;
		}

		if(firstDamaged && lifePoint - damage > 0)
		{
			// The bar starts at the full lifePoint and runs to the value after this hit. A first
			// hit that kills skips the bar entirely.
			sc_HPbarScript = GameObject.FindWithTag("HP").GetComponent<HPbarControllerScript>().SpawnHPbar(transf_Enemy2, lifePoint, lifePoint - damage, 1.5f);
			firstDamaged = false;
		}

		lifePoint -= damage;

		if (lifePoint <= 0)
		{
			GameObject.FindWithTag("Audio").GetComponent<AudioManager>().PlaySE("Destroyed");
			prtcl_Death.transform.position = transf_Enemy2.position;
			prtcl_Death_Main.transform.position = transf_Enemy2.position + new Vector3(0, 0.5f, 0);
			prtcl_Death.Emit(40);
			prtcl_Death_Main.Emit(30);

			// Death frees the grid cell marked 3 by the last move, even while it is in progress.
			Death();
		}
		else
		{
			sc_HPbarScript.UpdateHP(lifePoint);
		}
	}

	void Death()
	{
		if (checkDestroyed) 
		{
			// Reports id 4 to the TutorialManager, found by object name, only when checkDestroyed
			// is set.
			GameObject.Find ("TutorialManager").GetComponent<TutorialManager> ().CheckPropDestroyed (4);
		}

		// isDead makes later Damaged calls return early.
		isDead = true;
		fixPos = false;
		if(firstDamaged == false)
		{
			sc_HPbarScript.Delete();
		}
		sc_MapGenerator.SetMapListNum (Mathf.RoundToInt (targetPos.z), Mathf.RoundToInt (targetPos.x), 1);
		transf_Enemy2.gameObject.SetActive (false);
	}

	void OnCollisionEnter(Collision col) 
	{
		switch(col.gameObject.tag)
		{
		case "Bullet":
			// Bullets only get the spark here; their damage arrives through the bullet's own call
			// to Damaged. The shared damage particle system is moved to the first contact point.
			prtcl_Damage.transform.position = col.contacts[0].point;
			prtcl_Damage.Emit(10);
			break;

		case "Bomb":
			prtcl_Death.transform.position = transf_Enemy2.position;
			prtcl_Death_Main.transform.position = transf_Enemy2.position + new Vector3(0, 0.5f, 0);
			prtcl_Death.Emit(40);
			prtcl_Death_Main.Emit(30);
			// A bomb kills outright, skipping lifePoint, the HP bar update and the death sound.
			Death();
			break;
		}
	}

	public void LaserGunParticle()
	{
		// Works like the bullet spark, but is placed at the rabbit's pivot because there is no
		// contact point.
		prtcl_Damage.transform.position = transf_Enemy2.position;
		prtcl_Damage.Emit(10);
	}

	public void FixPos()
	{
		// Snaps a facing within 10° of a right angle to that angle, so 93 becomes 90 and 355
		// becomes 0. Angles outside those windows, such as 45, are kept.
		fixedAngle = transf_Enemy2.eulerAngles.y;

		if (fixedAngle > 80 && fixedAngle < 100) 
		{
			fixedAngle = 90;
		}

		else if (fixedAngle > 170 && fixedAngle < 190) 
		{
			fixedAngle = 180;
		}

		else if (fixedAngle > 260 && fixedAngle < 280) 
		{
			fixedAngle = 270;
		}

		else if (fixedAngle > 350 || fixedAngle < 10)
		{
			fixedAngle = 0;
		}

		transf_Enemy2.eulerAngles = new Vector3 (0, fixedAngle, 0);
		// Turning fixPos on here is what starts the glide to targetPos in Update.
		fixPos = true;
	}

	public void FixHeight_Rabbit()
	{
		// Pins only the height; x and z are left to the grid movement.
		transf_Enemy2.position = new Vector3 (transf_Enemy2.position.x, 0.047f, transf_Enemy2.position.z);
	}
}
