/*
 * Keeps a life gauge of three icon groups in step with a life total from 0 to 6, and moves the
 * gauge with the camera. Start reads the starting total from whichever cart controller the scene
 * uses and records the camera's first position. Update then moves the gauge by the camera's offset
 * from that spot. LifePoint applies a change, clamps it, and shows one of three objects in each
 * group, so each group stands for two points.
 */
using UnityEngine;
using System.Collections.Generic;

public class LifeScript : MonoBehaviour {
	private Transform transf_LifeGage, transf_Camera;
	/// <summary>
	/// Each list must hold at least three objects: index 0 is shown when its group holds two
	/// points, index 1 for one point, and index 2 for none.
	/// </summary>
	public List<GameObject> list_Life_1, list_Life_2, list_Life_3;

	private Vector3 cameraDefaultPos;

	/// <summary>
	/// Starts from the player's Life_Point; the icons are not redrawn until the first LifePoint
	/// call.
	/// </summary>
	private int lifePoint;

	void Start () {
		transf_LifeGage = GetComponent<Transform> ();
		transf_Camera = Camera.main.GetComponent<Transform> ();
		cameraDefaultPos = transf_Camera.position;
		if(Application.loadedLevelName.Contains("Tutorial")){
			lifePoint = GameObject.FindWithTag ("Player").GetComponent<CartController_Tutorial> ().Life_Point;
		}else{
			lifePoint = GameObject.FindWithTag ("Player").GetComponent<CartController> ().Life_Point;
		}
	}
	
	// Update is called once per frame
	void Update () {
		// The gauge's position equals the camera's displacement since Start, so the gauge keeps
		// its place in view as the camera moves.
		transf_LifeGage.position = transf_Camera.position - cameraDefaultPos;
	}

	/// <summary>
	/// Adds num (negative for damage), clamps the total to 0..6 and redraws every group, returning
	/// true only when the total reaches 0. For example, 3 with num -2 gives 1: group 1 shows index
	/// 1, groups 2 and 3 show index 2, and false is returned.
	/// </summary>
	public bool LifePoint(int num) {
		lifePoint += num;

		if (lifePoint < 0) {
			lifePoint = 0;
		}else if(lifePoint > 6) {
			lifePoint = 6;
		}

		switch (lifePoint) {
		case 0:
			// Each loop turns on one object of a group and turns off the other two, so exactly one
			// state per group is visible.
			for (int i = 0; i < 3; i++) {
				if (i == 2)
					list_Life_1 [2].SetActive (true);
				else
					list_Life_1 [i].SetActive (false);
			}
			for (int i = 0; i < 3; i++) {
				if (i == 2)
					list_Life_2 [2].SetActive (true);
				else
					list_Life_2 [i].SetActive (false);
			}
			for (int i = 0; i < 3; i++) {
				if (i == 2)
					list_Life_3 [2].SetActive (true);
				else
					list_Life_3 [i].SetActive (false);
			}
			return true;
		case 1:
			for (int i = 0; i < 3; i++) {
				if (i == 1)
					list_Life_1 [1].SetActive (true);
				else
					list_Life_1 [i].SetActive (false);
			}
			for (int i = 0; i < 3; i++) {
				if (i == 2)
					list_Life_2 [2].SetActive (true);
				else
					list_Life_2 [i].SetActive (false);
			}
			for (int i = 0; i < 3; i++) {
				if (i == 2)
					list_Life_3 [2].SetActive (true);
				else
					list_Life_3 [i].SetActive (false);
			}
			break;
		case 2:
			for (int i = 0; i < 3; i++) {
				if (i == 0)
					list_Life_1 [0].SetActive (true);
				else
					list_Life_1 [i].SetActive (false);
			}
			for (int i = 0; i < 3; i++) {
				if (i == 2)
					list_Life_2 [2].SetActive (true);
				else
					list_Life_2 [i].SetActive (false);
			}
			for (int i = 0; i < 3; i++) {
				if (i == 2)
					list_Life_3 [2].SetActive (true);
				else
					list_Life_3 [i].SetActive (false);
			}
			break;
		case 3:
			for (int i = 0; i < 3; i++) {
				if (i == 0)
					list_Life_1 [0].SetActive (true);
				else
					list_Life_1 [i].SetActive (false);
			}
			for (int i = 0; i < 3; i++) {
				if (i == 1)
					list_Life_2 [1].SetActive (true);
				else
					list_Life_2 [i].SetActive (false);
			}
			for (int i = 0; i < 3; i++) {
				if (i == 2)
					list_Life_3 [2].SetActive (true);
				else
					list_Life_3 [i].SetActive (false);
			}
			break;
		case 4:
			for (int i = 0; i < 3; i++) {
				if (i == 0)
					list_Life_1 [0].SetActive (true);
				else
					list_Life_1 [i].SetActive (false);
			}
			for (int i = 0; i < 3; i++) {
				if (i == 0)
					list_Life_2 [0].SetActive (true);
				else
					list_Life_2 [i].SetActive (false);
			}
			for (int i = 0; i < 3; i++) {
				if (i == 2)
					list_Life_3 [2].SetActive (true);
				else
					list_Life_3 [i].SetActive (false);
			}
			break;
		case 5:
			for (int i = 0; i < 3; i++) {
				if (i == 0)
					list_Life_1 [0].SetActive (true);
				else
					list_Life_1 [i].SetActive (false);
			}
			for (int i = 0; i < 3; i++) {
				if (i == 0)
					list_Life_2 [0].SetActive (true);
				else
					list_Life_2 [i].SetActive (false);
			}
			for (int i = 0; i < 3; i++) {
				if (i == 1)
					list_Life_3 [1].SetActive (true);
				else
					list_Life_3 [i].SetActive (false);
			}
			break;
		case 6:
			for (int i = 0; i < 3; i++) {
				if (i == 0)
					list_Life_1 [0].SetActive (true);
				else
					list_Life_1 [i].SetActive (false);
			}
			for (int i = 0; i < 3; i++) {
				if (i == 0)
					list_Life_2 [0].SetActive (true);
				else
					list_Life_2 [i].SetActive (false);
			}
			for (int i = 0; i < 3; i++) {
				if (i == 0)
					list_Life_3 [0].SetActive (true);
				else
					list_Life_3 [i].SetActive (false);
			}
			break;
		}

		// Every total above zero breaks out of the switch to here.
		return false;
	}


	public int CurrentLifePoint(){
		return lifePoint;
	}
}
