/*
 * Reports this checkpoint's number to the parent TutorialManager when the player touches it, then
 * deactivates itself so it reports only once.
 */
using UnityEngine;

public class TutorialCheckPosScript : MonoBehaviour
{
	public int checkPosNumber;
	private TutorialManager sc_TutorialManager;

	void Start () {
		sc_TutorialManager = GetComponentInParent<TutorialManager>();
	}

	void OnCollisionEnter(Collision col)
	{
		if(col.gameObject.tag == "Player")
		{
			sc_TutorialManager.PassCheckPoint(checkPosNumber);
			gameObject.SetActive(false);
		}
	}
}
