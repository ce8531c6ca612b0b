using UnityEngine;
using System.Collections.Generic;

public class ResultScreenScript : MonoBehaviour {

	public List<GameObject> list_Chara;

	GameObject resultCharacter;

	/// <summary>
	/// Activates resultCharacter, the figure in list_Chara of the character in use.
	/// </summary>
	public void SetResultCharacter(){
		resultCharacter = list_Chara [CharacterManager.instance.UsingCharacterNum];
		resultCharacter.gameObject.SetActive (true);
	}
}
