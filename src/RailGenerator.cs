/*
 * Lets the player lay track by dragging across ground tiles, drawing from fixed pools of straight
 * and curved rail pieces that Start creates inactive and that are then reused in ring order. While
 * the button is held, Update raycasts from the pointer every frame and accepts a tile only when it
 * sits one step from the head cell (railXpos, railZpos). On an accepted tile it drops a straight
 * piece there, and when the step's direction differs from railNumber it replaces the straight
 * piece at the old head with a curve. Each laid rail spends one of usableRails, tags the tile as
 * occupied and updates the counter UI. UpdateUsableRails and GenerateRailsFirstOfStage reset the
 * budget and the head for a new stage.
 */
using UnityEngine;
using System.Collections.Generic;

public class RailGenerator : MonoBehaviour
{
    /// <summary>
    /// Size of each pool and the wrap point of both ring indices, so laying more than this many
    /// pieces reuses the oldest ones.
    /// </summary>
    private const int MAX_Rails = 50;

    /// <summary>
    /// Start casts each instance to GameObject and reads RailScript from it, so both prefabs must
    /// carry that component.
    /// </summary>
    public Object pf_RailSt;
    public Object pf_RailCr;

	public RailCounterScript sc_RailCounterScript;
	AudioManager sc_AudioManager;

    /// <summary>
    /// Filled by Start; railCount_St and railCount_Cr index into these lists as ring buffers.
    /// </summary>
    public List<RailScript> list_RailSt;
    public List<RailScript> list_RailCr;

    public LayerMask railRayHitLayer;

    /// <summary>
    /// Laying only happens while RAIL_MODE is true and RAIL_MODE_CONTROLL is false; both are set
    /// from outside.
    /// </summary>
    [System.NonSerialized]
    public bool RAIL_MODE;
    [System.NonSerialized]
    public bool RAIL_MODE_CONTROLL;

    RailScript R;

    Ray touchRay;

    /// <summary>
    /// Grid cell of the head, the last straight piece laid; only tiles one step away from it in x
    /// or z are accepted.
    /// </summary>
    int railXpos;
    int railZpos;
    /// <summary>
    /// Next pool slot to use in each list, wrapped back to 0 at MAX_Rails.
    /// </summary>
    int railCount_St;
    int railCount_Cr;
    /// <summary>
    /// Remaining rails the player may lay; each laid piece takes one.
    /// </summary>
    int usableRails = 30;
    /// <summary>
    /// Direction of the last laid piece: 1 = +z, 2 = -x, 3 = +x, 4 = -z. Comparing it with the new
    /// step decides whether a curve is needed.
    /// </summary>
    int railNumber = 1;

    GameObject railObstacleObj;
    int railMatNum;
    float startRailModeTimer;

    bool moveAssistArrow = true;
    bool isTutorial;

    TutorialManager sc_TutorialManager;

    // Use this for initialization
    void Start()
    {
		// Needs an object tagged Audio that carries AudioManager, or Start stops here before the
		// pools are built.
		sc_AudioManager = GameObject.FindWithTag ("Audio").GetComponent<AudioManager> ();

        // Each piece is parented to this generator and stays inactive until Init places and
        // activates it.
        for (int i = 0; i < MAX_Rails; ++i)
        {
            R = ((GameObject)Instantiate(pf_RailSt)).GetComponent<RailScript>();
            R.transform.parent = this.transform;
            R.gameObject.SetActive(false);
            list_RailSt.Add(R);

            R = ((GameObject)Instantiate(pf_RailCr)).GetComponent<RailScript>();
            R.transform.parent = this.transform;
            R.gameObject.SetActive(false);
            list_RailCr.Add(R);
        }

        // Pushes an initial counter refresh with a change of zero.
        sc_RailCounterScript.UpdateRail_UI(0);

        // Lays the starting track at x = 0, z = -4 through 0, with no fall animation, leaving
        // railCount_St at 5. It ends at cell (0, 0), which matches the default head and railNumber
        // 1, so the first drag continues from there.
        for (int i = 0; i < 5; ++i)
        {
            list_RailSt[railCount_St++].Init(0, i-4, Vector3.zero, Vector3.zero, false, 1);
        }
    }

