/*
 * Keeps pools of ready-made enemies under this object, three of each of sixteen kinds, and hands
 * them out by name. Awake claims the static instance slot and fills every pool. Spawn finds the
 * first inactive member of the pool it is asked for and passes it a position and a life value
 * taken from EnemyLife. DestroyAllEnemies deactivates every active member. An enemy counts as free
 * only because its GameObject is inactive, so anything that deactivates an enemy returns it to its
 * pool. This class creates no enemies after Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class EnemyGenerator : MonoBehaviour
{
    /// <summary>
    /// Size of each pool. A fourth request for a kind while all three are active is dropped
    /// quietly, because Spawn finds no inactive member.
    /// </summary>
    const int MAX_Enemies = 3;

    /// <summary>
    /// Public static handle to the generator that won the check in Awake.
    /// </summary>
    public static EnemyGenerator instance;

    //Prefab
    public Object pf_Enemy_Goast;
    public Object pf_Enemy_Rabbit;
    public Object pf_Enemy_Penguin;
    public Object pf_Enemy_Snowman;
    public Object pf_Enemy_Cannon;
    public Object pf_Enemy_Scarecrow;
    public Object pf_Enemy_Bombman;
    public Object pf_Enemy_FlameDragon;
    public Object pf_Enemy_Seagull;
    public Object pf_Enemy_Rafflesia;
    public Object pf_Enemy_Phantom;
    public Object pf_Enemy_Shellfish;
    public Object pf_Enemy_Squid;
    public Object pf_Enemy_Deadtree;
    public Object pf_Enemy_RollingStone;
    public Object pf_Enemy_Priest;

    /// <summary>
    /// Awake fills these lists by appending. Any entries already assigned in the Inspector stay in
    /// the pool next to the three new ones, and Spawn can pick them too.
    /// </summary>
    public List<Enemy_GoastScript> list_Enemy_Goast;
    public List<Enemy_RabbitScript> list_Enemy_Rabbit;
    public List<Enemy_PenguinScript> list_Enemy_Penguin;
    /// <summary>
    /// The Snowman pool holds Enemy_RabbitScript components taken from the snowman prefab, so
    /// snowmen are set up through that script's Init.
    /// </summary>
    public List<Enemy_RabbitScript> list_Enemy_Snowman;
    public List<Enemy_CannonScript> list_Enemy_Cannon;
    public List<Enemy_ScarecrowScript> list_Enemy_Scarecrow;
    public List<Enemy_BombmanScript> list_Enemy_Bombman;
    public List<Enemy_FlameDragonScript> list_Enemy_FlameDragon;
    public List<Enemy_SeagullScript> list_Enemy_Seagull;
    public List<Enemy_RafflesiaScript> list_Enemy_Rafflesia;
    public List<Enemy_PhantomScript> list_Enemy_Phantom;
    public List<Enemy_ShellfishScript> list_Enemy_Shellfish;
    public List<Enemy_SquidScript> list_Enemy_Squid;
    public List<Enemy_DeadtreeScript> list_Enemy_Deadtree;
    public List<Enemy_RollingStoneScript> list_Enemy_RollingStone;
    public List<Enemy_PriestScript> list_Enemy_Priest;

    /// <summary>
    /// Scratch references reused by Awake and Spawn. Each use assigns before it reads, so they
    /// carry nothing from one call to the next.
    /// </summary>
    private Enemy_GoastScript EGoast;
    private Enemy_RabbitScript ERabbit;
    private Enemy_PenguinScript EPenguin;
    private Enemy_CannonScript ECannon;
    private Enemy_ScarecrowScript EScarecrow;
    private Enemy_BombmanScript EBombman;
    private Enemy_FlameDragonScript EFlameDragon;
    private Enemy_SeagullScript ESeagull;
    private Enemy_RafflesiaScript ERafflesia;
    private Enemy_PhantomScript EPhantom;
    private Enemy_ShellfishScript EShellfish;
    private Enemy_SquidScript ESquid;
    private Enemy_DeadtreeScript EDeadtree;
    private Enemy_RollingStoneScript ERollingStone;
    private Enemy_PriestScript EPriest;
    /// <summary>
    /// Base life for each kind, cast to float in Spawn. Several members share a number (Rabbit,
    /// Squid and Seagull are all 8), which C# enums allow. The cast only reads the number, so
    /// shared values don't clash.
    /// </summary>
    private enum EnemyLife
    {
        Goast = 7,
        Rabbit = 8,
        Squid = 8,
        Seagull = 8,
        Scarecrow = 9,
        Shellfish = 10,
        Penguin=11,
        Cannon=10,
        Snowman = 11,
        Phantom=13,
        Deadtree=12,
        Rafflesia=12,
        FlameDragon=14,
        RollingStone=15,
        Bombman=13,
        Priest=14
    }
    private const float ENEMY_LIFE_POINT_LEVEL = 1f;
    /// <summary>
    /// Last life value picked by Spawn. It is set before the pool lookup, so it changes even when
    /// no free enemy is found.
    /// </summary>
    private float lifePoint;

    void Awake()
    {
        // The first generator to wake becomes the shared instance; a later one destroys its own
        // GameObject.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        // Keeps the surviving generator alive across scene loads, along with the pooled enemies
        // parented under it by the loops below.
        DontDestroyOnLoad(instance);

        // Each loop builds three enemies of one kind and parents them here, so they survive scene
        // loads with the generator. It then deactivates them so Spawn sees them as free and
        // records them in that kind's list.
        for (int i = 0; i < MAX_Enemies; i++)
        {
            // Instantiate returns Object, so the cast needs the prefab to be a GameObject.
            // GetComponent returns null if the prefab lacks the script, and the next line would
            // then throw.
            EGoast = ((GameObject)Instantiate(pf_Enemy_Goast)).GetComponent<Enemy_GoastScript>();
            EGoast.transform.parent = transform;
            EGoast.gameObject.SetActive(false);
            list_Enemy_Goast.Add(EGoast);
        }

        for (int i = 0; i < MAX_Enemies; i++)
        {
            ERabbit = ((GameObject)Instantiate(pf_Enemy_Rabbit)).GetComponent<Enemy_RabbitScript>();
            ERabbit.transform.parent = transform;
            ERabbit.gameObject.SetActive(false);
            list_Enemy_Rabbit.Add(ERabbit);
        }

        for (int i = 0; i < MAX_Enemies; i++)
        {
            EPenguin = ((GameObject)Instantiate(pf_Enemy_Penguin)).GetComponent<Enemy_PenguinScript>();
            EPenguin.transform.parent = transform;
            EPenguin.gameObject.SetActive(false);
            list_Enemy_Penguin.Add(EPenguin);
        }

        for (int i = 0; i < MAX_Enemies; i++)
        {
            // Snowman instances are read through Enemy_RabbitScript and use the ERabbit scratch
            // field.
            ERabbit = ((GameObject)Instantiate(pf_Enemy_Snowman)).GetComponent<Enemy_RabbitScript>();
            ERabbit.transform.parent = transform;
            ERabbit.gameObject.SetActive(false);
            list_Enemy_Snowman.Add(ERabbit);
        }

        for (int i = 0; i < MAX_Enemies; i++)
        {
            ECannon = ((GameObject)Instantiate(pf_Enemy_Cannon)).GetComponent<Enemy_CannonScript>();
            ECannon.transform.parent = transform;
            ECannon.gameObject.SetActive(false);
            list_Enemy_Cannon.Add(ECannon);
        }

        for (int i = 0; i < MAX_Enemies; i++)
        {
            EScarecrow = ((GameObject)Instantiate(pf_Enemy_Scarecrow)).GetComponent<Enemy_ScarecrowScript>();
            EScarecrow.transform.parent = transform;
            EScarecrow.gameObject.SetActive(false);
            list_Enemy_Scarecrow.Add(EScarecrow);
        }

        for (int i = 0; i < MAX_Enemies; i++)
        {
            EBombman = ((GameObject)Instantiate(pf_Enemy_Bombman)).GetComponent<Enemy_BombmanScript>();
            EBombman.transform.parent = transform;
            EBombman.gameObject.SetActive(false);
            list_Enemy_Bombman.Add(EBombman);
        }
        
        for (int i = 0; i < MAX_Enemies; i++)
        {
            EFlameDragon = ((GameObject)Instantiate(pf_Enemy_FlameDragon)).GetComponent<Enemy_FlameDragonScript>();
            EFlameDragon.transform.parent = transform;
            EFlameDragon.gameObject.SetActive(false);
            list_Enemy_FlameDragon.Add(EFlameDragon);
        }
        
        for (int i = 0; i < MAX_Enemies; i++)
        {
            ESeagull = ((GameObject)Instantiate(pf_Enemy_Seagull)).GetComponent<Enemy_SeagullScript>();
            ESeagull.transform.parent = transform;
            ESeagull.gameObject.SetActive(false);
            list_Enemy_Seagull.Add(ESeagull);
        }
        
        for (int i = 0; i < MAX_Enemies; i++)
        {
            ERafflesia = ((GameObject)Instantiate(pf_Enemy_Rafflesia)).GetComponent<Enemy_RafflesiaScript>();
            ERafflesia.transform.parent = transform;
            ERafflesia.gameObject.SetActive(false);
            list_Enemy_Rafflesia.Add(ERafflesia);
        }
        
        for (int i = 0; i < MAX_Enemies; i++)
        {
            EPhantom = ((GameObject)Instantiate(pf_Enemy_Phantom)).GetComponent<Enemy_PhantomScript>();
            EPhantom.transform.parent = transform;
            EPhantom.gameObject.SetActive(false);
            list_Enemy_Phantom.Add(EPhantom);
        }
        
        for (int i = 0; i < MAX_Enemies; i++)
        {
            EShellfish = ((GameObject)Instantiate(pf_Enemy_Shellfish)).GetComponent<Enemy_ShellfishScript>();
            EShellfish.transform.parent = transform;
            EShellfish.gameObject.SetActive(false);
            list_Enemy_Shellfish.Add(EShellfish);
        }
        
        for (int i = 0; i < MAX_Enemies; i++)
        {
            ESquid = ((GameObject)Instantiate(pf_Enemy_Squid)).GetComponent<Enemy_SquidScript>();
            ESquid.transform.parent = transform;
            ESquid.gameObject.SetActive(false);
            list_Enemy_Squid.Add(ESquid);
        }
        
        for (int i = 0; i < MAX_Enemies; i++)
        {
            EDeadtree = ((GameObject)Instantiate(pf_Enemy_Deadtree)).GetComponent<Enemy_DeadtreeScript>();
            EDeadtree.transform.parent = transform;
            EDeadtree.gameObject.SetActive(false);
            list_Enemy_Deadtree.Add(EDeadtree);
        }
        for (int i = 0; i < MAX_Enemies; i++)
        {
            ERollingStone = ((GameObject)Instantiate(pf_Enemy_RollingStone)).GetComponent<Enemy_RollingStoneScript>();
            ERollingStone.transform.parent = transform;
            ERollingStone.gameObject.SetActive(false);
            list_Enemy_RollingStone.Add(ERollingStone);
        }
        for (int i = 0; i < MAX_Enemies; i++)
        {
            EPriest = ((GameObject)Instantiate(pf_Enemy_Priest)).GetComponent<Enemy_PriestScript>();
            EPriest.transform.parent = transform;
            EPriest.gameObject.SetActive(false);
            list_Enemy_Priest.Add(EPriest);
        }
    }

    /// <summary>
    /// Picks an idle pooled enemy of the named kind and starts it at pos with that kind's base
    /// life. The name must match a case label exactly, including case. Any other name falls through
    /// the switch and does nothing.
    /// </summary>
    public void Spawn(string name, Vector3 pos)
    {
        // Example: Spawn("Penguin", p) sets lifePoint to 11, finds the first inactive penguin and
        // calls its Init with p and 11. If all three penguins are active, nothing spawns.
        switch (name)
        {
            // The ghost kind is requested as "Ghost" and uses the Goast pool and life entry.
            case "Ghost":
                lifePoint = (float)EnemyLife.Goast;
                // FirstOrDefault scans in list order, so the lowest-index idle enemy is reused
                // first. It returns null when every member is active.
                EGoast = list_Enemy_Goast.FirstOrDefault(e => e.gameObject.activeSelf == false);
                // The Unity object test treats both null and a destroyed object as false, so a
                // missing or destroyed enemy is skipped without error.
                if (EGoast)
                {
                    EGoast.Init(pos, lifePoint);
                }
                break;

            case "Rabbit":
                lifePoint = (float)EnemyLife.Rabbit;
                ERabbit = list_Enemy_Rabbit.FirstOrDefault(e => e.gameObject.activeSelf == false);
                if (ERabbit)
                {
                    ERabbit.Init(pos, lifePoint);
                }
                break;
            case "Penguin":
                lifePoint = (float)EnemyLife.Penguin;
                EPenguin = list_Enemy_Penguin.FirstOrDefault(e => e.gameObject.activeSelf == false);
                if (EPenguin)
                {
                    EPenguin.Init(pos, lifePoint);
                }
                break;

            case "Snowman":
                lifePoint = (float)EnemyLife.Snowman;
                // Snowman requests fill the rabbit scratch field from the snowman pool and pass
                // the Snowman life of 11 to Enemy_RabbitScript.Init.
                ERabbit = list_Enemy_Snowman.FirstOrDefault(e => e.gameObject.activeSelf == false);
                if (ERabbit)
                {
                    ERabbit.Init(pos, lifePoint);
                }
                break;
                
            case "Cannon":
                lifePoint = (float)EnemyLife.Cannon;
                ECannon = list_Enemy_Cannon.FirstOrDefault(e => e.gameObject.activeSelf == false);
                if (ECannon)
                {
                    ECannon.Init(pos, lifePoint);
                }
                break;
                
            case "Scarecrow":
                lifePoint = (float)EnemyLife.Scarecrow;
                EScarecrow = list_Enemy_Scarecrow.FirstOrDefault(e => e.gameObject.activeSelf == false);
                if (EScarecrow)
                {
                    EScarecrow.Init(pos, lifePoint);
                }
                break;
                
            case "Bombman":
                lifePoint = (float)EnemyLife.Bombman;
                EBombman = list_Enemy_Bombman.FirstOrDefault(e => e.gameObject.activeSelf == false);
                if (EBombman)
                {
                    EBombman.Init(pos, lifePoint);
                }
                break;
                
            // FlameDragon gets 14, one of the highest base lives; only RollingStone at 15 is
            // higher.
            case "FlameDragon":
                lifePoint = (float)EnemyLife.FlameDragon;
                EFlameDragon = list_Enemy_FlameDragon.FirstOrDefault(e => e.gameObject.activeSelf == false);
                if (EFlameDragon)
                {
                    EFlameDragon.Init(pos, lifePoint);
                }
                break;
                
            case "Seagull":
                lifePoint = (float)EnemyLife.Seagull;
                ESeagull = list_Enemy_Seagull.FirstOrDefault(e => e.gameObject.activeSelf == false);
                if (ESeagull)
                {
                    ESeagull.Init(pos, lifePoint);
                }
                break;
                
            case "Rafflesia":
                lifePoint = (float)EnemyLife.Rafflesia;
                ERafflesia = list_Enemy_Rafflesia.FirstOrDefault(e => e.gameObject.activeSelf == false);
                if (ERafflesia)
                {
                    ERafflesia.Init(pos, lifePoint);
                }
                break;
                
            case "Phantom":
                lifePoint = (float)EnemyLife.Phantom;
                EPhantom = list_Enemy_Phantom.FirstOrDefault(e => e.gameObject.activeSelf == false);
                if (EPhantom)
                {
                    EPhantom.Init(pos, lifePoint);
                }
                break;
                
            case "Shellfish":
                lifePoint = (float)EnemyLife.Shellfish;
                EShellfish = list_Enemy_Shellfish.FirstOrDefault(e => e.gameObject.activeSelf == false);
                if (EShellfish)
                {
                    EShellfish.Init(pos, lifePoint);
                }
                break;
                
            case "Squid":
                lifePoint = (float)EnemyLife.Squid;
                ESquid = list_Enemy_Squid.FirstOrDefault(e => e.gameObject.activeSelf == false);
                if (ESquid)
                {
                    ESquid.Init(pos, lifePoint);
                }
                break;
                
            case "Deadtree":
                lifePoint = (float)EnemyLife.Deadtree;
                EDeadtree = list_Enemy_Deadtree.FirstOrDefault(e => e.gameObject.activeSelf == false);
                if (EDeadtree)
                {
                    EDeadtree.Init(pos, lifePoint);
                }
                break;
            // RollingStone has the highest base life, 15, and follows the same lookup as every
            // other case.
            case "RollingStone":
                lifePoint = (float)EnemyLife.RollingStone;
                ERollingStone = list_Enemy_RollingStone.FirstOrDefault(e => e.gameObject.activeSelf == false);
                if (ERollingStone)
                {
                    ERollingStone.Init(pos, lifePoint);
                }
                break;
            // Priest gets 14; like every case, it assigns lifePoint whether or not a free enemy
            // turns up.
            case "Priest":
                lifePoint = (float)EnemyLife.Priest;
                EPriest = list_Enemy_Priest.FirstOrDefault(e => e.gameObject.activeSelf == false);
                if (EPriest)
                {
                    EPriest.Init(pos, lifePoint);
                }
                break;
        }
    }

    /// <summary>
    /// Returns every pooled enemy to the free state Spawn looks for, by deactivating the ones now
    /// active. Enemies stay parented and allocated, so later Spawn calls can reuse them.
    /// </summary>
    public void DestroyAllEnemies()
    {
        // The activeSelf check skips enemies that are already idle. Each kind's loop works alone,
        // so the order of the loops doesn't matter.
        foreach (Enemy_GoastScript e in list_Enemy_Goast)
        {
            if (e.gameObject.activeSelf)
            {
                e.gameObject.SetActive(false);
            }
        }

        foreach (Enemy_RabbitScript e in list_Enemy_Rabbit)
        {
            if (e.gameObject.activeSelf)
            {
                e.gameObject.SetActive(false);
            }
        }

        foreach (Enemy_PenguinScript e in list_Enemy_Penguin)
        {
            if (e.gameObject.activeSelf)
            {
                e.gameObject.SetActive(false);
            }
        }
        // The Snowman pool is walked as Enemy_RabbitScript, matching the type it was filled with
        // in Awake.
        foreach (Enemy_RabbitScript e in list_Enemy_Snowman)
        {
            if (e.gameObject.activeSelf)
            {
                e.gameObject.SetActive(false);
            }
        }
        foreach (Enemy_CannonScript e in list_Enemy_Cannon)
        {
            if (e.gameObject.activeSelf)
            {
                e.gameObject.SetActive(false);
            }
        }
        foreach (Enemy_ScarecrowScript e in list_Enemy_Scarecrow)
        {
            if (e.gameObject.activeSelf)
            {
                e.gameObject.SetActive(false);
            }
        }
        foreach (Enemy_BombmanScript e in list_Enemy_Bombman)
        {
            if (e.gameObject.activeSelf)
            {
                e.gameObject.SetActive(false);
            }
        }
        foreach (Enemy_FlameDragonScript e in list_Enemy_FlameDragon)
        {
            if (e.gameObject.activeSelf)
            {
                e.gameObject.SetActive(false);
            }
        }
        foreach (Enemy_SeagullScript e in list_Enemy_Seagull)
        {
            if (e.gameObject.activeSelf)
            {
                e.gameObject.SetActive(false);
            }
        }
        foreach (Enemy_RafflesiaScript e in list_Enemy_Rafflesia)
        {
            if (e.gameObject.activeSelf)
            {
                e.gameObject.SetActive(false);
            }
        }
        foreach (Enemy_ShellfishScript e in list_Enemy_Shellfish)
        {
            if (e.gameObject.activeSelf)
            {
                e.gameObject.SetActive(false);
            }
        }
        // Phantom's loop comes after Shellfish here; only deactivation matters, so any order gives
        // the same result.
        foreach (Enemy_PhantomScript e in list_Enemy_Phantom)
        {
            if (e.gameObject.activeSelf)
            {
                e.gameObject.SetActive(false);
            }
        }
        foreach (Enemy_SquidScript e in list_Enemy_Squid)
        {
            if (e.gameObject.activeSelf)
            {
                e.gameObject.SetActive(false);
            }
        }
        foreach (Enemy_DeadtreeScript e in list_Enemy_Deadtree)
        {
            if (e.gameObject.activeSelf)
            {
                e.gameObject.SetActive(false);
            }
        }
        foreach (Enemy_RollingStoneScript e in list_Enemy_RollingStone)
        {
            if (e.gameObject.activeSelf)
            {
                e.gameObject.SetActive(false);
            }
        }
        // Priest is the last kind. Once this loop finishes, every member of all sixteen pools is
        // inactive.
        foreach (Enemy_PriestScript e in list_Enemy_Priest)
        {
            if (e.gameObject.activeSelf)
            {
                e.gameObject.SetActive(false);
            }
        }
    }
}
