/*
 * Drives a pooled enemy that rises from under the ground and then steps toward the player. Init
 * places it at y -1 and resets its timers. Update first lifts it toward height 0.65 over about two
 * seconds, then turns in place for one more second. After that it picks a new target point every
 * two seconds and glides there with SmoothDamp while turning to face the player. CheckPos
 * deactivates it once the player is more than 5 units past it in z, and a lethal hit or a bomb
 * ends in Death, which removes any HP bar and deactivates it.
 */
using UnityEngine;
using System.Collections;

public class Enemy_SquidScript : MonoBehaviour
{
    Transform transf_Squid;
    Transform transf_Target;
    Animator anim_Squid;
    HPbarScript sc_HPbarScript;

    ParticleSystem prtcl_Damage;
    ParticleSystem prtcl_Death;
    ParticleSystem prtcl_Death_Main;

    float lifePoint;
    /// <summary>
    /// Grows by half the frame time, so the rise phase ends after about two seconds.
    /// </summary>
    float spawnTimer;
    /// <summary>
    /// Length of each step toward the player; cut to 0.8 once the player is past it in z and
    /// restored only by Init.
    /// </summary>
    float moveSpeed = 1.5f;

    float moveInterval = 1.0f;
    bool move;

    Vector3 targetPos;
    Vector3 velocity;
    float defaultYPos = 0.65f;
    Vector3 defaultRotation = new Vector3(0.0f, 180.0f, 0.0f);

    Vector3 lookTarget;
    Quaternion targetRotation;

    // For HP-Bar.
    bool firstDamaged;

    // For Dont Move
    bool dontMove;
    /// <summary>
    /// Seconds spent turning in place after the rise before steps begin.
    /// </summary>
    float startMoveTimer;

    bool isDead;

    // Use this for initialization
    public void Init(Vector3 pos, float life)
    {
        transf_Squid = GetComponent<Transform>();
        transf_Target = GameObject.FindWithTag("Player").GetComponent<Transform>();
        anim_Squid = GetComponent<Animator>();

        prtcl_Damage = GameObject.FindWithTag("Prtcl_Damage").GetComponent<ParticleSystem>();
        prtcl_Death = GameObject.Find("Prtcl_Death").GetComponent<ParticleSystem>();
        prtcl_Death_Main = GameObject.Find("Prtcl_Death_Main").GetComponent<ParticleSystem>();

        // Rebind resets the animator so a reused squid starts from its initial animation state.
        anim_Squid.Rebind();

        // Spawns one unit below ground; the rise phase in Update lerps it up to defaultYPos.
        transf_Squid.position = new Vector3(pos.x, -1.0f, pos.z);
        transf_Squid.eulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
        lifePoint = life;

        moveSpeed = 1.5f;
        // Negative so the first moving frame computes a facing at once.
        moveInterval = -1.0f;
        spawnTimer = 0.0f;
        move = false;

        firstDamaged = true;
        dontMove = true;
        startMoveTimer = 1.0f;

        isDead = false;

        gameObject.SetActive(true);

        StartCoroutine("CheckPos");
    }

