using UnityEngine;
using System.Collections.Generic;

public class ResultScreenScript : MonoBehaviour {

	public List<GameObject> list_Chara;

	GameObject resultCharacter;

	/// <summary>
	/// Activates resultCharacter. list_Chara is not read here.
	/// </summary>
	public void SetResultCharacter(){
		resultCharacter.gameObject.SetActive (true);
	}
}
