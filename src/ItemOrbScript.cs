/*
 * Drives a breakable orb that spins and cycles through item icons. When a bullet, a bomb or the
 * player hits it, it drops one randomly drawn item through ItemGenerator. Init places the orb and
 * picks a weighted table of item indices from the stage name, the special-bullet flag and the
 * player's life. It then activates the object and starts the icon-cycling and distance-check
 * coroutines. Broke draws from that table, so the dropped item does not depend on which icon is
 * showing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ItemOrbScript : MonoBehaviour {

    private const int ITEM_NUMBER = 10;
    public GameObject[] items; //Setなどに配置したアイテムを登録する

    private Transform transf_Orb;
    private Transform transf_Target;
    private GameObject itemCounter;

    public ParticleSystem prtcl_Orb;
    public ItemGenerator sc_ItemGenerator; 
    public MapGenerator sc_MapGenerator;

    private List<int> itemNumList;
    /// <summary>
    /// Each array lists indices into items, and repeats act as weights: in MoreHeal, index 3
    /// appears three times out of eleven, giving it a 3/11 chance against 1/11 for each other
    /// index. Boss never contains 7 or 8, and the other tables reach index 8, so items needs at
    /// least nine entries.
    /// </summary>
    private int[] itemNumArray_Normal = new int[9]{0,1,2,3,4,5,6,7,8};
    private int[] itemNumArray_MoreHeal = new int[11]{0,1,2,3,3,3,4,5,6,7,8};
    private int[] itemNumArray_LessHeal = new int[17]{0,0,1,1,2,2,3,4,4,5,5,6,6,7,7,8,8};
    private int[] itemNumArray_LessSpecialGun = new int[21]{0,1,2,3,3,3,4,4,4,5,5,5,6,6,6,7,7,7,8,8,8};
    private int[] itemNumArray_Boss = new int[10]{0,0,1,1,2,2,3,4,5,6};
    private int randomItemCounter;
    private string itemName_Tutorial;
    private float itemChangeSpeed = 0.1f;
    private float rotationSpeed = 90;
    /// <summary>
    /// Keeps several hits in one frame from spawning more than one item; Init clears it.
    /// </summary>
    private bool isBroken;

    public void Init(Vector3 pos, string stageName){
        transf_Orb = GetComponent<Transform>();
        transf_Target = GameObject.FindWithTag ("Player").GetComponent<Transform>();
        transf_Orb.position = new Vector3(pos.x, 0.7f, pos.z); 

        isBroken = false;
        // Hides the icon left showing by an earlier run before the counter resets, because
        // deactivation stopped ChangeItems mid-cycle.
        items[randomItemCounter].SetActive(false);
        randomItemCounter = 0;
        itemNumList = new List<int>();

        // The branches are tested in order, so the stage and special-bullet checks override the
        // life checks, and lives 3 to 5 fall through to Normal.
        if (stageName == "Sky") {
            itemNumList.AddRange(itemNumArray_Boss);
        } else if (GameObject.FindWithTag ("BulletGenerator").GetComponent<BulletGenerator>().specialBullet) {
            itemNumList.AddRange(itemNumArray_LessSpecialGun);
        } else if (GameObject.FindWithTag ("Player").GetComponent<CartController>().CheckPlayerLife() <= 2) {  
            itemNumList.AddRange(itemNumArray_MoreHeal);
        } else if (GameObject.FindWithTag ("Player").GetComponent<CartController>().CheckPlayerLife() >= 6) {  
            itemNumList.AddRange(itemNumArray_LessHeal);
        } else {
            itemNumList.AddRange(itemNumArray_Normal);
        }

        // The object must be active before StartCoroutine, which Unity rejects on an inactive
        // object.
        gameObject.SetActive(true); //こいつで発生させてる(map Generator)
        StartCoroutine("ChangeItems");
        StartCoroutine("CheckPos");
    }

    void Update() {
        transf_Orb.Rotate(Vector3.forward * Time.deltaTime * rotationSpeed);
    }

    /// <summary>
    /// After a five-second grace period, checks once per second and hides the orb when the player
    /// is more than five units past it along z.
    /// </summary>
    IEnumerator CheckPos(){
        yield return new WaitForSeconds (5.0f);

        while (true) {
            if (transf_Target.position.z - transf_Orb.position.z > 5) {
                gameObject.SetActive (false);
            }
            yield return new WaitForSeconds (1.0f);
        }
    }

    IEnumerator ChangeItems()
    {  
        // randomItemCounter is reset in Init, which first turns off the display object an earlier
        // run left active.
        items[randomItemCounter].SetActive(true); //初期状態
        yield return new WaitForSeconds(itemChangeSpeed); 

        while (true)
        {
            items[randomItemCounter].SetActive(false);

            randomItemCounter++;
            // Wraps back to the first icon so the cycle loops through every entry of items.
            if(randomItemCounter >= items.Length) {
                randomItemCounter = 0;
            }
            
            items[randomItemCounter].SetActive(true);

            yield return new WaitForSeconds(itemChangeSpeed); 
        }
    }

    void OnCollisionEnter (Collision col) {
        if (col.gameObject.tag == "Bullet") {
            Broke ();
        } else if (col.gameObject.tag == "Player") {
            Broke ();
        } else if (col.gameObject.tag == "Bomb"){
            Broke ();
        }
    }

    void OnTriggerEnter (Collider col) {
        // Any trigger whose tag contains Bullet breaks the orb, not only the exact Bullet tag
        // checked in OnCollisionEnter.
        if(col.tag.Contains("Bullet")){
            Broke();
        }
    }

    private void Broke(){
        if (isBroken) return;
        isBroken = true;

        AudioManager.instance.PlaySE ("BrokenCrystal");
        prtcl_Orb.transform.position = transf_Orb.position;
        prtcl_Orb.Emit (50);

        // Random.Range with int bounds excludes the upper bound, so every table entry can be
        // drawn; the chosen display object's name becomes the item kind passed to ItemGenerator.
        sc_ItemGenerator.SpawnImmediately(items [itemNumList [Random.Range (0, itemNumList.Count)]].name, transf_Orb.position); //名前を取り出して発生させる
        gameObject.SetActive(false);
    }
}
