/*
 * Tracks how many rails the player may still place and shows the count as digit objects that
 * follow the camera. UpdateRail_UI applies a change, caps the count at 100, passes it to the
 * scene's rail generator, and shows one digit object per place from lists indexed by digit.
 */
using UnityEngine;
using System.Collections.Generic;

public class RailCounterScript : MonoBehaviour {
	#region variable
	Transform transf_RailCounter, transf_Camera;
	public RailGenerator sc_RailGenerator;

	public Material mat_number;
	public List<GameObject> list_One, list_Ten, list_Hundred;
	GameObject preNum_One, preNum_Ten, preNum_Hundred;
	int one, ten, hundred;
	int usableRails = 30;
	
	bool railChecker;
	Vector3 cameraDefaultPos;
	
	// Declare Script
	TutorialManager sc_TutorialManager;

	public Color color_Orange;
	bool assistArrow_1Count;
	#endregion
	
	void Awake()
	{
		// Zero digits start hidden; UpdateRail_UI shows them only where the count needs them.
		list_One[0].SetActive(false);
		list_Ten[0].SetActive(false);
		list_Hundred[0].SetActive(false);
		sceanName = Application.loadedLevelName;
		if(sceanName.Contains("Tutorial"))
		{
			isTutorial = true;
		}
	}
	
	string sceanName;
	bool isTutorial;
	void Start () {
		transf_RailCounter = GetComponent<Transform>();
		transf_Camera = Camera.main.GetComponent<Transform>();
		cameraDefaultPos = transf_Camera.position;

		// Tutoiral
		if(isTutorial)
		{
			sc_TutorialManager = GameObject.Find("TutorialManager").GetComponent<TutorialManager>();
			// Outside tutorial scenes the count stays 30, and the digits are not drawn until the
			// first call to UpdateRail_UI.
			if(sceanName=="Tutorial_0")
			{
				usableRails = 12;
			}
			else if (sceanName=="Tutorial_1")
			{
				usableRails = 10;
			}
			else
			{
				usableRails = 30;
			}
			UpdateRail_UI(0);
			railChecker = true;
		}
	}
	
	void Update () {
		// Keeps the counter offset by however far the camera has moved since Start.
		transf_RailCounter.position = transf_Camera.position - cameraDefaultPos;
	}
	
	public int RailCount
	{
		get { return usableRails; }
	}
	
	public void UpdateRail_UI(int num)
	{
		usableRails  += num;
		// railChecker is set only in tutorial scenes, so only there does a count of exactly zero
		// stop the cart.
		if(railChecker && usableRails==0)
		{
			sc_TutorialManager.StopCart(false);
		}
		if(usableRails>100)
		{
			usableRails = 100;
		}
		if(isTutorial)
		{
			GameObject.Find("RailGenerator").GetComponent<RailGenerator_Tutorial>().UpdateUsableRails(usableRails);
		}
		else
		{
			sc_RailGenerator.GetComponent<RailGenerator>().UpdateUsableRails(usableRails);
		}
		if(usableRails <= 10){
			mat_number.color = Color.red;
		}
		else{
			mat_number.color = color_Orange;
		}
		
		
		// Example: 47 gives one 7, ten 4 and hundred 0, so the hundreds digit is skipped. 100
		// gives 0, 0 and 1, so all three digits show.
		one = usableRails%10;
		ten = Mathf.FloorToInt(usableRails/10)%10;
		hundred = Mathf.FloorToInt(usableRails/100)%10;
		
		// 지정
		// One
		if(!(preNum_One==null))
			preNum_One.SetActive(false);
		preNum_One = list_One[one];
		preNum_One.SetActive(true);
		
		// Ten
		if(!(preNum_Ten==null))
			preNum_Ten.SetActive(false);
		if(ten==0 && hundred==0)
			return;
		preNum_Ten = list_Ten[ten];
		preNum_Ten.SetActive(true);
		
		// Hundred
		if(!(preNum_Hundred==null))
			preNum_Hundred.SetActive(false);
		if(hundred==0)
			return;
		preNum_Hundred = list_Hundred[hundred];
		preNum_Hundred.SetActive(true);
	}
}
