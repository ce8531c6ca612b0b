using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Enemy_RabbitScript : MonoBehaviour {

	/// <summary>
	/// Position, angle and motion state; currentXpos/currentZpos hold the grid cell read at the
	/// start of each Move pass.
	/// </summary>
	Transform transf_Enemy2, transf_Target;
	Animator anim_Enemy2;
	ParticleSystem prtcl_Damage, prtcl_Death_Main, prtcl_Death;
	HPbarScript sc_HPbarScript;
	MapGenerator sc_MapGenerator;

	int currentXpos = 0, currentZpos = 0;
	float lifePoint;
	/// <summary>
	/// While false, Update leaves the position alone. Each Move* call clears it, and only FixPos
	/// sets it again.
	/// </summary>
	bool fixPos = false;
	Vector3 targetPos, velocity = Vector3.zero;
	float fixedAngle;
	bool firstDamaged;
	bool isDead = false;

	/// <summary>
	/// Puts the enemy back into a live state, so one instance can be deactivated by Death and
	/// brought back later. The lookups need a tagged Player, Prtcl_Damage, MapGenerator and the
	/// named death particle objects to exist.
	/// </summary>
	public void Init(Vector3 pos, float life)
	{
		transf_Enemy2 = GetComponent<Transform>();
		transf_Target = GameObject.FindWithTag("Player").GetComponent<Transform>();
		anim_Enemy2 = transf_Enemy2.GetComponent<Animator>();
		prtcl_Damage = GameObject.FindWithTag("Prtcl_Damage").GetComponent<ParticleSystem>();
		prtcl_Death_Main = GameObject.Find("Prtcl_Death_Main").GetComponent<ParticleSystem>();
		prtcl_Death = GameObject.Find("Prtcl_Death").GetComponent<ParticleSystem>();
		sc_MapGenerator = GameObject.FindWithTag("MapGenerator").GetComponent<MapGenerator>();

		transf_Enemy2.position = new Vector3(pos.x, 0.046f, pos.z);
		targetPos = transf_Enemy2.position;
		// Rebind resets the Animator so triggers and state from a previous life do not carry over.
		anim_Enemy2.Rebind();
		lifePoint = life;
		// True means no HP bar has been spawned yet. Death and Damaged rely on this to know
		// whether sc_HPbarScript exists.
		firstDamaged = true;
		isDead = false;
		transf_Enemy2.gameObject.SetActive(true);

		// Started by name, so the coroutine is found through the string "Move".
		StartCoroutine("Move");
	}

	// SmoothMove to the target position once the position is fixed
	void Update () {

		// SmoothDamp with a 0.1 s smooth time eases toward targetPos across frames, keeping its
		// speed in velocity between calls.
		if(fixPos)
		{
			transf_Enemy2.position = Vector3.SmoothDamp(transf_Enemy2.position, targetPos, ref velocity, 0.1f);
		}
	}

	// Rabbit AI : Move and find paths to the character
	IEnumerator Move()
	{
		// One decision every 3 seconds: take at most one grid step toward the player, checking
		// directions in a fixed order of preference.
		while(true)
		{
			// Remove it if the player has gone far ahead
			if(transf_Target.position.z - transf_Enemy2.position.z > 5)
			{
				// Uses a gap of 5 units in z. Death deactivates the object, and Unity stops
				// coroutines on an inactive GameObject.
				Death();
				yield break;
			}

			// How far they are from each other
			int Zdis = Mathf.Abs(Mathf.RoundToInt(transf_Target.position.z - transf_Enemy2.position.z));
			int Xdis = Mathf.Abs(Mathf.RoundToInt(transf_Target.position.x - transf_Enemy2.position.x));
			
			// These rounded cells are what Move* frees and what the neighbour lookups are based
			// on, so they must be set before any Move* call.
			currentXpos = Mathf.RoundToInt(transf_Enemy2.position.x);
			currentZpos = Mathf.RoundToInt(transf_Enemy2.position.z);

			// GetMapListNum takes z first and then x. Only a cell reading 1 is entered. If no
			// neighbour reads 1, the rabbit stays put this round.
			if(Zdis > Xdis && transf_Enemy2.position.z > transf_Target.position.z) // Rabbit:UP
			{
				if(sc_MapGenerator.GetMapListNum(currentZpos - 1, currentXpos) == 1) // Check mapList : more space if it moves down(-z)
				{
					MoveDown();
				}
				else if(transf_Enemy2.position.x > transf_Target.position.x)
				{
					if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1) // Check mapList : less space if it moves left(-x)
					{
						MoveLeft();
					}
					else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1) // Check mapList : more space if it moves right(+x)
					{
						MoveRight();
					}
					else if(sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos) == 1) // Check mapList : more space if it moves up(+z)
					{
						MoveUp();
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
				else if(sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos) == 1) // Check mapList : more space if it moves up(+z)
				{
					MoveUp();
				}
			}
			else if(Zdis < Xdis && transf_Enemy2.position.z > transf_Target.position.z) // Rabbit:UP
			{
				if(transf_Enemy2.position.x > transf_Target.position.x)
				{
					if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1) // Check mapList : less space if it moves left(-x)
					{
						MoveLeft();
					}
					else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1) // Check mapList : more space if it moves right(+x)
					{
						MoveRight();
					}
					else if(sc_MapGenerator.GetMapListNum(currentZpos - 1, currentXpos) == 1) // Check mapList : more space if it moves down(-z)
					{
						MoveDown();
					}
					else if(sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos) == 1) // Check mapList : more space if it moves up(+z)
					{
						MoveUp();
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
				else if(sc_MapGenerator.GetMapListNum(currentZpos - 1, currentXpos) == 1) // Check mapList : more space if it moves down(-z)
				{
					MoveDown();
				}
				else if(sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos) == 1) // Check mapList : more space if it moves up(+z)
				{
					MoveUp();
				}
			}
			else if(Zdis > Xdis)
			{
				if(sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos) == 1) // Check mapList : more space if it moves up(+z)
				{
					MoveUp();
				}
				else if(transf_Enemy2.position.x > transf_Target.position.x)
				{
					if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1) // Check mapList : less space if it moves left(-x)
					{
						MoveLeft();
					}
					else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1) // Check mapList : more space if it moves right(+x)
					{
						MoveRight();
					}
					else if(sc_MapGenerator.GetMapListNum(currentZpos - 1, currentXpos) == 1) // Check mapList : more space if it moves down(-z)
					{
						MoveDown();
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
				else if(sc_MapGenerator.GetMapListNum(currentZpos - 1, currentXpos) == 1) // Check mapList : more space if it moves down(-z)
				{
					MoveDown();
				}
			}
			else if(transf_Enemy2.position.x > transf_Target.position.x)
			{
				if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1) // Check mapList : less space if it moves left(-x)
				{
					MoveLeft();
				}
				else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1) // Check mapList : more space if it moves right(+x)
				{
					MoveRight();
				}
				else if(sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos) == 1) // Check mapList : more space if it moves up(+z)
				{
					MoveUp();
				}
				else if(sc_MapGenerator.GetMapListNum(currentZpos - 1, currentXpos) == 1) // Check mapList : more space if it moves down(-z)
				{
					MoveDown();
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
			else if(sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos) == 1) // Check mapList : more space if it moves up(+z)
			{
				MoveUp();
			}
			else if(sc_MapGenerator.GetMapListNum(currentZpos - 1, currentXpos) == 1) // Check mapList : more space if it moves down(-z)
			{
				MoveDown();
			}
			
			yield return new WaitForSeconds(3);
		}
	}

	// Move to specific position
	void MoveDown()
	{
		// Clearing fixPos stops Update from pulling the body toward the old target while the hop
		// animation plays.
		fixPos = false;
		transf_Enemy2.eulerAngles = new Vector3(0, 180, 0);
		anim_Enemy2.SetTrigger("Move_t");
		// Unlike the other directions, y is kept at its current value instead of being set to
		// 0.046.
		targetPos = new Vector3(transf_Enemy2.position.x, transf_Enemy2.position.y, transf_Enemy2.position.z - 1);
		// Frees the current cell (1) and reserves the destination (3) straight away, so other
		// enemies reading the map see it as taken before the hop lands.
		sc_MapGenerator.SetMapListNum(currentZpos, currentXpos, 1);
		sc_MapGenerator.SetMapListNum(currentZpos - 1, currentXpos, 3);
	}
	void MoveUp()
	{
		fixPos = false;
		transf_Enemy2.eulerAngles = new Vector3(0, 0, 0);
		anim_Enemy2.SetTrigger("Move_t");
		targetPos = new Vector3(transf_Enemy2.position.x, 0.046f, transf_Enemy2.position.z + 1);
		sc_MapGenerator.SetMapListNum(currentZpos, currentXpos, 1);
		sc_MapGenerator.SetMapListNum(currentZpos + 1, currentXpos, 3);
	}
	void MoveRight()
	{
		fixPos = false;
		transf_Enemy2.eulerAngles = new Vector3(0, 90, 0);
		anim_Enemy2.SetTrigger("Move_t");
		targetPos = new Vector3(transf_Enemy2.position.x + 1, 0.046f, transf_Enemy2.position.z);
		sc_MapGenerator.SetMapListNum(currentZpos, currentXpos, 1);
		sc_MapGenerator.SetMapListNum(currentZpos, currentXpos + 1, 3);
	}
	void MoveLeft()
	{
		fixPos = false;
		transf_Enemy2.eulerAngles = new Vector3(0, 270, 0);
		anim_Enemy2.SetTrigger("Move_t");
		targetPos = new Vector3(transf_Enemy2.position.x - 1, 0.046f, transf_Enemy2.position.z);
		sc_MapGenerator.SetMapListNum(currentZpos, currentXpos, 1);
		sc_MapGenerator.SetMapListNum(currentZpos, currentXpos - 1, 3);
	}

	// Be hit with Player bullet or attacked by Rafflesia
	public void Damaged(float damage)
	{
		// Skip damage process if alrealy dead
		if(isDead) return;

		// Spawn hpBar and show only when it is first damaged
		if(firstDamaged && lifePoint - damage > 0)
		{
			// The last argument is passed to SpawnHPbar as-is: 1.5 here, 0.9 for Rafflesia.
			sc_HPbarScript = GameObject.FindWithTag ("HP").GetComponent <HPbarControllerScript>().SpawnHPbar(transf_Enemy2, lifePoint, lifePoint-damage, 1.5f);
			firstDamaged = false;
		}
		
		lifePoint -= damage;

		// Death process
		if (lifePoint <= 0)
		{
			GameObject.FindWithTag("Audio").GetComponent<AudioManager> ().PlaySE ("Destroyed");
			prtcl_Death.transform.position = transf_Enemy2.position;
			prtcl_Death_Main.transform.position = transf_Enemy2.position + new Vector3(0f, 0.5f, 0f);
			prtcl_Death.Emit(40);
			prtcl_Death_Main.Emit(30);
			Death();
		}
		else
		{
			// Reached only after a bar has been spawned, because the first surviving hit always
			// spawns one.
			sc_HPbarScript.UpdateHP(lifePoint);
		}
	}

	// Death
	void Death()
	{
		// Set first so any later Damaged call returns early.
		isDead = true;
		fixPos = false;

		if(!firstDamaged)
		{
			sc_HPbarScript.Delete();
		}

		// Frees the cell reserved by the last hop (the spawn cell before any), even mid-hop.
		sc_MapGenerator.SetMapListNum(Mathf.RoundToInt(targetPos.z), Mathf.RoundToInt(targetPos.x), 1);
		transf_Enemy2.gameObject.SetActive(false);
	}

	// Get damaged by player bullet or bomb
	void OnCollisionEnter(Collision col) {
		if(col.gameObject.tag == "Bullet")
		{
			// A bullet only makes a spark here; life is changed through Damaged.
			prtcl_Damage.transform.position = col.contacts[0].point;
			prtcl_Damage.Emit(10);
		}
		else if(col.gameObject.tag == "Bomb")
		{
			// A bomb kills outright, with no life check and no death sound.
			prtcl_Death.transform.position = transf_Enemy2.position;
			prtcl_Death_Main.transform.position = transf_Enemy2.position + new Vector3(0f, 0.5f, 0f);
			prtcl_Death.Emit(40);
			prtcl_Death_Main.Emit(30);
			Death();
		}
	}

	public void LaserGunParticle()
	{
		// emit only one time
		prtcl_Damage.transform.position = transf_Enemy2.position;
		prtcl_Damage.Emit(10);
	}

	/// <summary>
	/// Snaps the facing to the nearest right angle when it is within 10 degrees, e.g. 87.3 -&gt; 90
	/// and 355 -&gt; 0. Angles outside those bands are kept. Setting fixPos then lets Update slide
	/// the body onto targetPos.
	/// </summary>
	public void FixPos()
	{
		fixedAngle = transf_Enemy2.eulerAngles.y;

		if(fixedAngle > 80 && fixedAngle < 100)
		{
			fixedAngle = 90;
		}
		else if(fixedAngle > 170 && fixedAngle < 190)
		{
			fixedAngle = 180;
		}
		else if(fixedAngle > 260 && fixedAngle < 280)
		{
			fixedAngle = 270;
		}
		else if(fixedAngle > 350 || fixedAngle < 10)
		{
			fixedAngle = 0;
		}
		transf_Enemy2.eulerAngles = new Vector3(0, fixedAngle, 0);
		fixPos = true;
	}

	/// <summary>
	/// Uses y 0.047, while Init and the Move* targets use 0.046.
	/// </summary>
	public void FixHeight_Rabbit()
	{
		transf_Enemy2.position = new Vector3(transf_Enemy2.position.x, 0.047f, transf_Enemy2.position.z);
	}
}
