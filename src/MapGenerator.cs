/*
 * Builds an endless track ahead of the player one row at a time. Each row uses pooled tile objects
 * for the current environment, and each cell's use is recorded in a grid that every spawn decision
 * checks. Update adds a row through SpawnField each time the player's Z passes updateZpos. A row
 * extends a winding path, may add side tiles, and places props, mushrooms, items, chests, rails,
 * row enemies and decorations on cells still marked as plain ground. At a stage boundary
 * CreateBridge lays five bridge tiles and a gate and halts row building; GenerateNextStage then
 * lays five more, advances the level or environment, builds the new stage's opening rows and
 * resumes. A coroutine spawns timed enemies near the player separately, keyed on current_StageName
 * and stageLevel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MapGenerator : MonoBehaviour {

	/// <summary>
	/// Start overwrites these three with 35, 45 and 55, so values set in the Inspector never reach
	/// play. At each bridge, the one matching stageLevel (0, 1, or 2 and above) is added to
	/// changeStagePos and is also passed to the StageManager.
	/// </summary>
	public int ADD_STAGE_CHANGE_POINT_1 = 75;
	public int ADD_STAGE_CHANGE_POINT_2 = 100;
	public int ADD_STAGE_CHANGE_POINT_3 = 150;
    /// <summary>
    /// Occupancy grid indexed [Z, X + 4]: the row is the absolute tile Z, and columns 0-7 cover X
    /// -4..3. Values written are 0 empty, 1 ground tile, 2 prop, chest or mushroom, 3 item, rail,
    /// enemy, bridge or Sky entry tile, and 4 a FlameDragon spot. Spawns mostly require 1 (or 0 for
    /// off-path spawns) and then raise the value, so later checks skip that cell. Rows are never
    /// reused, so a Z of 10000 or more throws IndexOutOfRangeException.
    /// </summary>
    int[,] MapList = new int[10000,8];

	/// <summary>
	/// Order of environments; stageNumber indexes it and SetNextStageName walks it, wrapping from
	/// Sky back to Grass.
	/// </summary>
	string[] array_Stage = { "Grass", "Sand", "Snow", "Swamp", "Lava" , "Sky"};
	public string SelectStageName;
	public string ItemName;
		
	// Variable
	const int MAX_Field = 100;
	/// <summary>
	/// Size of the chest pool; when all three are active, SetItems places no chest.
	/// </summary>
	const int MAX_Chest = 3;
   	/// <summary>
   	/// Player transform found by tag in Start; its Z drives row generation and where timed enemies
   	/// appear.
   	/// </summary>
   	Transform transf_Target;

	// Prefab
	public Object pf_Field_Grass;
	public Object pf_Field_Lava;
	public Object pf_Field_Swamp;
	public Object pf_Field_Snow;
	public Object pf_Field_Sand;
	public Object pf_Field_Sky;
	public Object pf_Bridge;
	public Object pf_Chest;

	// Enemy
	public BossController sc_BossController;

	// Item
	public GameObject go_ItemOrb;
	public GameObject go_BonusCoinBag;

	// Particle
	public ParticleSystem prtcl_Gate;

	// Field List
	public List<FieldScript> list_Field_Grass = new List<FieldScript>();
	public List<FieldScript> list_Field_Lava = new List<FieldScript>();
	public List<FieldScript> list_Field_Swamp = new List<FieldScript>();
	public List<FieldScript> list_Field_Snow = new List<FieldScript>();
	public List<FieldScript> list_Field_Sand = new List<FieldScript>();
	public List<FieldScript> list_Field_Sky = new List<FieldScript>();
	public List<FieldScript> list_Bridge = new List<FieldScript> ();

	// Chest List
	public List<ChestScript> list_Chest = new List<ChestScript> ();

	// Scripts
	public PropGenerator sc_PropGenerator;
	public DecorationGenerator sc_DecorationGenerator;
	public StageManager sc_StageManager;
	public RailGenerator sc_RailGenerator;
	public ItemGenerator sc_ItemGenerator;
	public UIScript sc_UIScript;
	EnemyGenerator sc_EnemyGenerator;

	/// <summary>
	/// Scratch references reused by every pool draw; they hold only the most recently placed tile
	/// and chest.
	/// </summary>
	FieldScript F;
	ChestScript Cest;

	/// <summary>
	/// stageName is the environment new rows are built in and switches at the last bridge of an
	/// environment. current_StageName lags until GenerateNextStage copies it, so the enemy timer
	/// and rail spacing keep following the environment the player is still in.
	/// </summary>
	string stageName;
	string current_StageName;

	/// <summary>
	/// False from CreateBridge until GenerateNextStage, which halts Update's row building during a
	/// transition.
	/// </summary>
	bool generateField;
	/// <summary>
	/// Stays false for the opening rows so the start area has no obstacles.
	/// </summary>
	bool propSpawnStart;

	/// <summary>
	/// Player Z threshold for the next row; Update raises it by one per row and the bridge code
	/// jumps it forward. SpawnField also tests it against changeStagePos.
	/// </summary>
	int updateZpos = 0 ;
	/// <summary>
	/// One index shared by all six field pools: SetField wraps it at MAX_Field, and each stage
	/// start resets it to 0.
	/// </summary>
	int fieldCount;
 	/// <summary>
 	/// X of the path's current tile; SpawnField keeps it within -2..2.
 	/// </summary>
 	int lastFieldXpos;
	int lastFieldZpos = 0;
 
  	int stageNumber;
	int totalStageNumber;
	int stageLevel = 0;
 
	/// <summary>
	/// Bounds for the orb gap; Random.Range with ints excludes the max, so gaps are 20 to 29 rows.
	/// </summary>
	int itemOrbSpawn_Min;
  	int itemOrbSpawn_Max;

	/// <summary>
	/// obstacleInterval counts tiles down before obstacles may appear. Once it is below zero,
	/// obstacleProbability is the current 1-in-N chance, which drops by one on every miss.
	/// </summary>
	int obstacleProbability;
	int obstacleInterval;
 
	/// <summary>
	/// Y of ground tiles; SetNextStageName changes it per environment.
	/// </summary>
	float fieldHeight = -2.2205f;
  	float bridgeHeight = -0.953f;

	// Interval
	bool enableEnemySpawn = true ;
	/// <summary>
	/// Values both obstacle counters return to after an obstacle; ChangeDifficultyPerStageLevel
	/// replaces the probability per level.
	/// </summary>
	int original_obstacleProb = 3 ;
	int original_obstacleInterval = 5 ;
	/// <summary>
	/// Row counters: each drops once per SpawnField, and its spawn may fire once it is below zero,
	/// after which it is re-rolled.
	/// </summary>
	int itemOrbInterval = 25;
 	int chestInterval = 10 ;
 	int railInterval = 3 ;
 	int mushInterval = 10 ;

  	int decorationObjectInterval = 15;

 	/// <summary>
 	/// Reset values for the three row-enemy slots. Which enemy a slot stands for depends on
 	/// stageName in SpawnEnemy.
 	/// </summary>
 	int enemy1Interval = 10;
 	int enemy2Interval = 15;
   	int enemy3Interval = 10;

   	/// <summary>
   	/// Count down once per row; a slot spawns at zero or below and is then refilled from its
   	/// interval.
   	/// </summary>
   	int enemy1IntervalCounter;
  	int enemy2IntervalCounter;
  	int enemy3IntervalCounter;

	/// <summary>
	/// Extra sideways offset for side tiles in the straight-row branches of SpawnField; reset to 0
	/// each row.
	/// </summary>
	int fixNum;
  
	/// <summary>
	/// Next index into list_Bridge: CreateBridge resets it to 0 and uses 0-4, and GenerateNextStage
	/// continues with 5-9.
	/// </summary>
	int bridgeCount = 0;

	/// <summary>
	/// SpawnField builds a bridge when updateZpos is a positive multiple of this. Start sets it to
	/// 35 - 20 = 15, so the first bridge comes at updateZpos 15, and that bridge adds 35 to make
	/// 50.
	/// </summary>
	int changeStagePos = 0;
	int clearStageIndex = 0;

	// Use this for initialization
	void Start () 
	{
		// Original ADD Stage 
		ADD_STAGE_CHANGE_POINT_1 = 35;
		ADD_STAGE_CHANGE_POINT_2 = 45;
		ADD_STAGE_CHANGE_POINT_3 = 55;

		// Instantiate chest
		for (int i = 0; i < MAX_Chest; i++) 
		{
			// Chests are pooled: created once, parented here and hidden until SetItems initializes
			// one.
			Cest = ((GameObject)Instantiate(pf_Chest)).GetComponent<ChestScript>();
			Cest.transform.parent = this.transform;
			Cest.gameObject.SetActive(false);
			list_Chest.Add(Cest);
		}

		// Set enemy Generator
		sc_EnemyGenerator = GameObject.FindWithTag("EnemyGenerator").GetComponent<EnemyGenerator>();

		// Set generate field true
		generateField = true;

		// Find Player
		transf_Target = GameObject.FindWithTag("Player").GetComponent<Transform>();

		// Set itemOrb spawn interval
		itemOrbSpawn_Min = 20;
		itemOrbSpawn_Max = 30;
		// The first orb comes after 20 to 29 rows.
		itemOrbInterval = Random.Range(itemOrbSpawn_Min,itemOrbSpawn_Max);

		// Set Next stage name
		stageName = "Grass";

		// Set Current stage name
		current_StageName = stageName;

		// Set Stage Change Position
		changeStagePos = ADD_STAGE_CHANGE_POINT_1 - 20;

		// Set Difficulty per StageLevel
		ChangeDifficultyPerStageLevel();

		// Set Field Obstacle interval
		obstacleInterval = original_obstacleInterval;
		// Set after ChangeDifficultyPerStageLevel, so the Grass level 0 chance of 1 in 6 applies
		// from the first obstacle.
		obstacleProbability = original_obstacleProb;

		// Set Chest Interval
		chestInterval = Random.Range(7,13);

   		// Set enemyIntervals
 		enemy2Interval = Random.Range(10,20);
  		// Together with enemy2Interval above, this overwrites the value
  		// ChangeDifficultyPerStageLevel just set. The first Grass stage therefore uses 10-19 and
  		// 20-29 rows for slots 2 and 3, while slot 1 keeps its 25-35.
  		enemy3Interval = Random.Range(20,30);

		// Counters start full, so each slot waits its whole interval before its first spawn.
		enemy1IntervalCounter = enemy1Interval ;
  		enemy2IntervalCounter = enemy2Interval ;
 		enemy3IntervalCounter = enemy3Interval ;
  
		// Setting each fields
		for (int i = 0; i < MAX_Field; i++) 
		{
			// Each environment gets its own pool of MAX_Field inactive tiles; SetField hands them
			// out in turn, and a reused tile gets Init at its new spot.
			F = ((GameObject)Instantiate(pf_Field_Grass)).GetComponent<FieldScript>();
			F.transform.parent = this.transform;
			F.gameObject.SetActive(false);
			      
			list_Field_Grass.Add(F);
		}

		for (int i = 0; i < MAX_Field; i++) 
		{
			F = ((GameObject)Instantiate(pf_Field_Lava)).GetComponent<FieldScript>();
			F.transform.parent = this.transform;
			F.gameObject.SetActive(false);

			list_Field_Lava.Add(F);
		}
  
		for (int i = 0; i < MAX_Field; i++) 
		{
			 F = ((GameObject)Instantiate(pf_Field_Swamp)).GetComponent<FieldScript>();
			F.transform.parent = this.transform;
			F.gameObject.SetActive(false);
			
	    	list_Field_Swamp.Add(F);
		}

		for (int i = 0; i < MAX_Field; i++) 
		{
			F = ((GameObject)Instantiate(pf_Field_Snow)).GetComponent<FieldScript>();
			F.transform.parent = this.transform;
			F.gameObject.SetActive(false);

	    	list_Field_Snow.Add(F);
		}

		for (int i=0; i< MAX_Field; i++)
		{
			 F = ((GameObject)Instantiate(pf_Field_Sand)).GetComponent<FieldScript>();
			F.transform.parent = this.transform;
			F.gameObject.SetActive(false);

	    	list_Field_Sand.Add(F);
		}
  
		for (int i=0; i< MAX_Field; i++)
		{
			 F = ((GameObject)Instantiate(pf_Field_Sky)).GetComponent<FieldScript>();
			F.transform.parent = this.transform;
			F.gameObject.SetActive(false);
  
	    	list_Field_Sky.Add(F);
		}

		for (int i =0; i < 20; i++)
		{
			 // Twenty bridge tiles; one stage transition uses ten of them.
			 F = ((GameObject)Instantiate(pf_Bridge)).GetComponent<FieldScript>();
			F.transform.parent = this.transform;
			F.gameObject.SetActive(false);
			
	    	list_Bridge.Add(F);
		}

		for (int i=0; i<5; i++)
		{
			// Five starting Grass tiles at Z -4..0 under the player. They are not recorded in
			// MapList, and fieldCount continues from 5.
			list_Field_Grass[fieldCount++].Init(new Vector3(0, fieldHeight, i-4));
		}

		for (int i=0; i<15; i++)
		{
			// Fifteen rows build the lead ahead of the player. updateZpos is still 0 here, so no
			// bridge can trigger. propSpawnStart turns true after the fourth row, so obstacles are
			// possible only from the fifth.
			SpawnField();
			if(i >= 3)
			{
				propSpawnStart = true;
			}
		}

		// Runs as a coroutine with its own timing, separate from row building.
		StartCoroutine("SpawnEnemyTimer");
	}

	void Update()
	{
		// Adds at most one row per frame; if the player moves more than one unit in a frame, the
		// remaining rows follow on later frames.
		if(generateField == true)
			if (transf_Target.position.z > updateZpos) 
			{
				updateZpos++;
				SpawnField();
			}
	}

	/// <summary>
	/// Builds one row. It either hands off to CreateBridge at a stage boundary, or extends the path
	/// by one Z step, possibly shifting it sideways or widening it. It then runs the mushroom or
	/// prop, enemy, counter, decoration and volcano logic for that row.
	/// </summary>
	void SpawnField() 
	{
		// Set Next Stage
		if( stageName != "Sky" )
		if (updateZpos > 0 && updateZpos % changeStagePos == 0)
		{
			// Row building stays off until GenerateNextStage; the Sky check above skips this
			// branch, so the Sky track keeps extending.
			generateField = false;

			enableEnemySpawn = false;

			CreateBridge();
			return;
		}

		// MapMath
		fixNum = 0 ;
		// The roll is bounded so the new X lands in -2..2. With lastFieldXpos -1, rand is -1..3,
		// and a roll of 3 lays tiles at X -1, 0, 1 and 2, leaving the path at 2.
		int maxLeft = -lastFieldXpos - 2;
		int maxRight = 2 - lastFieldXpos;

		int rand = Random.Range(maxLeft,maxRight+1);

		lastFieldZpos++;
    
		// The row's first tile sits at the previous X, so the path connects to the last row before
		// any sideways run.
		F = SetField(stageName);
	
		if(F) F.Init(new Vector3(lastFieldXpos, fieldHeight, lastFieldZpos));
    		SetMapListNum(lastFieldZpos,lastFieldXpos,1);

 		// SetItems checks the cell just marked; once one item, chest or rail raises it above 1,
 		// the later checks in that call fail, so at most one lands per call.
 		SetItems();

		// Right field spawn
		if(rand > 0)
		{
			// Each step right lays a connected tile and moves lastFieldXpos with it. A tile either
			// takes an obstacle roll, once the countdown has run out, or counts the countdown down
			// and tries SetItems; never both.
			for(int i=0; i<rand; i++)
			{
				lastFieldXpos++;
 
				F = SetField(stageName);
 
				if(F) F.Init(new Vector3(lastFieldXpos, fieldHeight, lastFieldZpos));
				SetMapListNum(lastFieldZpos,lastFieldXpos,1);
 
				if(propSpawnStart && obstacleInterval < 0 )
				{
					// 1-in-N roll. With N = 3 the chances go 1/3, then 1/2, then 1/1, since
					// Random.Range(0, 1) is always 0. An obstacle therefore lands within three
					// eligible tiles, and both counters reset.
					if (obstacleProbability <= 0 || Random.Range(0, obstacleProbability) == 0) 
					{
						SetProp(new Vector3(lastFieldXpos, 0f, lastFieldZpos));
						obstacleInterval = original_obstacleInterval;
						obstacleProbability = original_obstacleProb;
					}
					else
					{
						obstacleProbability --;
					}
				}
				else
				{
					obstacleInterval--;
 					SetItems();
				}

			}
		}

		// Left field spawn
		else if(rand < 0)
		{
			// Mirror of the right-hand run, stepping X down by one per tile.
			for(int i=0; i<Mathf.Abs(rand); i++)
			{
				lastFieldXpos--;
 
				F = SetField(stageName);
 
				if(F) F.Init(new Vector3(lastFieldXpos, fieldHeight, lastFieldZpos));
				SetMapListNum(lastFieldZpos,lastFieldXpos,1);
 
				if(propSpawnStart && obstacleInterval < 0 )
				{
					if (obstacleProbability <= 0 || Random.Range(0, obstacleProbability) == 0) 
					{
						SetProp(new Vector3(lastFieldXpos, 0f, lastFieldZpos));
						obstacleInterval = original_obstacleInterval;
						obstacleProbability = original_obstacleProb;
					}
					else
					{
						obstacleProbability --;
					}
				}
				else
				{
					obstacleInterval--;
 					SetItems();
				}
			}
		}

		// Center field spawn
		else if (lastFieldXpos == 0 )
		{
			// 50% exception
 			if (Random.Range(0,2) == 0)
			{
  
  			// Straight rows at X 0 may widen by 1-4 tiles spread over both sides.
  			int sideTiles = Random.Range(1,5);

			for(int i=0; i<sideTiles; i++)
			{
				F = SetField(stageName);

				// fixNum only steps on the left-side tiles, so sideTiles 4 places tiles at X 1, -1, 2,
				// -2. lastFieldXpos stays 0, so the path continues from the center.
				if (i==0 || i == 2)
				{
					if(F) F.Init(new Vector3(lastFieldXpos + 1 + fixNum, fieldHeight, lastFieldZpos));
 					SetMapListNum(lastFieldZpos,lastFieldXpos+ 1 + fixNum,1);

 					if(propSpawnStart && obstacleInterval < 0)
					{
						if (obstacleProbability <= 0 || Random.Range(0, obstacleProbability) == 0) 
						{
							SetProp(new Vector3(lastFieldXpos + 1 + fixNum, 0f, lastFieldZpos));
							obstacleInterval = original_obstacleInterval;
							obstacleProbability = original_obstacleProb;
						}
						else
						{
							obstacleProbability --;
						}
					}
					else
					{
						obstacleInterval--;
 						SetItems();
					}
 				}
				else
				{
					if(F) F.Init(new Vector3(lastFieldXpos - 1 - fixNum, fieldHeight, lastFieldZpos));
					SetMapListNum(lastFieldZpos,lastFieldXpos - 1 - fixNum,1);

					if(propSpawnStart && obstacleInterval < 0)
					{
						if (obstacleProbability <= 0 || Random.Range(0, obstacleProbability) == 0) 
						{
							SetProp(new Vector3(lastFieldXpos - 1 - fixNum, 0f, lastFieldZpos));
							obstacleInterval = original_obstacleInterval;
							obstacleProbability = original_obstacleProb;
						}
						else
						{
							obstacleProbability --;
						}
					}
					else
					{
						obstacleInterval--;
 						SetItems()	;
					}
					
					fixNum++;
				}
			}

			}
		}
		// left center
		else if (lastFieldXpos == -1)
		{
			// Half the straight rows at X -1 widen without moving the path. sideTiles 3 gives
			// tiles at X 0, -2 and 1, because fixNum grows only after the left tile.
			if (Random.Range(0,2) == 0)
			{ 
			int sideTiles = Random.Range(1,4);

			for(int i=0; i<sideTiles;i++)
			{
				F = SetField(stageName);
 				if (i != 1 )
 				{
	 				if(F) F.Init(new Vector3(lastFieldXpos + 1 + fixNum, fieldHeight, lastFieldZpos));
					SetMapListNum(lastFieldZpos,lastFieldXpos + 1 + fixNum,1);
				
 					if(propSpawnStart && obstacleInterval < 0)
					{
						if (obstacleProbability <= 0 || Random.Range(0, obstacleProbability) == 0) 
						{
							SetProp(new Vector3(lastFieldXpos + 1 + fixNum, 0f, lastFieldZpos));
							obstacleInterval = original_obstacleInterval;
							obstacleProbability = original_obstacleProb;
						}
						else
						{
							obstacleProbability --;
						}
					}
					else
					{
						obstacleInterval--;
 						SetItems();
					}
 				}
				else
				{
					if(F) F.Init (new Vector3(lastFieldXpos - 1 - fixNum , fieldHeight, lastFieldZpos));
					SetMapListNum(lastFieldZpos,lastFieldXpos - 1 - fixNum,1);

					if(propSpawnStart && obstacleInterval < 0)
					{
						if (obstacleProbability <= 0 || Random.Range(0, obstacleProbability) == 0) 
						{
							SetProp(new Vector3(lastFieldXpos - 1 - fixNum, 0f, lastFieldZpos));
							obstacleInterval = original_obstacleInterval;
							obstacleProbability = original_obstacleProb;
						}
						else
						{
							obstacleProbability --;
						}
					}
					else
					{
						obstacleInterval--;
 						SetItems()	;
					}
					fixNum++;
				}
			}
			}
		}
    
		// Right Center
		else if (lastFieldXpos == 1)
		{ 
			// 50% exception
	 		if  (Random.Range(0,2) == 0)
			{
   	  	// Mirror for X 1: sideTiles 3 gives X 0, 2 and -1, because fixNum grows after the right
   	  	// tile. Straight rows at X -2 or 2 never widen.
   	  	int sideTiles = Random.Range(1,4);

		for(int i=0; i<sideTiles; i++)
		{
			F = SetField(stageName);

			if (i==1)
			{
				if(F) F.Init(new Vector3(lastFieldXpos + 1 + fixNum, fieldHeight, lastFieldZpos));
				SetMapListNum(lastFieldZpos,lastFieldXpos + 1 + fixNum,1);
 
 				if(propSpawnStart && obstacleInterval < 0)
				{
					if (obstacleProbability <= 0 || Random.Range(0, obstacleProbability) == 0) 
					{
						SetProp(new Vector3(lastFieldXpos + 1 + fixNum, 0f, lastFieldZpos));
						obstacleInterval = original_obstacleInterval;
						obstacleProbability = original_obstacleProb;
					}
					else
					{
						obstacleProbability --;
					}
				}
				else
				{
					obstacleInterval--;
 					SetItems();
				}
				
				fixNum++;
 			}
			else
			{
				if(F) F.Init (new Vector3(lastFieldXpos - 1 - fixNum , fieldHeight, lastFieldZpos));
				SetMapListNum(lastFieldZpos,lastFieldXpos - 1 - fixNum,1);

				if(propSpawnStart && obstacleInterval < 0)
				{
					if (obstacleProbability <= 0 || Random.Range(0, obstacleProbability) == 0) 
					{
						SetProp(new Vector3(lastFieldXpos - 1 - fixNum, 0f, lastFieldZpos));
						obstacleInterval = original_obstacleInterval;
						obstacleProbability = original_obstacleProb;
					}
					else
					{
						obstacleProbability --;
					}
				}
				else
				{
					obstacleInterval--;
					SetItems()	;
				}
			}
		}
		}
		}

		// Spawn Mushroom
		if (stageName != "Sky")
		{
			// Only runs while the path tile is still 1. Off Grass, a mushroom takes priority once
			// mushInterval is below zero; otherwise the tile gets the same obstacle roll as side
			// tiles.
			if (MapList [lastFieldZpos, lastFieldXpos + 4] == 1)
			{
				if (stageName != "Grass" && mushInterval < 0) 
				{
					// Three equally likely kinds; the interval is re-rolled to 18-25 rows whether
					// or not the spawn succeeds.
					int mushKind = Random.Range (0, 3);

					if (mushKind == 0) 
					{
						if (sc_PropGenerator.SpawnMush ("RedMush", new Vector3 (lastFieldXpos, 0, lastFieldZpos), false)) 
						{
							SetMapListNum (lastFieldZpos, lastFieldXpos, 2);
						}
					} 
					else if (mushKind == 1) 
					{
						if (sc_PropGenerator.SpawnMush ("PurpleMush", new Vector3 (lastFieldXpos, 0, lastFieldZpos), false)) 
						{
							SetMapListNum (lastFieldZpos, lastFieldXpos, 2);
						}
					} 
					else 
					{
						if (sc_PropGenerator.SpawnMush ("DirtMush", new Vector3 (lastFieldXpos, 0, lastFieldZpos), false)) 
						{
							SetMapListNum (lastFieldZpos, lastFieldXpos, 2);
						}
					}

					mushInterval = Random.Range (18, 26);
				}

				// Spawn Prop
				else if (propSpawnStart && obstacleInterval < 0 && (obstacleProbability <= 0 || Random.Range (0, obstacleProbability) == 0))
				{
					SetProp (new Vector3 (lastFieldXpos, 0, lastFieldZpos));
					
					obstacleInterval = original_obstacleInterval;
					obstacleProbability = original_obstacleProb;
 				}
				else
				{
					// Both counters drop together here, so obstacleProbability can fall below
					// zero; the <= 0 test treats that as a sure hit.
					obstacleInterval--;
					obstacleProbability --;
				}
			}
		}

		// Spawn Enemy
		SpawnEnemy();

		// Counters tick after the row's spawns, so a counter reset in this row ends the row one
		// lower. mushInterval only ticks off Grass.
		decorationObjectInterval--;
		itemOrbInterval--;
		chestInterval--;
		railInterval--;
		if(stageName != "Grass")
    	mushInterval--;

    	enemy1IntervalCounter--;
    	enemy2IntervalCounter--;
    	enemy3IntervalCounter--;
    		// Set Decoration
    	if (MapList[lastFieldZpos, lastFieldXpos + 4] == 1)
  		{
  			// One-in-three chance of a decoration on the path tile if nothing else claimed it this
  			// row.
  			if (Random.Range(0, 3) == 0)
				sc_DecorationGenerator.Spawn(new Vector3(lastFieldXpos, 0, lastFieldZpos));
		}

    	// Spawn big deco
    	if ( stageName == "Lava")
   		{
    		// A volcano needs five empty cells in a plus shape one row back: centered on X -2
    		// (columns 1-3) or, failing that, on X 2 (columns 5-7). The volcano is placed at X -3
    		// or 3, and all five cells are marked 2 to keep other spawns out.
    		if( decorationObjectInterval < 0 )
    		{
    			if(MapList[lastFieldZpos-1,1] == 0 && MapList[lastFieldZpos,2] == 0
				&&MapList[lastFieldZpos-1,2] == 0 && MapList[lastFieldZpos-2,2] == 0
				&&MapList[lastFieldZpos-1,3] == 0 )
 				{
					SetBigProp(new Vector3(-3,0,lastFieldZpos-1));
					SetMapListNum(lastFieldZpos-1,-3,2);
					SetMapListNum(lastFieldZpos,-2,2);
					SetMapListNum(lastFieldZpos-1,-2,2);
					SetMapListNum(lastFieldZpos-2,-2,2);
					SetMapListNum(lastFieldZpos-1,-1,2);
 				}
				else if(MapList[lastFieldZpos-1,7] == 0 && MapList[lastFieldZpos,6] == 0
				&&MapList[lastFieldZpos-1,6] == 0 && MapList[lastFieldZpos-2,6] == 0
				&&MapList[lastFieldZpos-1,5] == 0 )
  				{
					SetBigProp(new Vector3(3,0,lastFieldZpos-1));
					SetMapListNum(lastFieldZpos-1,3,2);
					SetMapListNum(lastFieldZpos,2,2);
					SetMapListNum(lastFieldZpos-1,2,2);
					SetMapListNum(lastFieldZpos-2,2,2);
					SetMapListNum(lastFieldZpos-1,1,2);
				}
			}	
		}
	}

    // Set Field
	FieldScript SetField(string name)
	{
		// Wraps before indexing, so with the counter at 100 the next draw reuses index 0 of
		// whichever pool is asked for.
		if(fieldCount >= MAX_Field) fieldCount = 0;

		if (name == "Grass")
		{
 			return list_Field_Grass[fieldCount++];
		}
		else if (name == "Lava")
		{
			return list_Field_Lava[fieldCount++];
		}
		else if (name == "Swamp")
		{
			return list_Field_Swamp[fieldCount++];
		}
		else if (name == "Snow")
		{
			return list_Field_Snow[fieldCount++];
		}
		else if (name == "Sand")
		{
			return list_Field_Sand[fieldCount++];
		}
		else if (name == "Sky")
		{
			return list_Field_Sky[fieldCount++];
		}
		else 
		{
			// Names outside the six environments give null; callers check F before Init.
			return null;
		}
	}

	// Set ramdom Obstacle
	void SetProp(Vector3 pos)
	{
		// Obstacle size grows with the environment index: 6 on Grass (0), 7 on Snow (2), 8 on Lava
		// (4).
		float propScale = 6f + (0.5f) * stageNumber;

			// Each environment chooses between up to two prop kinds at fixed Y offsets, and cells
			// are marked 2 only when the spawn reports success. Sky has no branch, so it gets no
			// obstacles.
			if (stageName == "Grass")
			{
				if (Random.Range(0, 2) == 0)
				{
					if (sc_PropGenerator.Spawn("Stone",new Vector3(pos.x, 0.05f, pos.z), propScale))
					{ SetMapListNum((int)pos.z, (int)pos.x, 2); }
				}
				else
				{
					if (sc_PropGenerator.Spawn("Tree",new Vector3(pos.x, 0.446f, pos.z), propScale)) 
					{ SetMapListNum((int)pos.z, (int)pos.x, 2); }
				}
			}
			else if (stageName == "Lava")
			{
				// Random.Range(0, 1) always returns 0, so every Lava call tries a LavaStone.
				// Likewise Random.Range(2, 3) always returns 2, so every Swamp call tries a
				// Barrel.
				if (Random.Range(0, 1) == 0){
					if (sc_PropGenerator.Spawn("LavaStone",new Vector3(pos.x, 0.046f, pos.z), propScale)) 
					{ SetMapListNum((int)pos.z, (int)pos.x, 2); }
				}
			}
			else if (stageName == "Swamp")
			{
				if (Random.Range(2, 3) != 0)
				{
					if (sc_PropGenerator.Spawn("Barrel",new Vector3(pos.x, 0.046f, pos.z), propScale))
					{ SetMapListNum((int)pos.z, (int)pos.x, 2); }
				}
			}
			else if (stageName == "Snow")
			{
				if (Random.Range(0, 2) == 0)
				{
					if (sc_PropGenerator.Spawn("DeadTree",new Vector3(pos.x, 0.046f, pos.z), propScale))
						{ SetMapListNum((int)pos.z, (int)pos.x, 2); }
				}
				else
				{
					if (sc_PropGenerator.Spawn("Stone",new Vector3(pos.x, 0.05f, pos.z), propScale)) 
					{ SetMapListNum((int)pos.z, (int)pos.x, 2); }
				}
			}
			else if (stageName == "Sand")
			{
				if (Random.Range(0, 2) == 0)
				{
					if (sc_PropGenerator.Spawn("Palm", new Vector3(pos.x, 0.046f, pos.z), propScale))
						{ SetMapListNum((int)pos.z, (int)pos.x, 2); }
				}
				else
				{
					if (sc_PropGenerator.Spawn("Parasol", new Vector3(pos.x, 0.046f, pos.z), propScale)) 
						{ SetMapListNum((int)pos.z, (int)pos.x, 2); }
				}
			}
	}

	// Set Big decoration
	void SetBigProp(Vector3 pos)
	{
		// Only Lava places anything. decorationObjectInterval resets to 15 rows only on success,
		// so a failed try repeats on later rows.
		if (stageName == "Grass")
		{
    	}
		else if (stageName == "Lava")
		{
     		if(sc_PropGenerator.SpawnBigDeco("Volcano", new Vector3(pos.x, -0.9f, pos.z)))
     			decorationObjectInterval = 15;
		}
		else if (stageName == "Swamp")
		{
		}
		else if (stageName == "Snow")
		{
		}
		else if (stageName == "Sand")
		{
		}
	}

	// Set Items
	void SetItems()
	{
		// Item Orb
		if (itemOrbInterval < 0 && MapList[lastFieldZpos, lastFieldXpos + 4] == 1)
		{
			// The same go_ItemOrb object gets Init at each new spot.
			go_ItemOrb.GetComponent<ItemOrbScript>().Init(new Vector3(lastFieldXpos, 0 , lastFieldZpos), stageName);
			SetMapListNum(lastFieldZpos, lastFieldXpos, 3);

			itemOrbInterval = Random.Range(itemOrbSpawn_Min,itemOrbSpawn_Max);
		}

		if (stageName != "Sky")
		{
			// Chest
			if (chestInterval < 0 && MapList [lastFieldZpos, lastFieldXpos + 4] == 1) 
			{
				// Takes the first inactive chest. If every chest is active, none spawns and
				// chestInterval stays below zero, so the next eligible tile tries again.
				Cest = list_Chest.FirstOrDefault (c => c.gameObject.activeSelf == false);

				if (Cest) 
				{
					string _name = string.Empty;

					// Tier odds: Grass always Cheap. Sand 1 in 7 and Snow 1 in 4 give Normal over
					// Cheap. Swamp 1 in 9 and Lava 1 in 6 give "Gogeous" over Normal. Sky never
					// reaches here, so every case reached sets a name.
					switch (stageName) 
					{
					case "Grass":
						_name = "Cheap";
						break;
					case "Sand":
						if (Random.Range (0, 7) == 6) 
						{
							_name = "Normal";
						} else 
						{
							_name = "Cheap";
						}
						break;
					case "Snow":
						if (Random.Range (0, 4) == 3) 
						{
							_name = "Normal";
						} else 
						{
							_name = "Cheap";
						}
						break;
					case "Swamp":
						if (Random.Range (0, 9) == 8) 
						{
							_name = "Gogeous";
						} else 
						{
							_name = "Normal";
						}
						break;
					case "Lava":
						if (Random.Range (0, 6) == 5) 
						{
							_name = "Gogeous";
						} else 
						{
							_name = "Normal";
						}
						break;
					}
					Cest.Init (_name, new Vector3(lastFieldXpos, 0, lastFieldZpos));
					SetMapListNum(lastFieldZpos,lastFieldXpos,2);
 
					chestInterval = Random.Range(6,11);
				}
			}
		}

		// Rail
		if (railInterval < 0 && MapList[lastFieldZpos, lastFieldXpos + 4] == 1)
		{
			sc_ItemGenerator.SpawnRail(new Vector3(lastFieldXpos, 0 , lastFieldZpos));
			SetMapListNum(lastFieldZpos, lastFieldXpos, 3);

			// Spacing keys off current_StageName, the environment the player is in: 5-8 rows on
			// Grass, 6-10 elsewhere.
			if (current_StageName == "Grass")
				railInterval = Random.Range(5,9);
			else
				railInterval = Random.Range(6,11);
		}
	}
	
	// Set Enemy
	void SpawnEnemy()
	{
		// Row enemies go on the path tile while it is still 1 and mark it 3. A slot whose check
		// fails keeps its counter at or below zero and retries on the next row. Sky has no branch,
		// so it gets no row enemies.
		if ( stageName == "Grass" )
		{
			if ( enemy2IntervalCounter <= 0 && MapList[lastFieldZpos,lastFieldXpos+4] == 1 )
			{
 				sc_EnemyGenerator.Spawn("Rabbit",new Vector3(lastFieldXpos, 0 , lastFieldZpos));
				SetMapListNum(lastFieldZpos,lastFieldXpos,3);
				
				enemy2IntervalCounter = enemy2Interval;
			} 

			// Squids go on an empty cell 6-11 rows ahead of the player in columns 2-6 (X -2..2),
			// and the cell is not marked.
			if(enemy3IntervalCounter <= 0) 
			{
			int Zpos = (int)transf_Target.position.z + Random.Range(6,12);
			int Xpos = Random.Range(2,7);

			if(MapList[Zpos,Xpos] == 0 )
			{
				sc_EnemyGenerator.Spawn("Squid",new Vector3(Xpos - 4, 0 , Zpos));

				enemy3IntervalCounter = enemy3Interval;
			}
			}
		}
		else if ( stageName == "Sand" )
		{
			if ( enemy2IntervalCounter <= 0 && MapList[lastFieldZpos,lastFieldXpos+4] == 1 )
			{
				sc_EnemyGenerator.Spawn("Scarecrow",new Vector3(lastFieldXpos, 0 , lastFieldZpos));
				SetMapListNum(lastFieldZpos,lastFieldXpos,3);
				enemy2IntervalCounter = enemy2Interval;
			} 
			if ( enemy3IntervalCounter <= 0 && MapList[lastFieldZpos,lastFieldXpos+4] == 1 )
			{
				sc_EnemyGenerator.Spawn("Shellfish",new Vector3(lastFieldXpos, 0 , lastFieldZpos));
				SetMapListNum(lastFieldZpos,lastFieldXpos,3);
				enemy3IntervalCounter = enemy3Interval;
			}
		}
		else if ( stageName == "Snow" )
		{
			if ( enemy1IntervalCounter <= 0 && MapList[lastFieldZpos,lastFieldXpos+4] == 1 )
			{
				sc_EnemyGenerator.Spawn("Snowman",new Vector3(lastFieldXpos, 0 , lastFieldZpos));
				SetMapListNum(lastFieldZpos,lastFieldXpos,3);
				enemy1IntervalCounter = enemy1Interval;
			} 
			if ( enemy2IntervalCounter <= 0 && MapList[lastFieldZpos,lastFieldXpos+4] == 1 )
			{
				sc_EnemyGenerator.Spawn("Cannon",new Vector3(lastFieldXpos, 0 , lastFieldZpos));
				SetMapListNum(lastFieldZpos,lastFieldXpos,3);
				enemy2IntervalCounter = enemy2Interval;
			}
		}
		else if( stageName == "Swamp" )
		{
			if ( enemy1IntervalCounter <= 0 && MapList[lastFieldZpos,lastFieldXpos+4] == 1 )
			{
				sc_EnemyGenerator.Spawn("Rafflesia",new Vector3(lastFieldXpos, 0 , lastFieldZpos));
				SetMapListNum(lastFieldZpos,lastFieldXpos,3);
				enemy1IntervalCounter = enemy1Interval;
			} 
			if ( enemy2IntervalCounter <= 0 && MapList[lastFieldZpos,lastFieldXpos+4] == 1  )
			{
				sc_EnemyGenerator.Spawn("Deadtree",new Vector3(lastFieldXpos, 0 , lastFieldZpos));
				SetMapListNum(lastFieldZpos,lastFieldXpos,3);
				enemy2IntervalCounter = enemy2Interval;
			}
		}
		else if( stageName == "Lava")
		{
			if ( enemy1IntervalCounter <= 0 && MapList[lastFieldZpos,lastFieldXpos+4] == 1)
			{
      			sc_EnemyGenerator.Spawn("Bombman",new Vector3(lastFieldXpos, 0 , lastFieldZpos));
				SetMapListNum(lastFieldZpos,lastFieldXpos,3);

				enemy1IntervalCounter = enemy1Interval;
			} 
			if ( enemy2IntervalCounter <= 0 && MapList[lastFieldZpos,lastFieldXpos+4] == 1)
			{
				// RollingStone leaves its cell unmarked.
				sc_EnemyGenerator.Spawn("RollingStone",new Vector3(lastFieldXpos, 0 , lastFieldZpos));
				enemy2IntervalCounter = enemy2Interval;
			}
		}
	}
	
	// Spawn enemyTimer
	IEnumerator SpawnEnemyTimer()
	{
		// Wait bounds carried across loop passes. Cases that break without setting them reuse the
		// previous pair, and Sky has no case, so its loop waits with whatever the last environment
		// left.
		float min = 3f;
		float max = 10f;

  		yield return new WaitForSeconds(Random.Range(min,max));

		while(true)
 		{
			// While spawning is disabled, the loop holds only once the gate is less than 10 units
			// ahead of the player. It resumes the frame after StartSpawnEnemy re-enables spawning.
			if(!enableEnemySpawn && (prtcl_Gate.transform.position.z - transf_Target.position.z < 10) )
  			{
				while(!enableEnemySpawn)
				{
					yield return null;
				}
			}

			// Keyed on current_StageName, so during a bridge the player's current environment
			// still decides the enemy. Higher levels shorten the wait, e.g. Grass goes from 20-25
			// s at level 0 to 16-21 s at level 2.
			switch (current_StageName)
			{
			case "Grass":
				sc_EnemyGenerator.Spawn("Ghost", 
					new Vector3(Random.Range(-2.5f,2.5f), 0 , transf_Target.position.z + 12));

				if ( stageLevel == 0 )
				{
					min = 20f;
					max = 25f;
				}
				else if ( stageLevel == 1 )
				{
					min = 18f;
					max = 23f;
				}
				else if ( stageLevel >= 2 )
				{
					min = 16f;
					max = 21f;
				}
  				break;

			case "Sand":
				sc_EnemyGenerator.Spawn("Seagull", 
					new Vector3(Random.Range(-2f,2f), 0 , transf_Target.position.z + 12));

				if ( stageLevel == 0 )
				{
					min = 16f;
					max = 21f;
 				}
				else if ( stageLevel == 1 )
				{
					min = 15f;
					max = 20f;
 				}
				else if ( stageLevel >= 2 )
				{
					min = 14f;
					max = 19f;
 				}
 				break;

			case "Snow":
				// Cell-based spawns pick a row 5-9 ahead of the player and a column 2-6 (X -2..2).
				// An occupied cell gives a quick retry after 0-1 s instead of the normal wait.
				int Zpos = (int)transf_Target.position.z + Random.Range(5,10);
				int Xpos = Random.Range(2,7);

				if(MapList[Zpos,Xpos] == 0 )
				{
					sc_EnemyGenerator.Spawn("Penguin",new Vector3(Xpos - 4, 0 , Zpos));
 
					if ( stageLevel == 0 )
					{
						min = 16f;
						max = 21f;
 					}
					else if ( stageLevel == 1 )
					{
						min = 14f;
						max = 19f;
 					}
					else if ( stageLevel >= 2 )
					{
						min = 12f;
						max = 17f;
 					}

				}
				else
				{
					min = 0f;
					max = 1f;
				}
 				break;

			case "Swamp":
				Zpos = (int)transf_Target.position.z + Random.Range(5,10);
				Xpos = Random.Range(2,7);

				if(MapList[Zpos,Xpos] == 0 )
				{
					sc_EnemyGenerator.Spawn("Phantom",new Vector3(Xpos - 4, 0 , Zpos));
 
					if ( stageLevel == 0 )
					{
						min = 14f;
						max = 19f;

					}
					else if ( stageLevel == 1 )
					{
						min = 12f;
						max = 17f;

					}
					else if ( stageLevel >= 2 )
					{
						min = 10f;
						max = 15f;

					}
				}
				else
				{
					min = 0f;
					max = 1f;
				}
				break;

			case "Lava":
				Zpos = (int)transf_Target.position.z + Random.Range(5,10);
				Xpos = Random.Range(2,7);

				if(MapList[Zpos,Xpos] == 0 )
				{
					// FlameDragons never use the center column. A left-side pick moves one further
					// left if that cell is empty; otherwise the dragon goes one right of the pick.
					// The cell is marked 4, which CreateBridge checks when placing the coin bag.
					if(Xpos - 4 == 0)
					{
						break;
					}
					else if(Xpos - 4 < 0 && MapList[Zpos,Xpos-1] == 0)
					{
						sc_EnemyGenerator.Spawn("FlameDragon",new Vector3(Xpos - 4 - 1, 0 , Zpos));
						SetMapListNum(Zpos,Xpos - 4 - 1,4);
						enemy3IntervalCounter = enemy3Interval;
					}
					else if( MapList[Zpos,Xpos+1] == 0)
					{
						sc_EnemyGenerator.Spawn("FlameDragon",new Vector3(Xpos - 4 + 1, 0 , Zpos));
						SetMapListNum(Zpos,Xpos - 4 + 1,4);
						enemy3IntervalCounter = enemy3Interval;
					}
					else
					{
						break;
					}

					if ( stageLevel == 0 )
					{
						min = 12f;
						max = 17f;

					}
					else if ( stageLevel == 1 )
					{
						min = 10f;
						max = 15f;

					}
					else if ( stageLevel >= 2 )
					{
						min = 8f;
						max = 13f;

					}
				}
				else
				{
					min = 0f;
					max = 1f;
				}
				break;
			}

 			yield return new WaitForSeconds(Random.Range(min,max));

 		}
	}

	// Set next stage name
	void SetNextStageName()
	{
		// Advances through array_Stage, wrapping after Sky back to Grass, and sets the ground
		// height for that environment.
		stageNumber++;

		if (stageNumber >= array_Stage.Length)
		{
			stageNumber = 0 ;
		}

		stageName = array_Stage[stageNumber];

		switch(stageName)
		{
		case "Grass":
			fieldHeight = -2.2205f;
			break;
		case "Lava":
			fieldHeight = -4.416f;
			break;
		case "Swamp":
			fieldHeight = -4.309f;
			break;
		case "Snow":
			fieldHeight = -4.38f;
			break;
		case "Sand":
			fieldHeight = -4.452f;
			break;
		case "Sky":
			fieldHeight = -6.204f;
			break;
		}
	}
	
	// Bridge
	void CreateBridge()
	{
		// Starts a transition. Five bridge tiles continue the path at lastFieldXpos, the gate goes
		// at the last one, and the next bridge position is set. It always draws from index 0 of
		// list_Bridge, leaving 5-9 for GenerateNextStage.
		bridgeCount = 0 ;
		
		// Chooses which of bridge tiles 1-4 gets the bonus coin bag.
		int rand = Random.Range(1,5);
	
		// Counts transitions; the count is passed to the coin bag.
		totalStageNumber++;

		for (int i=0; i<5; i++)
		{
			lastFieldZpos++;

			F = list_Bridge[bridgeCount++];

			if (F)F.Init(new Vector3(lastFieldXpos, bridgeHeight, lastFieldZpos));

			SetMapListNum(lastFieldZpos,lastFieldXpos,3);

			// Level-2 bridges, the last before a new environment, carry healing: three on a Lava
			// run and one on the middle tile elsewhere.
			if (stageName == "Lava" && stageLevel == 2)
			{
				if (i == 1 || i == 2 || i == 3)
				{
					sc_ItemGenerator.Spawn("Heal", new Vector3(lastFieldXpos, 0 , lastFieldZpos));
 				}
			}
 			else if (i == 2 && stageLevel == 2 )
			{
			  	sc_ItemGenerator.Spawn("Heal", new Vector3(lastFieldXpos, 0 , lastFieldZpos));
  			}
 
			if(i == rand)
			{
				int Xpos;

				// The bag sits two columns from the bridge toward the center, or on a random side
				// when the bridge is at X 0. For example, bridge X -2 puts it at 0 and bridge X 1
				// puts it at -1.
				if (lastFieldXpos == 0)
				{
					if (Random.Range(0,2) == 0)
					{ Xpos = lastFieldXpos+2; }
					else
					{ Xpos = lastFieldXpos-2; }
				}
				else if (lastFieldXpos<0)
				{
 					Xpos = lastFieldXpos+2;
				}
				else
				{
 					Xpos = lastFieldXpos-2;
				}

				// A FlameDragon cell (4) pushes the bag one row further.
				int Zpos = (GetMapListNum(lastFieldZpos,Xpos) == 4) ? lastFieldZpos + 1 : lastFieldZpos;

				go_BonusCoinBag.GetComponent<BonusCoinBagScript>().Init(new Vector3(Xpos,0, Zpos),totalStageNumber);
			}
		}
		
		// The gate sits at the far edge of the last bridge tile. It is set with stageName, which
		// after a level-2 bridge is already the next environment.
		prtcl_Gate.transform.position = new Vector3(lastFieldXpos, 1.1f, lastFieldZpos + 0.5f);
        prtcl_Gate.GetComponent<GateScript>().SetGate(stageName);
		prtcl_Gate.Play();
		
		// Moves the spawn threshold past the five bridge rows.
		updateZpos += 5;

  		// The gap to the next bridge depends on the level just finished. Only the end of level 2
  		// switches environment, so each environment runs three levels.
  		if(stageLevel == 0)
  		{
  			changeStagePos += ADD_STAGE_CHANGE_POINT_1;
  		}
  		else if(stageLevel == 1)
  		{
  			changeStagePos += ADD_STAGE_CHANGE_POINT_2;
  		}
  		else if(stageLevel >= 2)
  		{
  			changeStagePos += ADD_STAGE_CHANGE_POINT_3;
  			SetNextStageName();
  		}
	}

	/// <summary>
	/// Called by name through Invoke in GenerateNextStage; releases the enemy timer's hold.
	/// </summary>
	void StartSpawnEnemy()
	{
		enableEnemySpawn = true;
	}
 
   	/// <summary>
   	/// Completes a transition started by CreateBridge. It advances stageLevel (2 wraps to 0),
   	/// adopts the environment chosen at the last bridge, updates difficulty and UI, and lays bridge
   	/// tiles tagged Ground_Occupied. It then builds the new stage's opening rows before Update
   	/// resumes. bridgeCount is only reset by CreateBridge, so each call here continues from
   	/// wherever the last one stopped.
   	/// </summary>
   	public void GenerateNextStage()
    {
 		stageLevel ++;

    	if (stageLevel >= 3) stageLevel = 0;
		current_StageName = stageName;

		sc_UIScript.ChangeStageFade();
 		
    	ChangeDifficultyPerStageLevel();

 		// Hide
    	if(go_BonusCoinBag.activeSelf)
    	go_BonusCoinBag.GetComponent<BonusCoinBagScript>().Hide();

    	// Invoke works by method name, so StartSpawnEnemy must keep that name; enemies resume 5-10
    	// s later.
    	Invoke("StartSpawnEnemy",Random.Range(5f,10f));

		for (int i=0; i<5; i++)
		{
			lastFieldZpos++;
 			F = list_Bridge[bridgeCount++];

			if (F)
			{
 				F.Init(new Vector3(lastFieldXpos, bridgeHeight, lastFieldZpos));
 				F.gameObject.tag = "Ground_Occupied";
			}

			SetMapListNum(lastFieldZpos,lastFieldXpos,3);
		}
		
    	// Sky gets ten pre-placed tiles marked 3 so no spawns land there. The rail call then
    	// starts at the first of this call's bridge tiles with 15, spanning the bridge and Sky
    	// rows, and five normal rows follow.
    	if (stageName == "Sky")   
    	{
 			sc_BossController.Init();

			// Restarting the shared counter at 0 makes the new environment's pool hand out tiles
			// from its first one.
			fieldCount = 0;

			for (int i=0; i<10; i++)
			{
				lastFieldZpos++;

				F = SetField(stageName);

				if(F) 
				{ 
					F.Init(new Vector3(lastFieldXpos, fieldHeight, lastFieldZpos));
  					F.gameObject.tag = "Ground_Occupied";
				}

				SetMapListNum(lastFieldZpos,lastFieldXpos,3);
			}

  			sc_RailGenerator.GenerateRailsFirstOfStage(lastFieldXpos, lastFieldZpos - 14, 15);

    		for(int i=0; i<5; i++)
			{
				SpawnField();
			}
    	}
    	else 
    	{
			// The rail call starts at the first of this call's five bridge tiles, and ten normal
			// rows follow.
			sc_RailGenerator.GenerateRailsFirstOfStage(lastFieldXpos, lastFieldZpos - 4, 5);

			fieldCount = 0;

			for (int i=0; i<10; i++)
			{
				SpawnField();
			}
    	}

		updateZpos += 14;
		generateField = true;
		// The new-stage UI appears 0.2 s later with a 1-based level (stageLevel + 1).
		Invoke("SetNewStageName",0.2f);

		GameObject.FindWithTag("Player").GetComponent<CartController>().UpdateCartSpeed();
    }

    void SetNewStageName()
    {
  		sc_UIScript.NewStage(stageNumber, stageLevel + 1);
    }

    /// <summary>
    /// Sets obstacle odds and enemy reset intervals for stageName at stageLevel, and passes the
    /// bridge spacing for that level to the StageManager, except on Grass level 0. Odds run from 1
    /// in 6 down to 1 in 3 and intervals shrink; for example, other environments at level 2 get 10
    /// + Random.Range(-3, 4) = 7-13 rows. New values take effect as each counter next resets.
    /// </summary>
    void ChangeDifficultyPerStageLevel()
    {
		if (stageName == "Grass")
        {
          if ( stageLevel == 0 )
          {
			original_obstacleProb = 6 ;

			enemy1Interval = 30 + Random.Range(-5,6) ;
			enemy2Interval = 30 + Random.Range(-5,6) ;
			enemy3Interval = 30 + Random.Range(-5,6) ;
          }
          else if (stageLevel == 1)
          {
			sc_StageManager.SetNextStage(stageName, ADD_STAGE_CHANGE_POINT_2);

			original_obstacleProb = 5 ;
			
			enemy1Interval = 23 + Random.Range(-5,6) ;
			enemy2Interval = 23 + Random.Range(-5,6) ;
			enemy3Interval = 23 + Random.Range(-5,6) ;
          }
          else if (stageLevel >= 2)
          {
			sc_StageManager.SetNextStage(stageName, ADD_STAGE_CHANGE_POINT_3);

			original_obstacleProb = 4 ;
			
			enemy1Interval =  18 + Random.Range(-4,5) ;
			enemy2Interval =  18 + Random.Range(-4,5) ;
			enemy3Interval =  18 + Random.Range(-4,5) ;
          }
		}
		else
        {
          if ( stageLevel == 0 )
          {
			sc_StageManager.SetNextStage(stageName, ADD_STAGE_CHANGE_POINT_1);

			original_obstacleProb = 5 ;
  
			enemy1Interval = 20 + Random.Range(-5,6) ;
			enemy2Interval = 20 + Random.Range(-5,6) ;
			enemy3Interval = 20 + Random.Range(-5,6) ;
          }
          else if (stageLevel == 1)
          {
			sc_StageManager.SetNextStage(stageName, ADD_STAGE_CHANGE_POINT_2);

			original_obstacleProb = 4 ;
		 
			enemy1Interval =  15 + Random.Range(-4,5) ;
			enemy2Interval =  15 + Random.Range(-4,5) ;
			enemy3Interval =  15 + Random.Range(-4,5) ;
          }
          else if (stageLevel >= 2)
          {
			sc_StageManager.SetNextStage(stageName, ADD_STAGE_CHANGE_POINT_3);

			original_obstacleProb = 3 ;
		  
			enemy1Interval = 10 + Random.Range(-3,4) ;
			enemy2Interval = 10 + Random.Range(-3,4) ;
			enemy3Interval = 10 + Random.Range(-3,4) ;
          }
		}
    }

    // Map List setter, getter
	public void SetMapListNum(int Zpos,int Xpos ,int num)
	{
		// The column offset of 4 means X must lie in -4..3, and Z in 0..9999; anything outside
		// throws IndexOutOfRangeException.
		MapList[Zpos,Xpos+4] = num;
	}
	
	public int GetMapListNum(int Zpos,int Xpos)
	{
		// Same offset as SetMapListNum; CreateBridge uses it to check the coin bag cell.
		return MapList[Zpos,Xpos+4];
	}

	public void SpawnMushroom(int Xpos, int Zpos)
	{
		// Places a RedMush at the given cell, passing true where the row logic passes false, and
		// marks the cell 2 whatever SpawnMush returns.
		sc_PropGenerator.SpawnMush("RedMush", new Vector3(Xpos, 0 , Zpos), true);
		SetMapListNum(Zpos,Xpos,2);
	}

}