    // Update is called once per frame
    void Update()
    {
        if (move)
        {
            moveInterval -= Time.deltaTime;
            if (moveInterval < 0.0f)
            {
                // y is fixed at 0.65 rather than 0, which tilts the facing; the x euler override
                // below replaces that pitch anyway.
                lookTarget = transf_Target.position - transf_Squid.position;
                lookTarget.y = 0.65f;
                targetRotation = Quaternion.LookRotation(lookTarget, Vector3.up) * Quaternion.Euler(defaultRotation);

                // While dontMove holds, moveInterval stays negative, so the facing is refreshed
                // every frame and the first step is picked on the frame after the pause ends.
                if (!dontMove)
                {
                    anim_Squid.SetTrigger("Move_t");
                    // The step target is moveSpeed units along the direction to the player, kept
                    // at defaultYPos; e.g. squid at z 10 and player at z 4 on the same x gives a
                    // target near z 8.5.
                    targetPos = (transf_Target.position - transf_Squid.position).normalized * moveSpeed + transf_Squid.position;
                    targetPos.y = defaultYPos;
                    moveInterval = 2.0f;
                }
            }

            transf_Squid.rotation = Quaternion.Lerp(transf_Squid.rotation, targetRotation, 10.0f * Time.deltaTime);
            transf_Squid.eulerAngles = new Vector3(270.0f, transf_Squid.eulerAngles.y, transf_Squid.eulerAngles.z);

            if (!dontMove)
            {
                // SmoothDamp with 0.3 s smoothing eases toward the target well within the two
                // seconds before the next one.
                transf_Squid.position = Vector3.SmoothDamp(transf_Squid.position, targetPos, ref velocity, 0.3f);
            }

            if (dontMove)
            {
                startMoveTimer -= Time.deltaTime;
                if (startMoveTimer < 0.0f)
                {
                    dontMove = false;
                }
            }

            if (transf_Target.position.z > transf_Squid.position.z)
            {
                moveSpeed = 0.8f;
            }
        }
        else
        {
            spawnTimer += Time.deltaTime / 2.0f;
            // Lerping from the current height by a growing factor speeds the rise up and reaches
            // 0.65 once spawnTimer passes 1.
            transf_Squid.position = new Vector3(transf_Squid.position.x, Mathf.Lerp(transf_Squid.position.y, defaultYPos, spawnTimer), transf_Squid.position.z);

            if (spawnTimer > 1.0f)
            {
                move = true;
            }

        }
    }


    IEnumerator CheckPos()
    {
        // The first check waits 3 s, past the rise phase.
        yield return new WaitForSeconds(3.0f);

        for (;;)
        {
            // Deactivating the object also stops this coroutine, so the loop ends there.
            if (transf_Target.position.z - transf_Squid.position.z > 5.0f)
            {
                if (!firstDamaged)
                {
                    sc_HPbarScript.Delete();
                }
                gameObject.SetActive(false);


            }

            yield return new WaitForSeconds(1.0f);
        }
    }

    public void Damaged(float damage)
    {
        if (isDead)
        {
            return;
        }

        // For the first time, damaged.
        if (firstDamaged && lifePoint - damage > 0.0f)
        {
            // The bar is spawned on the first hit the squid survives, with a 0.5 offset; a first
            // hit that kills spawns none.
            sc_HPbarScript = GameObject.FindWithTag("HP").GetComponent<HPbarControllerScript>().SpawnHPbar(transf_Squid, lifePoint, lifePoint - damage, 0.5f);
            firstDamaged = false;
        }

        lifePoint -= damage;
        if (lifePoint <= 0.0f)
        {
            GameObject.FindWithTag("Audio").GetComponent<AudioManager>().PlaySE("Destroyed");

            prtcl_Death.transform.position = transf_Squid.position;
            prtcl_Death_Main.transform.position = transf_Squid.position + new Vector3(0.0f, 0.1f, 0.0f);
            prtcl_Death.Emit(40);
            prtcl_Death_Main.Emit(30);

            Death();
        }
        else
        {
            sc_HPbarScript.UpdateHP(lifePoint);
        }
    }

    void Death()
    {
        isDead = true;

        // Deletes the bar only if one was spawned; deactivation also ends CheckPos.
        if (!firstDamaged)
        {
            sc_HPbarScript.Delete();
        }

        gameObject.SetActive(false);
    }

    void OnCollisionEnter(Collision col)
    {
        if (col.gameObject.tag == "Bullet")
        {
            prtcl_Damage.transform.position = col.contacts[0].point;
            prtcl_Damage.Emit(10);
        }
        else if (col.gameObject.tag == "Bomb")
        {
            prtcl_Death.transform.position = transf_Squid.position;
            prtcl_Death_Main.transform.position = transf_Squid.position + new Vector3(0.0f, 0.1f, 0.0f);
            prtcl_Death.Emit(40);
            prtcl_Death_Main.Emit(30);
            Death();
        }
    }

    public void LaserGunParticle()
    {
        prtcl_Damage.transform.position = transf_Squid.position;
        prtcl_Damage.Emit(10);
    }
}
