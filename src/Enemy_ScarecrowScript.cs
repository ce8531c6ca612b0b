/*
 * Drives a scarecrow enemy that steps one grid cell at a time toward the player and attacks when
 * close. Init sets up references, position and state, then starts the Move coroutine. Every 1.2
 * seconds that coroutine either retires the enemy, triggers an attack, or picks a neighbouring
 * cell whose map value is 1 and calls a Move* method. Each Move* writes 1 to the cell it leaves
 * and 3 to the one it enters in the shared MapGenerator grid, and Death writes 1 back. Update
 * counts attackInterval down, and that value gates both attacks and steps.
 */
using UnityEngine;
using System.Collections;

public class Enemy_ScarecrowScript : MonoBehaviour {
    private Transform transf_Enemy_Scarecrow;
    private Transform transf_Target;
    private Animator anim_Enemy_Scarecrow;
    private ParticleSystem prtcl_Damage;
    private ParticleSystem prtcl_Death;
    private ParticleSystem prtcl_Death_Main;
    private MapGenerator sc_MapGenerator;
    private HPbarScript sc_HPbarScript;  // 敵に付加するHPバー
    /// <summary>
    /// Grid indices of the occupied cell. Move* advance them and Death clears the map cell they
    /// point to.
    /// </summary>
    private int currentXpos;
    private int currentZpos;
    private float lifePoint;
    /// <summary>
    /// Seconds left before the next attack or step. It starts at 0, and the coroutine's first pass
    /// runs inside Init before Update has lowered it, so that pass neither attacks nor steps.
    /// </summary>
    private float attackInterval;
    private bool firstDamaged;
    private bool isDead;

    public void Init(Vector3 pos, float life) {
        transf_Enemy_Scarecrow = GetComponent<Transform>();
        transf_Target = GameObject.FindWithTag("Player").GetComponent<Transform>();
        anim_Enemy_Scarecrow = transf_Enemy_Scarecrow.GetComponent<Animator>();
        prtcl_Damage = GameObject.FindWithTag("Prtcl_Damage").GetComponent<ParticleSystem>();
        prtcl_Death = GameObject.Find("Prtcl_Death").GetComponent<ParticleSystem>();
        prtcl_Death_Main = GameObject.Find("Prtcl_Death_Main").GetComponent<ParticleSystem>();
        sc_MapGenerator = GameObject.Find("MapGenerator").GetComponent<MapGenerator>();
        transf_Enemy_Scarecrow.position = new Vector3(pos.x, 0.046f, pos.z);
        currentXpos = Mathf.RoundToInt(pos.x);
        currentZpos = Mathf.RoundToInt(pos.z);
        // Rebind resets the Animator, so a reactivated scarecrow starts from its default animation
        // state.
        anim_Enemy_Scarecrow.Rebind();
        lifePoint = life;
        attackInterval = 0.0f;
        firstDamaged = true;
        isDead = false;
        transf_Enemy_Scarecrow.gameObject.SetActive(true);
        StartCoroutine("Move");
    }

    void Update() {
        attackInterval -= Time.deltaTime;
    }