    void Update()
    {
        // This runs every frame while the button is held, so a drag lays one rail each time the
        // pointer reaches the cell next to the head; the tag change below stops the same tile from
        // being laid twice.
        if(RAIL_MODE && !RAIL_MODE_CONTROLL){

            if (Input.GetMouseButton(0)){

                touchRay = Camera.main.ScreenPointToRay(Input.mousePosition);

                RaycastHit hit;

                // Rays reach 30 units and only hit colliders on railRayHitLayer.
                if (Physics.Raycast (touchRay, out hit, 30, railRayHitLayer)) {
					
					if (usableRails > 0) {

						if (hit.collider.tag == "Ground_Nothing") {
							
							// The tile's own position, truncated to int, gives its grid cell, so
							// it does not matter where on the tile the ray landed.
							int hitZpos = (int)hit.transform.position.z;
							int hitXpos = (int)hit.transform.position.x;

							// Step to +z. The straight piece starts tilted and animates back to
							// flat.
							if (hitZpos == railZpos + 1 && hitXpos == railXpos) {
								
								R = list_RailSt [railCount_St];
								if (R != null) {
									R.Init (hitXpos, hitZpos, new Vector3 (315, 0), Vector3.zero, true, 1);
								}
								
								// Turning in from -x (2) or +x (3) puts a curve on the old head
								// cell, one step back in z, and hides the straight piece laid
								// there before. Going on in the same direction matches no case and
								// leaves the old straight piece in place.
								switch (railNumber) {
								case 2:
									list_RailCr [railCount_Cr].Init (hitXpos, hitZpos - 1, Vector3.zero, Vector3.zero, false, 3);
									// The previous straight piece is at railCount_St - 1, or at
									// MAX_Rails - 1 when railCount_St has just wrapped to 0. For
									// example, after the 50th piece railCount_St is 0, so index 49
									// is hidden.
									list_RailSt [((railCount_St - 1) == -1) ? MAX_Rails - 1 : railCount_St - 1].gameObject.SetActive (false);
									railCount_Cr++;
									break;
									
								case 3:
									list_RailCr [railCount_Cr].Init (hitXpos, hitZpos - 1, new Vector3 (0, 270), new Vector3 (0, 270), false, 6);
									list_RailSt [((railCount_St - 1) == -1) ? MAX_Rails - 1 : railCount_St - 1].gameObject.SetActive (false);
                                    railCount_Cr++;
                                    break;
                                    
                                }
                                
                                // Moves the head onto the new tile, records the direction and
                                // moves on to the next straight slot.
                                railZpos++;
                                railNumber = 1;
                                railCount_St++;
                                // Marks the tile so that later raycasts reject it.
                                hit.collider.tag = "Ground_Occupied";
                                usableRails--;
                                sc_RailCounterScript.UpdateRail_UI(-1);
                                sc_AudioManager.PlaySE("LayRail");

                                // Once MoveAssistArrow returns false, the tutorial manager is no
                                // longer called.
                                if (isTutorial && moveAssistArrow) {
									moveAssistArrow = sc_TutorialManager.MoveAssistArrow();
                                }

                            } else if (hitXpos == railXpos - 1 && hitZpos == railZpos) {

                                // Step to -x. Example: head (0, 0) with railNumber 1 and the
                                // pointer on (-1, 0) gives a type 2 straight at (-1, 0) and,
                                // through case 1, a type 5 curve at (0, 0) in place of the
                                // straight piece there. The head becomes (-1, 0) with railNumber
                                // 2.
                                R = list_RailSt [railCount_St];
                                if (R != null) {
                                    R.Init (hitXpos, hitZpos, new Vector3 (45, 90, 0), new Vector3 (0, 90), true, 2);
                                }
                                
                                // Turning in from +z (1) or -z (4); the curve goes at hitXpos + 1,
                                // the old head.
                                switch (railNumber) {
                                case 1:
                                    list_RailCr [railCount_Cr].Init (hitXpos + 1, hitZpos, new Vector3 (0, 180), new Vector3 (0, 180), false, 5);
                                    list_RailSt [((railCount_St - 1) == -1) ? MAX_Rails - 1 : railCount_St - 1].gameObject.SetActive (false);
                                    railCount_Cr++;
                                    break;
                                    
                                case 4:
                                    list_RailCr [railCount_Cr].Init (hitXpos + 1, hitZpos, new Vector3 (0, 270), new Vector3 (0, 270), false, 6);
                                    list_RailSt [((railCount_St - 1) == -1) ? MAX_Rails - 1 : railCount_St - 1].gameObject.SetActive (false);
                                    railCount_Cr++;
                                    break;
                                    
                                }
                                
                                railXpos--;
                                railNumber = 2;
                                railCount_St++;
                                hit.collider.tag = "Ground_Occupied";
                                usableRails--;
                                sc_RailCounterScript.UpdateRail_UI(-1);
								sc_AudioManager.PlaySE("LayRail");

                                if (isTutorial && moveAssistArrow) {
									moveAssistArrow = sc_TutorialManager.MoveAssistArrow();
                                }

                            } else if (hitXpos == railXpos + 1 && hitZpos == railZpos) {

                                // Step to +x, the mirror of the -x branch; on a turn the curve
                                // goes at hitXpos - 1.
                                R = list_RailSt [railCount_St];
                                if (R != null) {
                                    R.Init (hitXpos, hitZpos, new Vector3 (315, 90, 0), new Vector3 (0, 90, 0), true, 2);
                                }
                                
                                switch (railNumber) {
                                case 1:
                                    list_RailCr [railCount_Cr].Init (hitXpos - 1, hitZpos, new Vector3 (0, 90), new Vector3 (0, 90), false, 4);
                                    list_RailSt [((railCount_St - 1) == -1) ? MAX_Rails - 1 : railCount_St - 1].gameObject.SetActive (false);
                                    railCount_Cr++;
                                    break;
                                    
                                case 4:
                                    list_RailCr [railCount_Cr].Init (hitXpos - 1, hitZpos, new Vector3 (0, 0, 0), new Vector3 (0, 0, 0), false, 3);
                                    list_RailSt [((railCount_St - 1) == -1) ? MAX_Rails - 1 : railCount_St - 1].gameObject.SetActive (false);
                                    railCount_Cr++;
                                    break;
                                    
                                }
                                
                                railXpos++;
                                railNumber = 3;
                                railCount_St++;
                                hit.collider.tag = "Ground_Occupied";
                                usableRails--;
                                sc_RailCounterScript.UpdateRail_UI(-1);
                                sc_AudioManager.PlaySE("LayRail");

                                if (isTutorial && moveAssistArrow) {
									moveAssistArrow = sc_TutorialManager.MoveAssistArrow();
                                }
                                
                            } else if (hitZpos == railZpos - 1 && hitXpos == railXpos) {

                                // Step to -z; turning in from -x (2) or +x (3) puts the curve at
                                // hitZpos + 1.
                                R = list_RailSt [railCount_St];
                                if (R != null) {
                                    R.Init (hitXpos, hitZpos, new Vector3 (45, 0, 0), new Vector3 (0, 0, 0), true, 1);
                                }
                                
                                switch (railNumber) {
                                case 2:
                                    list_RailCr [railCount_Cr].Init (hitXpos, hitZpos + 1, new Vector3 (0, 90), new Vector3 (0, 90), false, 4);
                                    list_RailSt [((railCount_St - 1) == -1) ? MAX_Rails - 1 : railCount_St - 1].gameObject.SetActive (false);
                                    railCount_Cr++;
                                    break;
                                    
                                case 3:
                                    list_RailCr [railCount_Cr].Init (hitXpos, hitZpos + 1, new Vector3 (0, 180), new Vector3 (0, 180), false, 5);
                                    list_RailSt [((railCount_St - 1) == -1) ? MAX_Rails - 1 : railCount_St - 1].gameObject.SetActive (false);
                                    railCount_Cr++;
                                    break;
                                }
                                
                                railZpos--;
                                railNumber = 4;
                                railCount_St++;
                                hit.collider.tag = "Ground_Occupied";
                                usableRails--;
                                sc_RailCounterScript.UpdateRail_UI(-1);
                                sc_AudioManager.PlaySE("LayRail");

                                if (isTutorial && moveAssistArrow) {
									moveAssistArrow = sc_TutorialManager.MoveAssistArrow();
                                }
                                
                            }
                            
                            // Both indices are wrapped after any branch; railCount_Cr only grows
                            // when a curve was placed.
                            if (railCount_St >= MAX_Rails) {
                                railCount_St = 0;
                                
                            }
                            
                            if (railCount_Cr >= MAX_Rails) {
                                railCount_Cr = 0;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Overwrites the remaining budget without touching the counter UI.
    /// </summary>
    public void UpdateUsableRails(int count) {
        usableRails = count;
    }

    /// <summary>
    /// Lays count flat straight pieces at x = xPos from z = zPos upward, moving the head with each
    /// one. Example: (2, 10, 3) fills z 10, 11 and 12 and leaves the head at (2, 12); with count 0
    /// nothing changes. railNumber, usableRails and the UI are left as they were.
    /// </summary>
    public void GenerateRailsFirstOfStage(int xPos, int zPos, int count) {
        for (int i = 0; i < count; ++i) {
            list_RailSt[railCount_St++].Init(railXpos = xPos, railZpos = zPos + i, Vector3.zero, Vector3.zero, false, 1);
            
            if (railCount_St >= MAX_Rails) {
                railCount_St = 0;
            }
        }
    }
}
