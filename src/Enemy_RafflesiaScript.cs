using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Enemy_RafflesiaScript : MonoBehaviour {

	Transform transf_Rafflesia, transf_Target;
	Animator anim_Rafflesia;
	ParticleSystem prtcl_Damage, prtcl_Death, prtcl_Death_Main;
	EnemyBulletGenerator sc_EnemyBulletGenerator;
	MapGenerator sc_MapGenerator;
	HPbarScript sc_HPbarScript;

	/// <summary>
	/// moveInterval is the wait between passes: 1 after a move, 3 after an attack, 2 until either
	/// happens.
	/// </summary>
	int currentXpos = 0, currentZpos = 0;
	float lifePoint;
	bool firstDamaged;
	bool isDead = false;
	float moveInterval = 2f, attackRange = 6.5f;

	// Set Rafflesia's initial state 
	public void Init(Vector3 pos, float life)
	{
		// Same reuse pattern as the rabbit. MapGenerator is found here by object name rather than
		// by tag.
		transf_Rafflesia = GetComponent<Transform>();
		transf_Target = GameObject.FindWithTag("Player").GetComponent<Transform>();
		anim_Rafflesia = GetComponent<Animator>();
		prtcl_Damage = GameObject.FindWithTag("Prtcl_Damage").GetComponent<ParticleSystem>();
		prtcl_Death = GameObject.Find("Prtcl_Death").GetComponent<ParticleSystem>();
		prtcl_Death_Main = GameObject.Find("Prtcl_Death_Main").GetComponent<ParticleSystem>();
		sc_EnemyBulletGenerator = GameObject.FindWithTag("E_BulletList").GetComponent<EnemyBulletGenerator>();
		sc_MapGenerator = GameObject.Find("MapGenerator").GetComponent<MapGenerator>();

		// Always starts facing +x (90 degrees).
		transf_Rafflesia.eulerAngles = new Vector3(0, 90, 0);
		transf_Rafflesia.position = new Vector3(pos.x, 0.046f, pos.z);
		currentXpos = Mathf.RoundToInt(pos.x);
		currentZpos = Mathf.RoundToInt(pos.z);
		lifePoint = life;
		firstDamaged = true;
		isDead = false;
		gameObject.SetActive(true);
		anim_Rafflesia.Rebind();

		// Started by name, so the coroutine is found through the string "CheckPos".
		StartCoroutine("CheckPos");
	}

	// Attack to the player if it is close enough
	IEnumerator CheckPos()
	{
		// Initial 2 s grace period before the first check.
		yield return new WaitForSeconds(2f);

		while(true)
		{
			// Remove it if the player has gone far ahead
			if(transf_Target.position.z - transf_Rafflesia.position.z > 3)
			{
				Death();
				yield break;
			}

			// Three bands by straight-line distance: under 4 it steps or attacks if boxed in; from
			// 4 up to 6.5 it only attacks; beyond that it does nothing this pass.
			if(Vector3.Distance(transf_Target.position, transf_Rafflesia.position) < 4)
			{
				// Find the closest path to the character
				int Zdis = Mathf.Abs(Mathf.RoundToInt(transf_Target.position.z - transf_Rafflesia.position.z));
				int Xdis = Mathf.Abs(Mathf.RoundToInt(transf_Target.position.x - transf_Rafflesia.position.x));
				currentXpos = Mathf.RoundToInt(transf_Rafflesia.position.x);
				currentZpos = Mathf.RoundToInt(transf_Rafflesia.position.z);

				// When z is greater than the target's, +z is tried first here, the opposite of the
				// rabbit's first choice. -z is tried only when the target is level or in +z.
				if(Zdis > Xdis && transf_Rafflesia.position.z > transf_Target.position.z) // Rafflesia:UP
				{
					if(sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos) == 1) // Check mapList : more space if it moves up(+z)
					{
						MoveUp();
					}
					else if(transf_Rafflesia.position.x > transf_Target.position.x)
					{
						if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1) // Check mapList : less space if it moves left(-x)
						{
							MoveLeft();
						}
						else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1) // Check mapList : more space if it moves right(+x)
						{
							MoveRight();
						}
						else
						{
							// Every route ends in Attack when no side cell reads 1, so a pass
							// inside range 4 always either moves or attacks.
							Attack(); //Attack when it is completely stuck
						}
					}
					else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1) // Check mapList : more space if it moves right(+x)
					{
						MoveRight();
					}
					else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1) // Check mapList : less space if it moves left(-x)
					{
						MoveLeft();
					}
					else
					{
						Attack(); //Attack when it is completely stuck
					}
				}
				else if(Zdis < Xdis && transf_Rafflesia.position.z > transf_Target.position.z) // Rafflesia:UP
				{
					if(transf_Rafflesia.position.x > transf_Target.position.x)
					{
						if(sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos) == 1) // Check mapList : more space if it moves up(+z)
						{
							MoveUp();
						}
						else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1) // Check mapList : less space if it moves left(-x)
						{
							MoveLeft();
						}
						else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1) // Check mapList : more space if it moves right(+x)
						{
							MoveRight();
						}
						else
						{
							Attack(); //Attack when it is completely stuck
						}
					}
					else if(sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos) == 1) // Check mapList : more space if it moves up(+z)
					{
						MoveUp();
					}
					else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1) // Check mapList : more space if it moves right(+x)
					{
						MoveRight();
					}
					else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1) // Check mapList : less space if it moves left(-x)
					{
						MoveLeft();
					}
					else
					{
						Attack(); //Attack when it is completely stuck
					}
				}
				else if(Zdis > Xdis)
				{
					if(sc_MapGenerator.GetMapListNum(currentZpos - 1, currentXpos) == 1) // Check mapList : more space if it moves down(-z)
					{
						MoveDown();
					}
					else if(transf_Rafflesia.position.x > transf_Target.position.x)
					{
						if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1) // Check mapList : less space if it moves left(-x)
						{
							MoveLeft();
						}
						else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1) // Check mapList : more space if it moves right(+x)
						{
							MoveRight();
						}
						else
						{
							Attack();
						}
					}
					else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1) // Check mapList : more space if it moves right(+x)
					{
						MoveRight();
					}
					else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1) // Check mapList : less space if it moves left(-x)
					{
						MoveLeft();
					}
					else
					{
						Attack(); //Attack when it is completely stuck
					}
				}
				else if(transf_Rafflesia.position.x > transf_Target.position.x)
				{
					if(sc_MapGenerator.GetMapListNum(currentZpos - 1, currentXpos) == 1) // Check mapList : more space if it moves down(-z)
					{
						MoveDown();
					}
					else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1) // Check mapList : less space if it moves left(-x)
					{
						MoveLeft();
					}
					else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1) // Check mapList : more space if it moves right(+x)
					{
						MoveRight();
					}
					else
					{
						Attack(); //Attack when it is completely stuck
					}
				}
				else if(sc_MapGenerator.GetMapListNum(currentZpos - 1, currentXpos) == 1) // Check mapList : more space if it moves down(-z)
				{
					MoveDown();
				}
				else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1) // Check mapList : more space if it moves right(+x)
				{
					MoveRight();
				}
				else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1) // Check mapList : less space if it moves left(-x)
				{
					MoveLeft();
				}
				else
				{
					Attack(); //Attack when it is completely stuck
				}
			}
			else if (Vector3.Distance(transf_Target.position, transf_Rafflesia.position) < attackRange)
			{
				Attack();
			}

			// check and move every few seconds
			yield return new WaitForSeconds(moveInterval);
		}
	}

	// Move to specific position
	void MoveDown()
	{
		transf_Rafflesia.eulerAngles = new Vector3(0, 180, 0);
		anim_Rafflesia.SetTrigger("Move_t");
		// Only the grid and facing change here; the body itself is moved by the Move_t animation.
		// The next pass comes after 1 s.
		moveInterval = 1;
		// Frees the current cell (1) and reserves the neighbour (3) at once, the same scheme as
		// the rabbit.
		sc_MapGenerator.SetMapListNum(currentZpos, currentXpos, 1);
		sc_MapGenerator.SetMapListNum(--currentZpos, currentXpos, 3);
	}
	void MoveUp()
	{
		transf_Rafflesia.eulerAngles = new Vector3(0, 0, 0);
		anim_Rafflesia.SetTrigger("Move_t");
		moveInterval = 1;
		sc_MapGenerator.SetMapListNum(currentZpos, currentXpos, 1);
		sc_MapGenerator.SetMapListNum(++currentZpos, currentXpos, 3);
	}
	void MoveRight()
	{
		transf_Rafflesia.eulerAngles = new Vector3(0, 90, 0);
		anim_Rafflesia.SetTrigger("Move_t");
		moveInterval = 1;
		sc_MapGenerator.SetMapListNum(currentZpos, currentXpos, 1);
		sc_MapGenerator.SetMapListNum(currentZpos, ++currentXpos, 3);
	}
	void MoveLeft()
	{
		transf_Rafflesia.eulerAngles = new Vector3(0, 270, 0);
		anim_Rafflesia.SetTrigger("Move_t");
		moveInterval = 1;
		sc_MapGenerator.SetMapListNum(currentZpos, currentXpos, 1);
		sc_MapGenerator.SetMapListNum(currentZpos, --currentXpos, 3);
	}

	// Attack( Spit poison )
	void Attack()
	{
		// The poison itself is spawned by SpitPoison, not here.
		anim_Rafflesia.SetTrigger("Attack_t");
		// Attack_t is triggered on every attacking pass, spaced 3 s apart.
		moveInterval = 3;
	}

	// Spawn poison that Rafflesia has spit
	public void SpitPoison()
	{
		// Spawns 1 unit above the root position.
		sc_EnemyBulletGenerator.SpawnRafflesiaPoison(transf_Rafflesia.position + new Vector3(0, 1f, 0));
	}

	//to fix height(BugFix Rafflesia)
	public void FixPos()
	{
		// Pins y back to the 0.046 ground height used by Init.
		transf_Rafflesia.position = new Vector3(transf_Rafflesia.position.x, 0.046f, transf_Rafflesia.position.z);
	}

	// Be hit with Player bullet or attacked by Rabbit
	public void Damaged(float damage)
	{
		if(isDead) return;
		
		// Same bar rule as the rabbit: only a non-lethal first hit spawns the bar, so UpdateHP and
		// Delete run only once it exists.
		if(firstDamaged && lifePoint - damage > 0)
		{
			sc_HPbarScript = GameObject.FindWithTag ("HP").GetComponent <HPbarControllerScript>().SpawnHPbar(transf_Rafflesia, lifePoint, lifePoint-damage, 0.9f);
			firstDamaged = false;
		}
		
		lifePoint -= damage;

		if (lifePoint <= 0)
		{
			GameObject.FindWithTag("Audio").GetComponent<AudioManager> ().PlaySE ("Destroyed");
			prtcl_Death.transform.position = transf_Rafflesia.position;
			prtcl_Death_Main.transform.position = transf_Rafflesia.position + new Vector3(0f, 0.5f, 0f);
			prtcl_Death.Emit(40);
			prtcl_Death_Main.Emit(30);
			Death();
		}
		else
		{
			sc_HPbarScript.UpdateHP(lifePoint);
		}
	}

	// Deactivate instance and invalidate its position
	void Death()
	{
		// Set before anything else so a later Damaged call is ignored.
		isDead = true;

		if(!firstDamaged)
		{
			sc_HPbarScript.Delete();
		}
		
		// Returns the cell it stands on or last reserved to 1.
		sc_MapGenerator.SetMapListNum(currentZpos, currentXpos, 1);
		gameObject.SetActive(false);
	}

	// Get damaged by player bullet or bomb
	void OnCollisionEnter(Collision col) {
		if(col.gameObject.tag == "Bullet")
		{
			prtcl_Damage.transform.position = col.contacts[0].point;
			prtcl_Damage.Emit(10);
		}
		else if(col.gameObject.tag == "Bomb")
		{
			prtcl_Death.transform.position = transf_Rafflesia.position;
			prtcl_Death_Main.transform.position = transf_Rafflesia.position + new Vector3(0f, 0.5f, 0f);
			prtcl_Death.Emit(40);
			prtcl_Death_Main.Emit(30);
			Death();
		}
	}

	public void LaserGunParticle()
	{
		// emit only one time
		prtcl_Damage.transform.position = transf_Rafflesia.position;
		prtcl_Damage.Emit(10);
	}
}
