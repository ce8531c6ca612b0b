/*
 * Makes a tutorial prop destructible. Start reads propName to set hit points, HP bar height and
 * particle systems. Damaged subtracts damage and spawns an HP bar on the first hit that does not
 * kill. At zero hit points a type-specific effect plays; Delete or Chest_Destroyed then reports to
 * TutorialManager when checkDestroyed is set, removes the HP bar, marks the prop's map cell
 * through MapGenerator and deactivates the object. A destroyed red mushroom starts one to four
 * child props growing through a coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class TutorialPropScript : MonoBehaviour
{
    private Transform transf_Prop;
    private Collider col_Prop;
    private Animator anim_Chest;

    //プロパティ名
    public string propName;
    /// <summary>
    /// When true, destruction reports checkDestroyed_Num to CheckPropDestroyed, which also uses it
    /// as the arrow index and adds 1 to 3 toward the checkpoint 2 sum.
    /// </summary>
    public bool checkDestroyed;
    public int checkDestroyed_Num;

    private ParticleSystem prtcl_Damage;
    private ParticleSystem prtcl_Destroyed;
    private ParticleSystem prtcl_Spore;
    private ParticleSystem prtcl_ChestDestroyed;

    private ParticleSystem prtcl_Coin;

    private MapGenerator sc_MapGenerator;
    private HPbarScript sc_HPbarScript;
    /// <summary>
    /// The defaults of 10 and 3 stay for any propName that no Start case matches, including
    /// RedMush_Child until Init_RedMush_Child runs.
    /// </summary>
    private float lifePoint = 10;
    private float heightHPbar = 3;
    private bool firstDamaged = true;

    /// <summary>
    /// IncreaseMushroom can use up to four of these, so four entries are needed for every roll.
    /// </summary>
    public TutorialPropScript[] redMush_Children;

    void Start()
    {
        transf_Prop = GetComponent<Transform>();
        sc_MapGenerator = GameObject.FindWithTag("MapGenerator").GetComponent<MapGenerator>();
        prtcl_Damage = GameObject.FindWithTag("Prtcl_Damage").GetComponent<ParticleSystem>();
        switch (propName)
        {
            case "Stone":
                Init_Stone();
                break;

            case "Tree":
                Init_Tree();
                break;

            case "PurpleMush":
                Init_PurpleMush();
                break;

            case "RedMush":
                Init_RedMush();
                break;

            case "Chest":
                Init_Chest();
                break;
        }
    }

    private void Init_Stone()
    {
        prtcl_Destroyed = GameObject.Find("Prtcl_Stone").GetComponent<ParticleSystem>();
        lifePoint = 6;
        heightHPbar = 1;
    }

    private void Init_Tree()
    {
        prtcl_Destroyed = GameObject.Find("Prtcl_Tree").GetComponent<ParticleSystem>();
        lifePoint = 6;
        heightHPbar = 1;
    }

    private void Init_PurpleMush()
    {
        // Purple spores play from the start at the prop's position and stop on destruction; red
        // spores are only moved and played at death.
        prtcl_Spore = GameObject.FindWithTag("Particles").transform.FindChild("Prtcl_PurpleMushSpore").GetComponentInChildren<ParticleSystem>();
        prtcl_Spore.transform.position = transf_Prop.position;
        prtcl_Spore.Play();
        lifePoint = 3;
        heightHPbar = 0.9f;
    }

    private void Init_RedMush()
    {
        prtcl_Spore = GameObject.FindWithTag("Particles").transform.FindChild("Prtcl_RedMushSpore").GetComponentInChildren<ParticleSystem>();
        lifePoint = 3;
        heightHPbar = 0.9f;
    }

    /// <summary>
    /// Called by a parent red mushroom. Growth is started by name so that OnCollisionEnter can stop
    /// it by name.
    /// </summary>
    public void Init_RedMush_Child()
    {
        prtcl_Spore = GameObject.FindWithTag("Particles").transform.FindChild("Prtcl_RedMushSpore").GetComponentInChildren<ParticleSystem>();
        lifePoint = 3;
        heightHPbar = 0.9f;
        this.gameObject.tag = "Mushroom";
        StartCoroutine("GrowingUp");
    }

    private void Init_Chest()
    {
        anim_Chest = GetComponentInChildren<Animator>();
        col_Prop = GetComponent<Collider>();
        prtcl_ChestDestroyed = GameObject.Find("Prtcl_ChestDestroyed").GetComponent<ParticleSystem>();
        prtcl_Coin = GameObject.FindWithTag("Prtcl_Coin").GetComponent<ParticleSystem>();
        lifePoint = 3;
        heightHPbar = 0.9f;
    }

    //赤キノコの生成
    private IEnumerator GrowingUp()
    {
        // Scale grows from 0.005 to 0.03 over 2.5 seconds, and the Props tag replaces Mushroom 2
        // seconds in, at scale 0.025.
        transf_Prop.localScale = new Vector3(0.005f, 0.005f, 0.005f);
        yield return new WaitForSeconds(0.5f);
        transf_Prop.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        yield return new WaitForSeconds(0.5f);
        transf_Prop.localScale = new Vector3(0.015f, 0.015f, 0.015f);
        yield return new WaitForSeconds(1);
        transf_Prop.localScale = new Vector3(0.025f, 0.025f, 0.025f);
        this.gameObject.tag = "Props";
        yield return new WaitForSeconds(0.5f);
        transf_Prop.localScale = new Vector3(0.03f, 0.03f, 0.03f);
    }

    //ダメージを受けたら
    public void Damaged(float damage)
    {
        // Only a first hit that leaves hit points above zero creates the HP bar. For example, a
        // stone at 6 hit for 2 gets a bar from 6 to 4. A first hit that kills leaves firstDamaged
        // true, so no bar is spawned or deleted later.
        if (firstDamaged == true && lifePoint - damage > 0)
        {
            sc_HPbarScript = GameObject.FindWithTag("HP").GetComponent<HPbarControllerScript>().SpawnHPbarObj(transf_Prop, lifePoint, lifePoint - damage, heightHPbar);
            firstDamaged = false;
        }
        lifePoint -= damage;
        if (lifePoint <= 0)
        {
            if (propName == "Stone" || propName == "Tree")
            {
                prtcl_Destroyed.transform.position = transf_Prop.position;
                prtcl_Destroyed.Emit(20);
                GameObject.FindWithTag("Audio").GetComponent<AudioManager>().PlaySE("Destroyed");
                Delete();
            }
            else if (propName == "RedMush")
            {
                prtcl_Spore.transform.position = transf_Prop.position;
                prtcl_Spore.Play();
                IncreaseMushroom();
                GameObject.FindWithTag("Audio").GetComponent<AudioManager>().PlaySE("Mushroom");
                Delete();
            }
            else if (propName == "RedMush_Child")
            {
                prtcl_Spore.transform.position = transf_Prop.position;
                prtcl_Spore.Play();
                GameObject.FindWithTag("Audio").GetComponent<AudioManager>().PlaySE("Mushroom");
                Delete();
            }
            else if (propName == "PurpleMush")
            {
                prtcl_Spore.Stop();
                GameObject.FindWithTag("Audio").GetComponent<AudioManager>().PlaySE("Mushroom");
                Delete();
            }
            else if (propName == "Chest")
            {
                Chest_Destroyed();
            }
        }
        else
        {
            sc_HPbarScript.UpdateHP(lifePoint);
        }
    }

    private void Delete()
    {
        if (checkDestroyed == true)
        {
            GameObject.Find("TutorialManager").GetComponent<TutorialManager>().CheckPropDestroyed(checkDestroyed_Num);
        }
        if (firstDamaged == false)
        {
            sc_HPbarScript.Delete();
        }
        // The map cell is addressed as (z, x) from rounded world coordinates; a prop at x 1.6, z
        // 4.4 marks cell (4, 2) with 1.
        GameObject.FindWithTag("MapGenerator").GetComponent<MapGenerator>().SetMapListNum(Mathf.RoundToInt(transf_Prop.position.z), Mathf.RoundToInt(transf_Prop.position.x), 1);
        this.gameObject.SetActive(false);
    }

    private void Chest_Destroyed()
    {
        if (checkDestroyed == true)
        {
            GameObject.Find("TutorialManager").GetComponent<TutorialManager>().CheckPropDestroyed(checkDestroyed_Num);
        }
        if (firstDamaged == false)
        {
            sc_HPbarScript.Delete();
        }
        anim_Chest.SetTrigger("Open_t");
        prtcl_ChestDestroyed.transform.position = transf_Prop.position + new Vector3(0, 0.7f, 0);
        prtcl_ChestDestroyed.Emit(50);
        // Disabling the collider stops further hits on the opening chest. The object is
        // deactivated after 1 second through a name-based Invoke, which leaves time for the
        // animation and the burst of five coins.
        col_Prop.enabled = false;
        int num = 5;
        prtcl_Coin.transform.position = transf_Prop.position;
        prtcl_Coin.Emit(num);
        GameObject.Find("CoinCounter").GetComponent<CoinCounterScript>().UpdateCoin(num);
        GameObject.FindWithTag("Audio").GetComponent<AudioManager>().PlaySE("GetCoin");
        GameObject.FindWithTag("MapGenerator").GetComponent<MapGenerator>().SetMapListNum(Mathf.RoundToInt(transf_Prop.position.z), Mathf.RoundToInt(transf_Prop.position.x), 1);
        Invoke("SetFalse", 1.0f);
    }

    private void SetFalse()
    {
        this.gameObject.SetActive(false);
    }

    //弾が当たったときの判定
    void OnCollisionEnter(Collision col)
    {
        if (col.gameObject.tag == "Bullet")
        {
            prtcl_Damage.transform.position = col.contacts[0].point;
            prtcl_Damage.Emit(10);
        }
        else if (propName == "RedMush_Child")
        {
            if (col.gameObject.tag == "Player")
            {
                // A string StopCoroutine stops only coroutines started by name. Touching the
                // player removes the child without Delete, so the map is not updated and no report
                // is sent.
                StopCoroutine("GrowingUp");
                GameObject.FindWithTag("Audio").GetComponent<AudioManager>().PlaySE("Mushroom");
                this.gameObject.SetActive(false);
            }
        }

    }

    private void IncreaseMushroom()
    {
        // Range with integers excludes its maximum, so rand is 1 to 4. With rand 2, children 0 and
        // 1 start growing and the loop returns at i = 2.
        int rand = UnityEngine.Random.Range(1, 5);
        for (int i = 0; i < 4; i++)
        {
            if (i < rand)
            {
                redMush_Children[i].Init_RedMush_Child();
            }
            else
            {
                return;
            }
        }
    }
}