    private IEnumerator Move() {
        while(true){
            // A scarecrow more than 5 units behind the player in z is retired, and the coroutine
            // ends.
            if(transf_Target.position.z - transf_Enemy_Scarecrow.position.z > 5.0f) {
                Death();
                yield break;
            }
            // An attack fires when the cooldown has expired and the player is within 1.5 units,
            // and it sets the cooldown to 3. The passes 1.2 and 2.4 seconds later still see a
            // positive value and do nothing; the pass 3.6 seconds later can act again.
            if(attackInterval < 0.0f && Vector3.Distance(transf_Target.position, transf_Enemy_Scarecrow.position) < 1.5f) {
                // Looking at a point at the scarecrow's own height keeps the turn flat on the
                // ground plane.
                transf_Enemy_Scarecrow.LookAt(new Vector3(transf_Target.position.x, transf_Enemy_Scarecrow.position.y, transf_Target.position.z));
                anim_Enemy_Scarecrow.SetTrigger("Attack_t");
                attackInterval = 3.0f;
            }
            else if(attackInterval < 0.0f) {
                // Gaps are rounded to whole cells before being compared. Example: scarecrow at x
                // 3, z 10 and player at x 5, z 4 give Zdis 6 and Xdis 2, so the z branch runs and,
                // with the player behind, a step to z 9 is tried first.
                int Zdis = Mathf.Abs(Mathf.RoundToInt(transf_Target.position.z - transf_Enemy_Scarecrow.position.z));
                int Xdis = Mathf.Abs(Mathf.RoundToInt(transf_Target.position.x - transf_Enemy_Scarecrow.position.x));
                // Grid indices are re-read from the transform on every pass before the neighbours
                // are checked.
                currentXpos = Mathf.RoundToInt(transf_Enemy_Scarecrow.position.x);
                currentZpos = Mathf.RoundToInt(transf_Enemy_Scarecrow.position.z);

                // The larger gap decides the axis. Along it, the direct step toward the player is
                // tried first, then sideways steps with the player's side first, and a step away
                // from the player last.
                if(Zdis > Xdis) {      // 目的地が縦のとき
                    if(transf_Enemy_Scarecrow.position.z > transf_Target.position.z) {     // 目的地が後方のとき
                        if(sc_MapGenerator.GetMapListNum(currentZpos - 1, currentXpos) == 1) {    // すぐ後ろに道があるとき
                            MoveDown();
                        }
                        else if(transf_Enemy_Scarecrow.position.x > transf_Target.position.x) {    // 目的地が左のとき
                            if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1) {
                                MoveLeft();
                            }
                            else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1) {
                                MoveRight();
                            }
                            else if(sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos) == 1) {
                                MoveUp();
                            }
                        }
                        else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1) {
                            MoveRight();
                        }
                        else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1) {
                            MoveLeft();
                        }
                        else if(sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos) == 1) {
                            MoveUp();
                        }
                    }
                    else {                                              // 目的地が前方のとき
                        if(sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos) == 1) {  // すぐ前に道があるとき
                            MoveUp();
                        }
                        else if(transf_Enemy_Scarecrow.position.x > transf_Target.position.x) {     // 目的地が左のとき
                            if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1) {
                                MoveLeft();
                            }
                            else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1) {
                                MoveRight();
                            }
                            else if(sc_MapGenerator.GetMapListNum(currentZpos - 1, currentXpos) == 1) {
                                MoveDown();
                            }
                        }
                        else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1) {
                            MoveRight();
                        }
                        else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1) {
                            MoveLeft();
                        }
                        else if(sc_MapGenerator.GetMapListNum(currentZpos - 1, currentXpos) == 1) {
                            MoveDown();
                        }
                    }
                }
                else if(Zdis < Xdis) {     // 目的地が横のとき
                    if(transf_Enemy_Scarecrow.position.x > transf_Target.position.x) {     // 目的地が左のとき
                        if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1) {    // すぐ左に道があるとき
                            MoveLeft();
                        }
                        else if(transf_Enemy_Scarecrow.position.z > transf_Target.position.z) {   // 目的地が後方のとき
                            if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1) {
                                MoveRight();
                            }
                            else if(sc_MapGenerator.GetMapListNum(currentZpos - 1, currentXpos) == 1) {
                                MoveDown();
                            }
                            else if(sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos) == 1) {
                                MoveUp();
                            }
                        }
                        else {   // 目的地が前方のとき
                            if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1) {
                                MoveRight();
                            }
                            else if(sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos) == 1) {
                                MoveUp();
                            }
                            else if(sc_MapGenerator.GetMapListNum(currentZpos - 1, currentXpos) == 1) {
                                MoveDown();
                            }
                        }
                    }
                    else {                                              // 目的地が右のとき
                        if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1) {    // すぐ右に道があるとき
                            MoveRight();
                        }
                        else if(transf_Enemy_Scarecrow.position.z > transf_Target.position.z) {   // 目的地が後方のとき
                            if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1) {
                                MoveLeft();
                            }
                            else if(sc_MapGenerator.GetMapListNum(currentZpos - 1, currentXpos) == 1) {
                                MoveDown();
                            }
                            else if(sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos) == 1) {
                                MoveUp();
                            }
                        }
                        else {   // 目的地が前方のとき
                            if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1) {
                                MoveLeft();
                            }
                            else if(sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos) == 1) {
                                MoveUp();
                            }
                            else if(sc_MapGenerator.GetMapListNum(currentZpos - 1, currentXpos) == 1) {
                                MoveDown();
                            }
                        }
                    }
                }
                else {            // 縦横の目的値が同じとき
                    if(transf_Enemy_Scarecrow.position.x > transf_Target.position.x) {     // 目的地が左のとき
                        if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1) {    // 左に道があるとき
                            MoveLeft();
                        }
                        else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1) {
                            MoveRight();
                        }
                        else if(sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos) == 1) {  // 上に道があるとき
                            MoveUp();
                        }
                        else if(sc_MapGenerator.GetMapListNum(currentZpos - 1, currentXpos) == 1) {
                            MoveDown();
                        }
                    }
                    else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1) {
                        MoveRight();
                    }
                    else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1) {
                        MoveLeft();
                    }
                    else if(sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos) == 1) {
                        MoveUp();
                    }
                    else if(sc_MapGenerator.GetMapListNum(currentZpos - 1, currentXpos) == 1) {
                        MoveDown();
                    }
                }
            }
            
            // One decision per 1.2 seconds, whichever branch ran, including passes that found no
            // open cell.
            yield return new WaitForSeconds(1.2f);
        }
    }

    /// <summary>
    /// Faces 180 degrees for a step toward -z and fires Move_t; this script does not move the
    /// transform itself. The old cell is set to 1 using the current indices, then the pre-decrement
    /// updates currentZpos and marks the new cell 3. Reversing the two calls would leave the old
    /// cell marked.
    /// </summary>
    private void MoveDown() {
        transf_Enemy_Scarecrow.eulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
        anim_Enemy_Scarecrow.SetTrigger("Move_t");

        sc_MapGenerator.SetMapListNum(currentZpos, currentXpos, 1);
        sc_MapGenerator.SetMapListNum(--currentZpos, currentXpos, 3);
    }
	
    /// <summary>
    /// Same cell update for a step toward +z, facing 0 degrees.
    /// </summary>
    private void MoveUp() {
        transf_Enemy_Scarecrow.eulerAngles = Vector3.zero;
        anim_Enemy_Scarecrow.SetTrigger("Move_t");

        sc_MapGenerator.SetMapListNum(currentZpos, currentXpos, 1);
        sc_MapGenerator.SetMapListNum(++currentZpos, currentXpos, 3);
    }
	
    /// <summary>
    /// Same cell update for a step toward +x, facing 90 degrees.
    /// </summary>
    private void MoveRight() {
        transf_Enemy_Scarecrow.eulerAngles = new Vector3(0.0f, 90.0f, 0.0f);
        anim_Enemy_Scarecrow.SetTrigger("Move_t");

        sc_MapGenerator.SetMapListNum(currentZpos, currentXpos, 1);
        sc_MapGenerator.SetMapListNum(currentZpos, ++currentXpos, 3);
    }
	
    /// <summary>
    /// Same cell update for a step toward -x, facing 270 degrees.
    /// </summary>
    private void MoveLeft() {
        transf_Enemy_Scarecrow.eulerAngles = new Vector3(0.0f, 270.0f, 0.0f);
        anim_Enemy_Scarecrow.SetTrigger("Move_t");

        sc_MapGenerator.SetMapListNum(currentZpos, currentXpos, 1);
        sc_MapGenerator.SetMapListNum(currentZpos, --currentXpos, 3);
    }
	
    /// <summary>
    /// Same rules as the rolling stone: a bar with height 1.4 is spawned on the first surviving
    /// hit, a first hit that kills creates none, and isDead blocks hits after death.
    /// </summary>
    public void Damaged(float damage) {
        if(isDead) return;
        if(firstDamaged) {
            if(lifePoint - damage > 0) {
                sc_HPbarScript = GameObject.FindWithTag("HP").GetComponent<HPbarControllerScript>().SpawnHPbar(transf_Enemy_Scarecrow, lifePoint, lifePoint - damage, 1.4f);
                firstDamaged = false;
            }
        }
        lifePoint -= damage;
		
        if(lifePoint <= 0) {	// 体力減少で敵が破壊される
            GameObject.FindWithTag("Audio").GetComponent<AudioManager>().PlaySE("Destroyed");

            prtcl_Death.transform.position = transf_Enemy_Scarecrow.position;
            prtcl_Death_Main.transform.position = transf_Enemy_Scarecrow.position + new Vector3(0, 0.5f, 0);
            prtcl_Death.Emit(40);
            prtcl_Death_Main.Emit(30);
            
            Death();
        }
        else {
            sc_HPbarScript.UpdateHP(lifePoint);
        }
    }

    /// <summary>
    /// Writes 1 back to the occupied cell, so the grid no longer shows the scarecrow there, before
    /// deactivating. This also runs when Move retires it.
    /// </summary>
    private void Death() {
        isDead = true;
        if(!firstDamaged) {
            sc_HPbarScript.Delete();
        }
        sc_MapGenerator.SetMapListNum(currentZpos, currentXpos, 1);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// A bullet only shows particles at the contact point; a bomb kills at once without changing
    /// lifePoint or playing a sound.
    /// </summary>
    void  OnCollisionEnter(Collision col) {
        if(col.gameObject.tag == "Bullet") {   // チームの弾を受けたとき
            prtcl_Damage.transform.position = col.contacts[0].point;
            prtcl_Damage.Emit(10);
            
        }
        else if(col.gameObject.tag == "Bomb") {    // チームのボムを受けたとき
            prtcl_Death.transform.position = transf_Enemy_Scarecrow.position;
            prtcl_Death_Main.transform.position = transf_Enemy_Scarecrow.position + new Vector3(0, 0.5f, 0);
            prtcl_Death.Emit(40);
            prtcl_Death_Main.Emit(30);
            
            Death();
        }
    }
	
    // ガジェットのレーザーガンが敵にヒットしたときのパーティクル
    public void LaserGunParticle() {
        // This call has no contact point, so the particles go to the scarecrow's centre.
        prtcl_Damage.transform.position = transf_Enemy_Scarecrow.position;
        prtcl_Damage.Emit(10);
    }
}
