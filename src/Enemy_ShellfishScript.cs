/*
 * Drives a pooled enemy that walks a grid toward the player and reuses its object across spawns.
 * Init resets its state and starts the Move coroutine. Every two seconds, Move does one of three
 * things: despawns it once the player is more than 5 units past it in z, switches it into
 * defending when the player comes within 4 units, or steps it one cell toward the player. Steps
 * read and write the shared MapGenerator grid, where a value of 1 is the only one a step may enter
 * and 3 marks a held cell. Damaged, bomb hits and a passing player all end in Death, which frees
 * the held cell and hides the body.
 */
using UnityEngine;
using System.Collections;

public class Enemy_ShellfishScript : MonoBehaviour
{
    Transform transf_Shellfish;
    Transform transf_Target;
    Animator anim_Enemy_Shellfish;
    ParticleSystem prtcl_Defence;
    ParticleSystem prtcl_Damage;
    ParticleSystem prtcl_Death_Main;
    ParticleSystem prtcl_Death;

    MapGenerator sc_MapGenerator;
    HPbarScript sc_HPbarScript;

    /// <summary>
    /// Grid column and row (rounded x and z) of the cell this shellfish holds; the Move methods
    /// shift them by one and Death releases the cell they name.
    /// </summary>
    int currentXpos;
    int currentZpos;

    /// <summary>
    /// Height the body is snapped back to when it sinks below minYPos; Init resets both to these
    /// defaults and FixYPos raises them.
    /// </summary>
    float yPos = 0.186f;
    float minYPos = 0.15f;
    /// <summary>
    /// originalLifePoint keeps the spawn life so FixYPos can add a full extra portion on top of
    /// what remains.
    /// </summary>
    float lifePoint, originalLifePoint;

    // For HP-Bar.
    bool defence;
    /// <summary>
    /// Stays true until an HP bar has been spawned; Death, Damaged and FixYPos read it to know
    /// whether sc_HPbarScript is set.
    /// </summary>
    bool firstDamaged;

    /// <summary>
    /// Set by Death; Damaged ignores every hit after it until the next Init.
    /// </summary>
    bool isDead;

    // Use this for initialization
    public void Init(Vector3 pos, float life)
    {
        // References are looked up again on every Init, so a reused object picks up the current
        // player, effects and map.
        transf_Shellfish = GetComponent<Transform>();
        transf_Target = GameObject.FindWithTag("Player").GetComponent<Transform>();
        anim_Enemy_Shellfish = transf_Shellfish.GetComponent<Animator>();

        prtcl_Damage = GameObject.FindWithTag("Prtcl_Damage").GetComponent<ParticleSystem>();
        prtcl_Death_Main = GameObject.Find("Prtcl_Death_Main").GetComponent<ParticleSystem>();
        prtcl_Death = GameObject.Find("Prtcl_Death").GetComponent<ParticleSystem>();

        sc_MapGenerator = GameObject.Find("MapGenerator").GetComponent<MapGenerator>();

        // The height is forced to 0.186, the same default as yPos, whatever pos.y is.
        transf_Shellfish.position = new Vector3(pos.x, 0.186f, pos.z);
        // The starting cell comes from the rounded spawn position, e.g. pos.x 3.4 gives column 3.
        currentXpos = Mathf.RoundToInt(pos.x);
        currentZpos = Mathf.RoundToInt(pos.z);

        lifePoint = life;
        originalLifePoint = life;

        firstDamaged = true;
        defence = false;

        isDead = false;

        yPos = 0.186f;
        minYPos = 0.15f;

        // Death hides these renderers and colliders without deactivating the object, so a reused
        // shellfish must turn them back on here.
        GetComponent<MeshRenderer>().enabled = true;
        transf_Shellfish.FindChild("Body").GetComponent<MeshRenderer>().enabled = true;
        GetComponent<Collider>().enabled = true;
        transf_Shellfish.FindChild("Body").GetComponent<Collider>().enabled = true;
        transf_Shellfish.gameObject.SetActive(true);

        // GetComponentInChildren also searches this object itself and returns the first particle
        // system it finds; FixYPos plays it.
        prtcl_Defence = GetComponentInChildren<ParticleSystem>();

        // Started by name so that Death can stop it with StopCoroutine by the same name.
        StartCoroutine("Move");
    }

