/*
 * Tutorial rail-laying controller that pools 100 straight and 100 curve pieces of type
 * RailScript_Tutorial. It keeps the same ring reuse, the same one-step adjacency test against the
 * head cell and the same curve swap on a turn. Start only builds the pools and lays no track; the
 * head and the starting track come from outside through GenerateRailsFirstOfStage and SetRailPos.
 * When the first touch is over UI, the ray can come from a second touch. Each laid rail calls the
 * tutorial manager's MoveAssistArrow until that call returns false.
 */
using UnityEngine;
using System.Collections.Generic;

public class RailGenerator_Tutorial : MonoBehaviour
{
    /// <summary>
    /// Pool size and the wrap point for both ring indices.
    /// </summary>
    private const int MAX_Rails = 100;

    /// <summary>
    /// Both prefabs must carry RailScript_Tutorial, which Start reads from each instance.
    /// </summary>
    public Object pf_RailSt;
    public Object pf_RailCr;

	public RailCounterScript sc_RailCounterScript;
	AudioManager sc_AudioManager;

    /// <summary>
    /// Filled in Start; railCount_St and railCount_Cr walk these lists as ring buffers.
    /// </summary>
    public List<RailScript_Tutorial> list_RailSt;
    public List<RailScript_Tutorial> list_RailCr;

    public LayerMask railRayHitLayer;

    /// <summary>
    /// Both flags are set from outside; laying needs RAIL_MODE on and RAIL_MODE_CONTROLL off.
    /// </summary>
    [System.NonSerialized]
    public bool RAIL_MODE;
    [System.NonSerialized]
    public bool RAIL_MODE_CONTROLL;

    RailScript_Tutorial R;

    Ray touchRay;

    /// <summary>
    /// Head cell, the last straight piece laid. A tile is accepted only when it is one step from
    /// here in x or z.
    /// </summary>
    int railXpos;
    int railZpos;
    int railCount_St;
    int railCount_Cr;
    /// <summary>
    /// Budget of rails left; UpdateUsableRails overwrites it and each laid rail takes one.
    /// </summary>
    int usableRails = 30;
    /// <summary>
    /// Direction of the last piece: 1 = +z, 2 = -x, 3 = +x, 4 = -z. SetRailPos can set it directly.
    /// </summary>
    int railNumber = 1;

    /// <summary>
    /// Set to false for good once MoveAssistArrow returns false, after which the tutorial manager
    /// is no longer called.
    /// </summary>
    bool moveAssistArrow = true;
    /// <summary>
    /// Public so it can be set from outside; it is called on every laid rail while moveAssistArrow
    /// holds.
    /// </summary>
    public TutorialManager sc_TutorialManager;

    // Use this for initialization
    void Start()
    {
		// Needs an object tagged Audio that carries AudioManager in the scene.
		sc_AudioManager = GameObject.FindWithTag ("Audio").GetComponent<AudioManager> ();

        // Pieces start inactive under this generator and are shown by Init.
        for (int i = 0; i < MAX_Rails; ++i)
        {
            R = ((GameObject)Instantiate(pf_RailSt)).GetComponent<RailScript_Tutorial>();
            R.transform.parent = this.transform;
            R.gameObject.SetActive(false);
            list_RailSt.Add(R);
            
            R = ((GameObject)Instantiate(pf_RailCr)).GetComponent<RailScript_Tutorial>();
            R.transform.parent = this.transform;
            R.gameObject.SetActive(false);
            list_RailCr.Add(R);
        }

        // Refreshes the counter UI with a change of zero; no track is laid here.
        sc_RailCounterScript.UpdateRail_UI(0);
    }

