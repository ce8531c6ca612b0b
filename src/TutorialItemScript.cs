/*
 * Runs two kinds of tutorial pickup, chosen by itemName. A Rail pickup shows its rail count; when
 * the player enters its trigger, it passes the count to the rail counter and frees its map cell.
 * An Orb cycles through its child items every 0.1 s. When hit by the player or a bullet, it
 * reports to the TutorialManager, bursts particles and drops an invisibility item. Both kinds spin
 * continuously.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialItemScript : MonoBehaviour
{
	public string itemName;
	public int railNumber;

	public GameObject[] items;
	public ParticleSystem prtcl_Orb;
	public GameObject item_Invisible;

	private Transform transf_Item;
	private TextMesh txmesh_RailCount;
	private Transform transf_Target;

	/// <summary>
	/// Copied from railNumber at Start and used only by Rail pickups.
	/// </summary>
	private int railCount;

	private float rotateSpeed = 90;
	private float rotateTimer;

	private int randomItemCounter;
	private float itemChangeSpeed = 0.1f;
	/// <summary>
	/// itemNumList is not read by this class.
	/// </summary>
	private List<int>itemNumList = new List<int>{0,1,2,3,4,5,6,7,8,};

	// Use this for initialization
	void Start()
	{
		transf_Item = GetComponent<Transform>();

		switch(itemName)
		{
		case "Rail":
			txmesh_RailCount = GetComponentInChildren<TextMesh>();
			railCount = railNumber;
			txmesh_RailCount.text = railCount.ToString();
			break;

		case "Orb":
			StartCoroutine ("ChangeItems");
			break;
		}
	}

	// Update is called once per frame
	void Update()
	{

		rotateTimer += Time.deltaTime;
		// The angle grows with total elapsed time at 90° per second, while x stays at 270.
		transf_Item.eulerAngles = new Vector3(270, rotateTimer * rotateSpeed, 0);

	}

	IEnumerator ChangeItems ()
	{
		// items needs at least one entry. Exactly one entry is active at a time, wrapping from the
		// last back to index 0.
		items [randomItemCounter].SetActive (true);
		yield return new WaitForSeconds (itemChangeSpeed);

		while (true) 
		{
			items [randomItemCounter].SetActive (false);

			randomItemCounter++;
			if (randomItemCounter >= items.Length) 
			{
				randomItemCounter = 0;
			}

			items [randomItemCounter].SetActive (true);

			yield return new WaitForSeconds (itemChangeSpeed);
		}
	}

	void OnTriggerEnter(Collider col)
	{
		if(col.tag == "Player" && itemName == "Rail")
		{
			GameObject.FindWithTag("Audio").GetComponent<AudioManager>().PlaySE("GetItem");
			GameObject.Find("RailCounter").GetComponent<RailCounterScript>().UpdateRail_UI(railCount);
			// Sets the pickup's own grid cell to 1 so the rabbits, which only step onto cells
			// reading 1, may enter it.
			GameObject.FindWithTag("MapGenerator").GetComponent<MapGenerator>().SetMapListNum(Mathf.RoundToInt(transf_Item.position.z), Mathf.RoundToInt(transf_Item.position.x), 1);
			Delete();
		}
	}

	void OnCollisionEnter(Collision col)
	{
		if(col.gameObject.tag == "Player" || col.gameObject.tag == "Bullet")
		{
			if (itemName == "Orb") 
			{
				Broke ();
			}
		}
	}

	void Broke()
	{
		// Reports id 0 to the TutorialManager, found by object name, before the orb disappears.
		GameObject.Find ("TutorialManager").GetComponent<TutorialManager> ().CheckPropDestroyed (0);
		prtcl_Orb.transform.position = transf_Item.position;
		prtcl_Orb.Emit (50);
		item_Invisible.GetComponent<ItemScript> ().InitImmediately ("Invisible", transf_Item.position);
		gameObject.SetActive (false);
	}

	void Delete()
	{
		GameObject.FindWithTag("MapGenerator").GetComponent<MapGenerator>().SetMapListNum(Mathf.RoundToInt(transf_Item.position.z), Mathf.RoundToInt(transf_Item.position.x), 1);
		gameObject.SetActive(false);
	}
}
