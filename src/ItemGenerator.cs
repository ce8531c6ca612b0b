/*
 * Pools and hands out pickup objects so nothing is instantiated during play. Awake builds ten rail
 * pickups and three of each of nine other item kinds, parents them under this generator and
 * deactivates them. The spawn methods then reactivate the first idle object of the requested kind.
 * Spawn and SpawnImmediately differ only in which ItemScript initializer they call. SpawnRail also
 * keeps a running total of the rail counts it has handed out and raises later counts when their
 * average runs low.
 */
using UnityEngine;   
using System.Collections.Generic;
using System.Linq;

public class ItemGenerator: MonoBehaviour {

    /// <summary>
    /// Pool size for each non-rail item kind, so at most three of one kind can be active at once;
    /// the rail pool size is fixed separately at ten in Awake.
    /// </summary>
    const int MAX_Item = 3;
    /// <summary>
    /// Each prefab is cast to GameObject when instantiated, so it must be a GameObject carrying
    /// ItemScript, or ItemRailScript for the rail prefab.
    /// </summary>
    public Object pf_Item_Rail;
    public Object pf_Item_Heal;
    public Object pf_Item_Bomb;
    public Object pf_Item_PowerGun;
    public Object pf_Item_SpeedGun;
    public Object pf_Item_LaserGun;
    public Object pf_Item_Barrier;
    public Object pf_Item_Invisible;
    public Object pf_Item_SpeedUp;
    public Object pf_Item_SpeedDown;

    /// <summary>
    /// An entry counts as free while its GameObject is inactive; entries are never removed, so each
    /// pool stays at its Awake size.
    /// </summary>
    public List<ItemRailScript> list_Item_Rail;
    public List<ItemScript> list_Item_Heal;
    public List<ItemScript> list_Item_Bomb;
    public List<ItemScript> list_Item_PowerGun;
    public List<ItemScript> list_Item_SpeedGun;
    public List<ItemScript> list_Item_LaserGun;
    public List<ItemScript> list_Item_Barrier;
    public List<ItemScript> list_Item_Invisible;
    public List<ItemScript> list_Item_SpeedUp;
    public List<ItemScript> list_Item_SpeedDown;

    /// <summary>
    /// Scratch references overwritten by every Awake loop and spawn call; they carry nothing
    /// meaningful between calls.
    /// </summary>
    private ItemRailScript ItemRail;
    private ItemScript Item;
    /// <summary>
    /// Sum of every count returned by ItemRailScript.Init, including any railFix bonus.
    /// </summary>
    private int totalRailCount;
    private int spawnRailCount;
    private float itemRailAverage;
    /// <summary>
    /// Bonus added to each new rail's count; it starts at zero and keeps its last value until the
    /// next recalculation.
    /// </summary>
    private int railFix;
    
    /// <summary>
    /// The nine item loops differ only in prefab and target list; deactivating each object right
    /// after creation is what marks it as free.
    /// </summary>
    void Awake () {
        for (int i = 0; i < 10; i++) {
            ItemRail = ((GameObject)Instantiate (pf_Item_Rail)).GetComponent<ItemRailScript> ();
            ItemRail.transform.parent = transform;
            ItemRail.gameObject.SetActive (false);
            list_Item_Rail.Add (ItemRail);
        }
        for (int i = 0; i < MAX_Item; i++) {
            Item = ((GameObject)Instantiate (pf_Item_Heal)).GetComponent<ItemScript> ();
            Item.transform.parent = transform;
            Item.gameObject.SetActive (false);
            list_Item_Heal.Add (Item);
        }
        for (int i = 0; i < MAX_Item; i++) {
            Item = ((GameObject)Instantiate (pf_Item_Bomb)).GetComponent<ItemScript> ();
            Item.transform.parent = transform;
            Item.gameObject.SetActive (false);
            list_Item_Bomb.Add (Item);
        }
        for (int i = 0; i < MAX_Item; i++) {
            Item = ((GameObject)Instantiate (pf_Item_PowerGun)).GetComponent<ItemScript> ();
            Item.transform.parent = transform;
            Item.gameObject.SetActive (false);
            list_Item_PowerGun.Add (Item);
        }
        for (int i = 0; i < MAX_Item; i++) {
            Item = ((GameObject)Instantiate (pf_Item_SpeedGun)).GetComponent<ItemScript> ();
            Item.transform.parent = transform;
            Item.gameObject.SetActive (false);
            list_Item_SpeedGun.Add (Item);
        }
        for (int i = 0; i < MAX_Item; i++) {
            Item = ((GameObject)Instantiate (pf_Item_LaserGun)).GetComponent<ItemScript> ();
            Item.transform.parent = transform;
            Item.gameObject.SetActive (false);
            list_Item_LaserGun.Add (Item);
        }
        for (int i = 0; i < MAX_Item; i++) {
            Item = ((GameObject)Instantiate (pf_Item_Barrier)).GetComponent<ItemScript> ();
            Item.transform.parent = transform;
            Item.gameObject.SetActive (false);
            list_Item_Barrier.Add (Item);
        }
        for (int i = 0; i < MAX_Item; i++) {
            Item = ((GameObject)Instantiate (pf_Item_Invisible)).GetComponent<ItemScript> ();
            Item.transform.parent = transform;
            Item.gameObject.SetActive (false);
            list_Item_Invisible.Add (Item);
        }

        for (int i = 0; i < MAX_Item; i++) {
            Item = ((GameObject)Instantiate (pf_Item_SpeedUp)).GetComponent<ItemScript> ();
            Item.transform.parent = transform;
            Item.gameObject.SetActive (false);
            list_Item_SpeedUp.Add (Item);
        }

        for (int i = 0; i < MAX_Item; i++) {
            Item = ((GameObject)Instantiate (pf_Item_SpeedDown)).GetComponent<ItemScript> ();
            Item.transform.parent = transform;
            Item.gameObject.SetActive (false);
            list_Item_SpeedDown.Add (Item);
        }
    }