    void Update()
    {
        // Keeps the body from sinking under minYPos by snapping it to yPos; after FixYPos this
        // holds it at the new height.
        if (transf_Shellfish.position.y < minYPos)
        {
            transf_Shellfish.position = new Vector3(transf_Shellfish.position.x, yPos, transf_Shellfish.position.z);
        }
    }

    IEnumerator Move()
    {
        // One decision every 2 seconds; the loop ends with Death.
        for (;;)

        {
            // Once the player is more than 5 units further along z the shellfish is left behind,
            // so it despawns and the coroutine ends.
            if (transf_Target.position.z - transf_Shellfish.position.z > 5.0f)
            {
                Death();
                yield break;
            }

            // Within 4 units the defend animation is triggered once; defence then stays true until
            // Init, so the stepping branch below never runs again and the shellfish stops moving.
            if (Vector3.Distance(transf_Target.position, transf_Shellfish.position) < 4.0f)
            {
                if (!defence)
                {
                    defence = true;
                    anim_Enemy_Shellfish.SetTrigger("Defend_t");
                }
            }
            else if (!defence)
            {
                // Gaps are rounded to whole cells before comparing, so the axis with the larger
                // gap decides the preferred direction; e.g. shellfish at (3, 10) and player at (1,
                // 6) gives Zdis 4 and Xdis 2.
                int Zdis = Mathf.Abs(Mathf.RoundToInt(transf_Target.position.z - transf_Shellfish.position.z));
                int Xdis = Mathf.Abs(Mathf.RoundToInt(transf_Target.position.x - transf_Shellfish.position.x));

                // The held cell is re-read from the actual position each round, so it follows
                // where the transform has really got to rather than only the counters the Move
                // methods changed.
                currentXpos = Mathf.RoundToInt(transf_Shellfish.position.x);
                currentZpos = Mathf.RoundToInt(transf_Shellfish.position.z);

                // Shellfish is in front of Target.
                if (Zdis > Xdis && transf_Shellfish.position.z > transf_Target.position.z)
                {
                    // Mostly along z and ahead of the player: step down toward it first if that
                    // cell is free; in the example above the cell at row 9, column 3 is tried.
                    // Otherwise try the side nearer the player, then the other side, then back up.
                    if (sc_MapGenerator.GetMapListNum(currentZpos - 1, currentXpos) == 1)
                    {
                        MoveDown();
                    }
                    else if (transf_Shellfish.position.x > transf_Target.position.x)
                    {
                        if (sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1)
                        {
                            MoveLeft();
                        }
                        else if (sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1)
                        {
                            MoveRight();
                        }
                        else if (sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos) == 1)
                        {
                            MoveUp();
                        }

                    }
                    else if (sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1)
                    {
                        MoveRight();
                    }
                    else if (sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1)
                    {
                        MoveLeft();
                    }
                    else if (sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos) == 1)
                    {
                        MoveUp();
                    }
                }
                // Shellfish is in front of Target.
                else if (Zdis < Xdis && transf_Shellfish.position.z > transf_Target.position.z)
                {
                    // Ahead but mostly along x: sideways toward the player first (equal x goes
                    // right first), then the other side, then down, and up only as a last resort.
                    if (transf_Shellfish.position.x > transf_Target.position.x)
                    {
                        if (sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1)
                        {
                            MoveLeft();
                        }
                        else if (sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1)
                        {
                            MoveRight();
                        }
                        else if (sc_MapGenerator.GetMapListNum(currentZpos - 1, currentXpos) == 1)
                        {
                            MoveDown();
                        }
                        else if (sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos) == 1)
                        {
                            MoveUp();
                        }


                    }
                    else if (sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1)
                    {
                        MoveRight();
                    }
                    else if (sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1)
                    {
                        MoveLeft();
                    }
                    else if (sc_MapGenerator.GetMapListNum(currentZpos - 1, currentXpos) == 1)
                    {
                        MoveDown();
                    }
                    else if (sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos) == 1)
                    {
                        MoveUp();
                    }
                }
                else if (Zdis > Xdis)
                {
                    // Level with or behind the player and mostly along z: step up toward it first,
                    // else sideways toward it, else the other side, else down.
                    if (sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos) == 1)
                    {
                        MoveUp();
                    }
                    else if (transf_Shellfish.position.x > transf_Target.position.x)
                    {
                        if (sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1)
                        {
                            MoveLeft();
                        }
                        else if (sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1)
                        {
                            MoveRight();
                        }
                        else if (sc_MapGenerator.GetMapListNum(currentZpos - 1, currentXpos) == 1)
                        {
                            MoveDown();
                        }
                    }
                    else if (sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1)
                    {
                        MoveRight();
                    }
                    else if (sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1)
                    {
                        MoveLeft();
                    }
                    else if (sc_MapGenerator.GetMapListNum(currentZpos - 1, currentXpos) == 1)
                    {
                        MoveDown();
                    }
                }
                else
                {
                    // Remaining cases, including equal Zdis and Xdis even when ahead: sideways
                    // first, then up before down. In every branch, if no neighbour holds 1 the
                    // shellfish stays put this round.
                    if (transf_Shellfish.position.x > transf_Target.position.x)
                    {
                        if (sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1)
                        {
                            MoveLeft();
                        }
                        else if (sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1)
                        {
                            MoveRight();
                        }
                        else if (sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos) == 1)
                        {
                            MoveUp();
                        }
                        else if (sc_MapGenerator.GetMapListNum(currentZpos - 1, currentXpos) == 1)
                        {
                            MoveDown();
                        }

                    }
                    else if (sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1)
                    {
                        MoveRight();
                    }
                    else if (sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1)
                    {
                        MoveLeft();
                    }
                    else if (sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos) == 1)
                    {
                        MoveUp();
                    }
                    else if (sc_MapGenerator.GetMapListNum(currentZpos - 1, currentXpos) == 1)
                    {
                        MoveDown();
                    }
                }
            }

            // One decision per two seconds whichever branch was taken, including the defending and
            // idle ones.
            yield return new WaitForSeconds(2.0f);

        }
    }

    /// <summary>
    /// Each Move sets rotation and triggers the animation, then frees the old cell (1) and claims
    /// the new one (3), now the current cell, so other shellfish treat it as blocked. The actual
    /// displacement is left to the animation.
    /// </summary>
    void MoveDown()
    {
        // Yaw 180 faces negative z, the row index this method decrements; MoveUp, MoveRight and
        // MoveLeft use 0, 90 and 270 for +z, +x and -x.
        transf_Shellfish.eulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
        anim_Enemy_Shellfish.SetTrigger("Move_t");
        sc_MapGenerator.SetMapListNum(currentZpos, currentXpos, 1);
        // The prefix decrement updates currentZpos before the call, so the claimed cell is the
        // same one stored and later released by Death.
        sc_MapGenerator.SetMapListNum(--currentZpos, currentXpos, 3);
    }

    void MoveUp()
    {
        transf_Shellfish.eulerAngles = Vector3.zero;
        anim_Enemy_Shellfish.SetTrigger("Move_t");
        sc_MapGenerator.SetMapListNum(currentZpos, currentXpos, 1);
        sc_MapGenerator.SetMapListNum(++currentZpos, currentXpos, 3);
    }

    void MoveRight()
    {
        transf_Shellfish.eulerAngles = new Vector3(0.0f, 90.0f, 0.0f);
        anim_Enemy_Shellfish.SetTrigger("Move_t");
        sc_MapGenerator.SetMapListNum(currentZpos, currentXpos, 1);
        sc_MapGenerator.SetMapListNum(currentZpos, ++currentXpos, 3);
    }

    void MoveLeft()
    {
        transf_Shellfish.eulerAngles = new Vector3(0.0f, 270.0f, 0.0f);
        anim_Enemy_Shellfish.SetTrigger("Move_t");
        sc_MapGenerator.SetMapListNum(currentZpos, currentXpos, 1);
        sc_MapGenerator.SetMapListNum(currentZpos, --currentXpos, 3);
    }

    public void Damaged(float damage)
    {
        // Hits after Death are ignored, so the death effects and Death itself are not repeated
        // through this path.
        if (isDead)
        {
            return;
        }

        // For the first time, damaged.
        if (firstDamaged && lifePoint - damage > 0.0f)
        {
            // The bar is spawned on the first hit that leaves the shellfish alive, seeded with
            // life before and after this hit and a 0.8 offset; a first hit that kills spawns no
            // bar and leaves firstDamaged true.
            sc_HPbarScript = GameObject.FindWithTag("HP").GetComponent<HPbarControllerScript>().SpawnHPbar(transf_Shellfish, lifePoint, lifePoint - damage, 0.8f);
            firstDamaged = false;
        }

        lifePoint -= damage;
        // Zero counts as dead, e.g. 3 life hit for 3 dies here.
        if (lifePoint <= 0.0f)
        {
            GameObject.FindWithTag("Audio").GetComponent<AudioManager>().PlaySE("Destroyed");

            // Death particles sit at the body and the main burst 0.5 above it, emitting 40 and 30
            // particles.
            prtcl_Death.transform.position = transf_Shellfish.position;
            prtcl_Death_Main.transform.position = transf_Shellfish.position + new Vector3(0.0f, 0.5f, 0.0f);
            prtcl_Death.Emit(40);
            prtcl_Death_Main.Emit(30);

            Death();
        }
        else
        {
            // Reached only once a bar exists, since a surviving hit either just spawned it or
            // found one spawned earlier.
            sc_HPbarScript.UpdateHP(lifePoint);
        }
    }

    void Death()
    {
        isDead = true;
        // Halts the decision loop; needed when Death comes from a hit or a bomb rather than from
        // Move itself.
        StopCoroutine("Move");

        // firstDamaged being false means a bar was spawned, so only then is sc_HPbarScript set and
        // deletable.
        if (!firstDamaged)
        {
            sc_HPbarScript.Delete();
        }
        // Releases the cell the shellfish occupies or last claimed, so others can move into it.
        sc_MapGenerator.SetMapListNum(currentZpos, currentXpos, 1);

        // The object stays active: only renderers and colliders are turned off, which also ends
        // further collisions; ResetAnimation is what deactivates it.
        anim_Enemy_Shellfish.SetTrigger("Appear_t");
        GetComponent<MeshRenderer>().enabled = false;
        transf_Shellfish.FindChild("Body").GetComponent<MeshRenderer>().enabled = false;
        GetComponent<Collider>().enabled = false;
        transf_Shellfish.FindChild("Body").GetComponent<Collider>().enabled = false;
        

    }

    void OnCollisionEnter(Collision col)
    {
        // A bullet only shows hit sparks at the first contact point; this handler changes no life.
        if (col.gameObject.tag == "Bullet")
        {
            prtcl_Damage.transform.position = col.contacts[0].point;
            prtcl_Damage.Emit(10);
        }else if(col.gameObject.tag == "Bomb")
        {
            // A bomb kills outright with the same effects as a lethal hit, but without the sound
            // or any life change.
            prtcl_Death.transform.position = transf_Shellfish.position;
            prtcl_Death_Main.transform.position = transf_Shellfish.position + new Vector3(0.0f, 0.5f, 0.0f);
            prtcl_Death.Emit(40);
            prtcl_Death_Main.Emit(30);
            Death();
        }
    }

    public void LaserGunParticle()
    {
        // Plays the hit sparks at the body centre instead of a contact point.
        prtcl_Damage.transform.position = transf_Shellfish.position;
        prtcl_Damage.Emit(10);
    }

    public void FixYPos(float num)
    {
        // Raises the snap height to num and the floor to 0.3, so Update holds the body there from
        // now on.
        yPos = num;
        minYPos = 0.3f;

        prtcl_Defence.Play();
        // Adds a full spawn life on top of what remains, e.g. original 5 and current 3 gives 8.
        lifePoint += originalLifePoint;

        if (firstDamaged)
        {
            // With no bar yet, one is spawned showing the new life as both the old and new value.
            sc_HPbarScript = GameObject.FindWithTag("HP").GetComponent<HPbarControllerScript>().SpawnHPbar(transf_Shellfish, lifePoint, lifePoint, 0.8f);
            firstDamaged = false;
        }
        else
        {
            sc_HPbarScript.UpdateHP(lifePoint);
        }
    }

    public void ResetAnimation()
    {
        // Deactivates the whole object, which Death leaves active but hidden.
        gameObject.SetActive(false);
    }

}