    void Update()
    {
        if(RAIL_MODE && !RAIL_MODE_CONTROLL){
            if (Input.GetMouseButton(0)){
                // If the first touch is over UI, the second touch drives the ray. This lets one
                // finger stay on a UI control while the other lays track; with no second touch,
                // nothing is laid.
                if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.touchCount > 0 ? Input.GetTouch(0).fingerId : -1)) {
					// When the first touch, or the mouse (-1) if there are no touches, is off UI,
					// the ray goes through Input.mousePosition.
					touchRay = Camera.main.ScreenPointToRay(Input.mousePosition);
				} else if (Input.touchCount > 1) {
					touchRay = Camera.main.ScreenPointToRay(Input.GetTouch(1).position);
				} else {
					// Pointer over UI and no second touch: leave this frame without laying
					// anything.
					return;
				}
                RaycastHit hit;
				// Only colliders on railRayHitLayer within 30 units count.
				if (Physics.Raycast (touchRay, out hit, 30, railRayHitLayer)) {
					if(usableRails > 0) {
						if(hit.collider.tag=="Ground_Nothing"){
							// The tile's position cast to int is its cell; the cast truncates
							// toward zero.
							int hitZpos = (int)hit.transform.position.z;
							int hitXpos = (int)hit.transform.position.x;
							
							// Step to +z from the head.
							if(hitZpos == railZpos + 1 && hitXpos == railXpos) {
								
								R = list_RailSt[railCount_St];
								if(R != null){
									R.Init(hitXpos, hitZpos, new Vector3(315,0), Vector3.zero, true, 1);
								}
								
								// If the last piece ran along x (2 or 3), the old head becomes a
								// curve and its straight piece is hidden; if it ran +z, the
								// straight track just goes on.
								switch(railNumber){
								case 2:
									list_RailCr[railCount_Cr].Init(hitXpos, hitZpos - 1, Vector3.zero, Vector3.zero, false, 3);
									// The straight piece at the old head is one slot back in the
									// ring, or at MAX_Rails - 1 (99) when railCount_St has just
									// wrapped to 0.
									list_RailSt[((railCount_St - 1) == -1) ? MAX_Rails - 1 : railCount_St - 1].gameObject.SetActive(false);
									railCount_Cr++;
									break;
									
								case 3:
									list_RailCr[railCount_Cr].Init(hitXpos, hitZpos - 1, new Vector3(0,270), new Vector3(0,270), false, 6);
									list_RailSt[((railCount_St - 1) == -1) ? MAX_Rails - 1 : railCount_St - 1].gameObject.SetActive(false);
                                    railCount_Cr++;
                                    break;
                                    
                                }
                                
                                // Moves the head forward, records direction 1, moves to the next
                                // straight slot, claims the tile and spends a rail.
                                railZpos++;
                                railNumber = 1;
                                railCount_St++;
                                // The tag change keeps later frames with the button held from
                                // laying on this tile again.
                                hit.collider.tag = "Ground_Occupied";
                                usableRails--;
                                sc_RailCounterScript.UpdateRail_UI(-1);
                                sc_AudioManager.PlaySE("LayRail");
                                
                                if(moveAssistArrow){
									moveAssistArrow = sc_TutorialManager.MoveAssistArrow();
                                }

                            } else if (hitXpos == railXpos - 1 && hitZpos == railZpos) {

                                // Step to -x. Example: head (3, 5) after a +z move (railNumber 1)
                                // and tile (2, 5) give a type 2 straight at (2, 5) and a type 5
                                // curve at (3, 5), and hide the old straight piece at (3, 5). The
                                // head becomes (2, 5) with railNumber 2.
                                R = list_RailSt[railCount_St];
                                if(R != null){
                                    R.Init(hitXpos, hitZpos, new Vector3(45,90,0), new Vector3(0,90), true, 2);
                                }
                                
                                switch(railNumber){
                                case 1:
                                    list_RailCr[railCount_Cr].Init(hitXpos+1, hitZpos, new Vector3(0,180), new Vector3(0,180), false, 5);
                                    list_RailSt[((railCount_St - 1) == -1) ? MAX_Rails - 1 : railCount_St - 1].gameObject.SetActive(false);
                                    railCount_Cr++;
                                    break;
                                    
                                case 4:
                                    list_RailCr[railCount_Cr].Init(hitXpos+1, hitZpos, new Vector3(0,270), new Vector3(0,270), false, 6);
                                    list_RailSt[((railCount_St - 1) == -1) ? MAX_Rails - 1 : railCount_St - 1].gameObject.SetActive(false);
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

								if(moveAssistArrow){
									moveAssistArrow = sc_TutorialManager.MoveAssistArrow();
								}
                                
                            } else if (hitXpos == railXpos + 1 && hitZpos == railZpos) {

                                // Step to +x; on a turn the curve goes at hitXpos - 1, the old
                                // head.
                                R = list_RailSt[railCount_St];
                                if(R != null){
                                    R.Init(hitXpos, hitZpos, new Vector3(315,90,0), new Vector3(0,90,0), true, 2);
                                }
                                
                                switch(railNumber){
                                case 1:
                                    list_RailCr[railCount_Cr].Init(hitXpos-1, hitZpos, new Vector3(0,90), new Vector3(0,90), false, 4);
                                    list_RailSt[((railCount_St - 1) == -1) ? MAX_Rails - 1 : railCount_St - 1].gameObject.SetActive(false);
                                    railCount_Cr++;
                                    break;
                                    
                                case 4:
                                    list_RailCr[railCount_Cr].Init(hitXpos-1, hitZpos, new Vector3(0 ,0, 0), new Vector3(0,0,0), false, 3);
                                    list_RailSt[((railCount_St - 1) == -1) ? MAX_Rails - 1 : railCount_St - 1].gameObject.SetActive(false);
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

								if(moveAssistArrow){
									moveAssistArrow = sc_TutorialManager.MoveAssistArrow();
								}
                                
                            } else if (hitZpos == railZpos - 1 && hitXpos == railXpos) {

                                // Step to -z; a turn from 2 or 3 puts the curve at hitZpos + 1.
                                R = list_RailSt[railCount_St];
                                if(R != null){
                                    R.Init(hitXpos, hitZpos, new Vector3(45,0,0), new Vector3(0,0,0), true, 1);
                                }
                                
                                switch(railNumber){
                                case 2:
                                    list_RailCr[railCount_Cr].Init(hitXpos, hitZpos+1, new Vector3(0,90), new Vector3(0,90), false, 4);
                                    list_RailSt[((railCount_St - 1) == -1) ? MAX_Rails - 1 : railCount_St - 1].gameObject.SetActive(false);
                                    railCount_Cr++;
                                    break;
                                    
                                case 3:
                                    list_RailCr[railCount_Cr].Init(hitXpos, hitZpos+1, new Vector3(0,180), new Vector3(0,180), false, 5);
                                    list_RailSt[((railCount_St - 1) == -1) ? MAX_Rails - 1 : railCount_St - 1].gameObject.SetActive(false);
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
                                
                                if(moveAssistArrow){
									moveAssistArrow = sc_TutorialManager.MoveAssistArrow();
                                }
                                
                            }
                            
                            // Both indices are wrapped after any branch, whether or not a rail was
                            // laid this frame.
                            if(railCount_St >= MAX_Rails){
                                railCount_St = 0;
                                
                            }
                            
                            if(railCount_Cr >= MAX_Rails){
                                railCount_Cr = 0;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets the budget directly; the counter UI is not updated here.
    /// </summary>
    public void UpdateUsableRails(int count){
        usableRails = count;
    }

    /// <summary>
    /// Lays count flat straight pieces along +z from (xPos, zPos) and leaves the head on the last
    /// one. Example: (0, 0, 4) fills z 0 to 3 and sets the head to (0, 3). railNumber is not
    /// changed here; SetRailPos sets it together with the head.
    /// </summary>
    public void GenerateRailsFirstOfStage(int xPos, int zPos, int count){
        for(int i = 0; i < count; ++i){
            list_RailSt[railCount_St++].Init(railXpos = xPos, railZpos = zPos + i, Vector3.zero, Vector3.zero, false, 1);
            
            if(railCount_St >= MAX_Rails){
                railCount_St = 0;
            }
        }
    }

    /// <summary>
    /// Moves the head to (xPos, zPos) and sets the last direction without placing a piece. The next
    /// laid rail continues from there, and railNum decides whether it gets a curve.
    /// </summary>
    public void SetRailPos(int xPos, int zPos, int railNum){
        railXpos = xPos;
        railZpos = zPos;
        railNumber = railNum;
    }
}