    /// <summary>
    /// An unknown name matches no case and does nothing, and when all three items of a kind are
    /// active FirstOrDefault returns null, so the request is silently dropped.
    /// </summary>
    public void Spawn(string name, Vector3 pos){
        switch (name) {
        case "Heal":
            Item =  list_Item_Heal.FirstOrDefault(i => !i.gameObject.activeSelf);
            if(Item) Item.Init(name,pos);
            break;
        case "PowerGun":
            Item =  list_Item_PowerGun.FirstOrDefault(i => !i.gameObject.activeSelf);
            if(Item) Item.Init(name,pos);
            break;
        case "SpeedGun":
            Item =  list_Item_SpeedGun.FirstOrDefault(i => !i.gameObject.activeSelf);
            if(Item) Item.Init(name,pos);
            break;
        case "LaserGun":
            Item =  list_Item_LaserGun.FirstOrDefault(i => !i.gameObject.activeSelf);
            if(Item)Item.Init(name,pos);
            break;
        case "Bomb":
            Item =  list_Item_Bomb.FirstOrDefault(i => !i.gameObject.activeSelf);
            if(Item) Item.Init(name,pos);
            break;
        case "Barrier":
            Item =  list_Item_Barrier.FirstOrDefault(i => !i.gameObject.activeSelf);
            if(Item) Item.Init(name,pos);
            break;
        case "Invisible":
            Item =  list_Item_Invisible.FirstOrDefault(i => !i.gameObject.activeSelf);
            if(Item) Item.Init(name,pos);
            break;
        case "SpeedUp":
            Item =  list_Item_SpeedUp.FirstOrDefault(i => !i.gameObject.activeSelf);
            if(Item) Item.Init(name,pos);
            break;
        case "SpeedDown":
            Item =  list_Item_SpeedDown.FirstOrDefault(i => !i.gameObject.activeSelf);
            if(Item) Item.Init(name,pos);
            break;
        }
    }
        
    /// <summary>
    /// Uses the same lookup as Spawn but calls InitImmediately; ItemOrbScript calls this with the
    /// name of one of its display objects, so those names must match these case labels.
    /// </summary>
    public void SpawnImmediately(string name, Vector3 pos){
        switch (name) {
        case "Heal":
            Item =  list_Item_Heal.FirstOrDefault(i => !i.gameObject.activeSelf);
            if(Item) Item.InitImmediately(name,pos);
            break;
        case "PowerGun":
            Item =  list_Item_PowerGun.FirstOrDefault(i => !i.gameObject.activeSelf);
            if(Item) Item.InitImmediately(name,pos);
            break;
        case "SpeedGun":
            Item =  list_Item_SpeedGun.FirstOrDefault(i => !i.gameObject.activeSelf);
            if(Item) Item.InitImmediately(name,pos);
            break;
        case "LaserGun":
            Item =  list_Item_LaserGun.FirstOrDefault(i => !i.gameObject.activeSelf);
            if(Item) Item.InitImmediately(name,pos);
            break;
        case "Bomb":
            Item =  list_Item_Bomb.FirstOrDefault(i => !i.gameObject.activeSelf);
            if(Item) Item.InitImmediately(name,pos);
            break;
        case "Barrier":
            Item =  list_Item_Barrier.FirstOrDefault(i => !i.gameObject.activeSelf);
            if(Item) Item.InitImmediately(name,pos);
            break;
        case "Invisible":
            Item =  list_Item_Invisible.FirstOrDefault(i => !i.gameObject.activeSelf);
            if(Item) Item.InitImmediately(name,pos);
            break;
        case "SpeedUp":
            Item =  list_Item_SpeedUp.FirstOrDefault(i => !i.gameObject.activeSelf);
            if(Item) Item.InitImmediately(name,pos);
            break;
        case "SpeedDown":
            Item =  list_Item_SpeedDown.FirstOrDefault(i => !i.gameObject.activeSelf);
            if(Item) Item.InitImmediately(name,pos);
            break;
        }
    }

    /// <summary>
    /// If all ten rails are active, nothing spawns and neither counter changes.
    /// </summary>
    public void SpawnRail(Vector3 pos){
        ItemRail =  list_Item_Rail.FirstOrDefault(r => !r.gameObject.activeSelf);

        if (ItemRail) {
            // The check runs before the increment, so the first recalculation happens on the
            // twelfth spawn and averages the eleven rails before it.
            if (spawnRailCount > 10) {
                itemRailAverage = (float)totalRailCount / (float)spawnRailCount;

                // Example: eleven rails totalling 165 average 15, which is below 17, so every
                // later rail gets 10 extra until the average reaches 17 again. The unboosted
                // counts in ItemRailScript average 235/12, about 19.6, so the bonus only follows a
                // low run.
                if (itemRailAverage < 17) {
                    railFix = 10;
                } else {
                    railFix = 0;
                }
            }
            spawnRailCount++;	

            // Init returns the count actually shown, bonus included, so past bonuses feed into
            // later averages.
            totalRailCount += ItemRail.Init (pos, railFix);  
        }
    }
}
