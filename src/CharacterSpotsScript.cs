/*
 * Title-screen handler that enlarges the spot of the chosen character and, when a Player-tagged
 * collider is clicked, opens an info panel with a spinning model; the next click closes it. Clicks
 * count only on the default title screen while the chosen character is unlocked. switchTimer
 * spaces open and close at least 0.1 s apart, and ChangeSpotSize tweens the spots with iTween.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CharacterSpotsScript : MonoBehaviour 
{
	public List<GameObject> list_Spot;
	public List<GameObject> list_Chara;

	public GameObject go_LevelUpScreen;
	public GameObject go_SettingScreen;
	public Image im_CharaInfo;
	public Image im_FadePanel;

	private Transform transf_DetailCharacter;

	private bool showingInfoScreen = false;
	/// <summary>
	/// Set to 0.1 on each open or close and lowered every frame; clicks act only once it is below
	/// zero.
	/// </summary>
	private float switchTimer = 0f;
	
	private int characterNum;
	[System.NonSerialized]
	public bool isGameStart = false;
	private bool isDefaultTitleScreen = true;
	
	void Start()
	{
		characterNum = CharacterManager.instance.UsingCharacterNum;

		for (int i = 0; i < list_Spot.Count; i++)
		{
			if (i == characterNum)
				list_Spot[i].GetComponent<Transform>().localScale = new Vector3(0.12f, 0.12f, 0.12f);
			else
			 	list_Spot[i].GetComponent<Transform>().localScale = new Vector3(0.06f, 0.06f, 0.06f);
		}
	}

	void Update()
	{
		if (isGameStart)
			return;

		if (Input.GetMouseButtonDown(0) && isDefaultTitleScreen && 
			CharacterManager.instance.CheckEnableCharacter(characterNum))
		{
			// レイを作る
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

			// レイの当たったオブジェクトの情報を格納する箱
			RaycastHit hit;

			//もしカメラから飛ばしたレイがブロックに当たったら
			if (Physics.Raycast(ray, out hit, 100))
			{
				if (!showingInfoScreen && switchTimer < 0 && hit.collider.tag == "Player")
				{
					showingInfoScreen = true;
					im_FadePanel.gameObject.SetActive(true);
					im_FadePanel.color = new Color(1f, 1f, 1f, 0.3f);
					im_CharaInfo.GetComponent<Animator>().SetTrigger("Show_t");
					switchTimer = 0.1f;
					// The model for characterNum is reset to face 180 degrees before it is shown.
					transf_DetailCharacter = list_Chara[characterNum].GetComponent<Transform>();
					transf_DetailCharacter.eulerAngles = new Vector3(0f, 180f, 0f);
					transf_DetailCharacter.gameObject.SetActive(true);
				}
				else if (showingInfoScreen && switchTimer < 0)
				{
					showingInfoScreen = false;
					im_CharaInfo.GetComponent<Animator>().SetTrigger("Hide_t");
					im_FadePanel.color = new Color(1f, 1f, 1f, 0f);
					im_FadePanel.gameObject.SetActive(false);
					switchTimer = 0.1f;
					transf_DetailCharacter.gameObject.SetActive(false);
				}
			}
			else
			{
				// A click that hits nothing still closes an open panel.
				if (showingInfoScreen && switchTimer < 0)
				{
					showingInfoScreen = false;
					im_CharaInfo.GetComponent<Animator>().SetTrigger("Hide_t");
					im_FadePanel.color = new Color(1f, 1f, 1f, 0f);
					im_FadePanel.gameObject.SetActive(false);
					switchTimer = 0.1f;
					transf_DetailCharacter.gameObject.SetActive(false);
				}
			}
		}

		switchTimer -= Time.deltaTime;

		if (showingInfoScreen && switchTimer < 0)
		{
			// Spins the shown model at 90 degrees per second while the panel is open.
			transf_DetailCharacter.Rotate(Vector3.up * 90f * Time.deltaTime);
		}
	}

	public void ChangeSpotSize(int num)
	{
		// Picking the current index does nothing; otherwise the old spot shrinks and the new one
		// grows over 0.3 s.
		if (num != characterNum)
		{
			iTween.ScaleTo(list_Spot[characterNum], new Vector3(0.06f, 0.06f, 0.06f), 0.3f);
			iTween.ScaleTo(list_Spot[num], new Vector3(0.12f, 0.12f, 0.12f), 0.3f);

			characterNum = num;
		}
	}

	public void CanShowCharacterInfo(bool state)
	{
		// False makes Update ignore clicks.
		isDefaultTitleScreen = state;
	}
}
