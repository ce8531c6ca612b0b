/*
 * Keeps fixed pools of prop and mushroom instances and hands out inactive ones on request. Awake
 * instantiates every pool once, parents each instance under this object and deactivates it. The
 * spawn methods pick a free instance from the pool that matches a name string, call its Init with
 * a position, life value and the particle system to use on destruction, and report whether one was
 * free. An instance counts as free while its GameObject is inactive, so it goes back to its pool
 * when its own script deactivates it. The prop and mush fields are scratch slots reused by every
 * call.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class PropGenerator : MonoBehaviour {

	/// <summary>
	/// Pool size for most prop kinds; volcanoes, colored barrels, parasols and mushrooms use their
	/// own counts.
	/// </summary>
	private const int MAX_Props = 10;

	public Object pf_Tree, pf_Stone, pf_LavaStone, pf_DeadTree, pf_Volcano, pf_Palm, pf_Barrel_Normal;
	/// <summary>
	/// Awake reads only the first three colored barrel prefabs, and takes one parasol per array
	/// entry.
	/// </summary>
	public Object[] pf_Barrel_Colored, pf_Parasol;
	public Object pf_RedMush, pf_PurpleMush, pf_DirtMush;
	public List<GameObject> list_Tree, list_Stone, list_LavaStone, list_DeadTree, list_Volcano, list_Palm, list_Barrel_Normal, list_Barrel_Colored, list_Parasol;
	public List<MushroomScript> list_RedMush, list_PurpleMush, list_DirtMush;
	public ParticleSystem prtcl_Tree, prtcl_Stone, prtcl_Barrel, prtcl_Parasol;
	/// <summary>
	/// Holds the last instance taken from or added to a pool; each call overwrites it, so it means
	/// nothing between calls.
	/// </summary>
	GameObject prop;
	MushroomScript mush;

	/// <summary>
	/// Runs before any spawn call can look into the pools. It appends to the lists, so any entries
	/// already in them stay and count as pool members.
	/// </summary>
	void Awake () {
		// Tree
		for(int i=0; i<MAX_Props; i++)
		{
			prop = (GameObject)Instantiate(pf_Tree);
			prop.transform.parent = transform;
			// Deactivated so that the spawn methods' FirstOrDefault sees it as free.
			prop.SetActive(false);
			list_Tree.Add (prop);
		}
		// Stone
		for(int i=0; i<MAX_Props; i++)
		{
			prop = (GameObject)Instantiate(pf_Stone);
			prop.transform.parent = transform;
			prop.SetActive(false);
			list_Stone.Add (prop);
		}
		// LavaStone
		for(int i=0; i<MAX_Props; i++)
		{
			prop = (GameObject)Instantiate(pf_LavaStone);
			prop.transform.parent = transform;
			prop.SetActive(false);
			list_LavaStone.Add (prop);
		}
		// DeadTree
		for(int i=0; i<MAX_Props; i++)
		{
			prop = (GameObject)Instantiate(pf_DeadTree);
			prop.transform.parent = transform;
			prop.SetActive(false);
			list_DeadTree.Add (prop);
		}
		// Volcano
		for(int i=0; i<2; i++)
		{
			prop = (GameObject)Instantiate(pf_Volcano);
			prop.transform.parent = transform;
			prop.SetActive(false);
			list_Volcano.Add (prop);
		}
		// Palm
		for(int i=0; i<MAX_Props; i++)
		{
			prop = (GameObject)Instantiate(pf_Palm);
			prop.transform.parent = transform;
			prop.SetActive(false);
			list_Palm.Add (prop);
		}
		// Barrel_Normal
		for(int i=0; i<MAX_Props; i++)
		{
			prop = (GameObject)Instantiate(pf_Barrel_Normal);
			prop.transform.parent = transform;
			prop.SetActive(false);
			list_Barrel_Normal.Add (prop);
		}
		// Barrel_Colored
		for(int i=0; i<3; i++)
		{
			// Makes three copies of each of the first three colored prefabs, giving nine entries
			// ordered by prefab.
			for(int j=0; j<3; j++)
			{
				prop = (GameObject)Instantiate(pf_Barrel_Colored[i]);
				prop.transform.parent = transform;
				prop.SetActive(false);
				list_Barrel_Colored.Add (prop);
			}
		}
		// Parasol
		foreach(Object element in pf_Parasol)
		{
			prop = (GameObject)Instantiate(element);
			prop.transform.parent = transform;
			prop.SetActive(false);
			list_Parasol.Add (prop);
		}
		// Mushroom
		for(int i=0; i<3; i++)
		{
			// The mushroom pools store the MushroomScript component rather than the GameObject, so
			// SpawnMush calls Init on it directly.
			mush = ((GameObject)Instantiate(pf_RedMush)).GetComponent<MushroomScript>();
			mush.transform.parent = transform;
			mush.gameObject.SetActive(false);
			list_RedMush.Add (mush);
		}
		for(int i=0; i<3; i++)
		{
			mush = ((GameObject)Instantiate(pf_PurpleMush)).GetComponent<MushroomScript>();
			mush.transform.parent = transform;
			mush.gameObject.SetActive(false);
			list_PurpleMush.Add (mush);
		}
		for(int i=0; i<3; i++)
		{
			mush = ((GameObject)Instantiate(pf_DirtMush)).GetComponent<MushroomScript>();
			mush.transform.parent = transform;
			mush.gameObject.SetActive(false);
			list_DirtMush.Add (mush);
		}
	}

	// Spawn
	public bool Spawn(string name, Vector3 pos, float lifePoint)
	{
		// Each case takes the first inactive instance in list order, so lower indexes are reused
		// first. It returns false when that pool is exhausted or the name matches no case.
		switch(name)
		{
		case "Tree":
			prop = list_Tree.FirstOrDefault(t => !t.activeSelf);
			if(prop)
			{
				prop.GetComponent<PropScript>().Init(name, pos, lifePoint, prtcl_Tree);
				return true;
			}
			else
			{
				return false;
			}
		case "Stone":
			prop = list_Stone.FirstOrDefault(s => !s.activeSelf);
			if(prop)
			{
				prop.GetComponent<PropScript>().Init(name, pos, lifePoint, prtcl_Stone);
				return true;
			}
			else
			{
				return false;
			}
		case "LavaStone":
			prop = list_LavaStone.FirstOrDefault(s => !s.activeSelf);
			if(prop)
			{
				// LavaStone passes the stone destruction particles.
				prop.GetComponent<PropScript>().Init(name, pos, lifePoint, prtcl_Stone);
				return true;
			}
			else
			{
				return false;
			}
		case "DeadTree":
			prop = list_DeadTree.FirstOrDefault(s => !s.activeSelf);
			if(prop)
			{
				// DeadTree passes the barrel destruction particles.
				prop.GetComponent<PropScript>().Init(name, pos, lifePoint, prtcl_Barrel);
				return true;
			}
			else
			{
				return false;
			}
		case "Palm":
			prop = list_Palm.FirstOrDefault(s => !s.activeSelf);
			if(prop)
			{
				prop.GetComponent<PropScript>().Init(name, pos, lifePoint, prtcl_Tree);
				return true;
			}
			else
			{
				return false;
			}
		case "Barrel":
			// Random.Range with ints excludes the upper bound, so it returns 0, 1 or 2. Two times
			// in three a normal barrel is taken, and one time in three a colored one.
			if(Random.Range(0,3)!=0)
			{
				prop = list_Barrel_Normal.FirstOrDefault(s => !s.activeSelf);
			}
			else
			{
				int barrelIndex;
				// Retries random slots until an inactive one turns up; if all nine colored barrels
				// are active, prop is left empty and no barrel spawns.
				do
				{
					barrelIndex = Random.Range(0, list_Barrel_Colored.Count);
				}
				while(list_Barrel_Colored[barrelIndex].activeSelf && list_Barrel_Colored.Any(s => !s.activeSelf));
				// Checked again because the loop also ends when no colored barrel is free, and
				// then an active one is still selected.
				prop = list_Barrel_Colored[barrelIndex].activeSelf ? null : list_Barrel_Colored[barrelIndex];
			}
			if(prop)
			{
				prop.GetComponent<PropScript>().Init(name, pos, lifePoint, prtcl_Barrel);
				return true;
			}
			else
			{
				return false;
			}
		case "Parasol":
			// Starts at a random slot and walks forward, wrapping after the last back to 0; if all
			// parasols are active, the walk stops and no parasol spawns.
			int parasolIndex = Random.Range(0,list_Parasol.Count);
			do
			{
				prop = list_Parasol[parasolIndex++];
				if(parasolIndex>=list_Parasol.Count)
				{
					parasolIndex = 0;
				}
			}
			while(prop.activeSelf && list_Parasol.Any(s => !s.activeSelf));
			// prop is still active here only when every parasol was active.
			if(!prop.activeSelf)
			{
				prop.GetComponent<PropScript>().Init(name, pos, lifePoint, prtcl_Parasol);
				return true;
			}
			else
			{
				return false;
			}
		default:
			return false;
		}
	}

	// SpawnMush
	public bool SpawnMush(string name, Vector3 pos, bool animation)
	{
		switch(name)
		{
		case "RedMush":
			// Mushrooms count as free by their GameObject's activeSelf, the same rule the props
			// use.
			mush = list_RedMush.FirstOrDefault(m => !m.gameObject.activeSelf);
			if(mush)
			{
				mush.Init(name, pos, animation);
				return true;
			}
			else
			{
				return false;
			}
		case "PurpleMush":
			mush = list_PurpleMush.FirstOrDefault(m => !m.gameObject.activeSelf);
			if(mush)
			{
				mush.Init(name, pos, animation);
				return true;
			}
			else
			{
				return false;
			}
		case "DirtMush":
			mush = list_DirtMush.FirstOrDefault(m => !m.gameObject.activeSelf);
			if(mush)
			{
				mush.Init(name, pos, animation);
				return true;
			}
			else
			{
				return false;
			}
		default:
			return false;
		}
	}

	// SpawnBigDeco
	public bool SpawnBigDeco(string name, Vector3 pos)
	{
		switch(name)
		{
		case "Volcano":
			prop = list_Volcano.FirstOrDefault(s => !s.activeSelf);
			if(prop)
			{
				// Volcanoes get a fixed life of 999 instead of a value from the caller.
				prop.GetComponent<PropScript>().Init(name, pos, 999.0f, prtcl_Stone);
				return true;
			}
			else
			{
				return false;
			}
		default:
			return false;
		}
	}

	// SpawnMush_Tutorial
	public void SpawnMush_Tutorial(string name, Vector3 pos, bool animation)
	{
		// Does the same lookup as SpawnMush, but only for RedMush and PurpleMush. It calls Init on
		// the result directly and returns nothing; any other name does nothing.
		switch(name)
		{
		case "RedMush":
			mush = list_RedMush.FirstOrDefault(m => !m.gameObject.activeSelf);
			mush.Init(name, pos, animation);
			break;
		case "PurpleMush":
			mush = list_PurpleMush.FirstOrDefault(m => !m.gameObject.activeSelf);
			mush.Init(name, pos, animation);
			break;
		}
	}
}
