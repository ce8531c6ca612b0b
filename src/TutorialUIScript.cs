/*
 * Builds and drives the tutorial scene's on-screen UI: a white fade-in, mode and pause buttons,
 * and a pause screen with mute, low-battery, graphic-quality and button-side toggles. Start reads
 * saved settings from GameManager and AudioManager, applies them to icons, labels and screen
 * resolution, then starts the fade. When the fade completes, iTween calls StartGame, which starts
 * the tutorial and shows the button set for the chosen side. OnPause switches between paused and
 * running by flipping time scale, blur, BGM and buttons. Each settings toggle flips a 0/1 state
 * and updates the visuals from the value it had before.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialUIScript : MonoBehaviour {
		
	public Light dLight;
	public RailGenerator_Tutorial sc_RailGenerator;
	public BulletGenerator_Tutorial sc_BulletGenerator_Tutorial;
	public UITimerScript sc_UITimerScript;
	private AudioManager sc_AudioManager;
	
	public GameObject go_FadePanel;
	public GameObject go_RailModeButton_L;
	public GameObject go_ShootModeButton_L;
	public GameObject go_RailModeButton_R;
	public GameObject go_ShootModeButton_R;
	public GameObject go_PauseButton_L;
	public GameObject go_PauseButton_R;
	public GameObject go_PauseScreen;

	public Image im_MuteButton;
	public Image im_LowBatteryButton;
	public Text tx_GraphicQualityText;
	private Image image_FadePanel;

	public Text tx_ButtonPosText;

	/// <summary>
	/// Chooses which of the two button sets (_L or _R) is shown; ButtonPosition 0 means left.
	/// </summary>
	private bool isButtonLeft = true;
	private bool gameStart;
	private bool pausing;
	private TutorialManager sc_TutorialManager;
	/// <summary>
	/// Native screen size, recorded in Start so the "よい" quality setting can restore it after a
	/// lower resolution was set.
	/// </summary>
	private int defaultScreenHeight;
	private int defaultScreenWidth;


	void Start () {
		sc_AudioManager = GameObject.FindWithTag("Audio").GetComponent<AudioManager>();
		image_FadePanel = go_FadePanel.GetComponent<Image> ();

		isButtonLeft = (GameManager.instance.ButtonPosition == 0)? true:false;

		int state = AudioManager.instance.muteState;
		if(state == 0){
			im_MuteButton.enabled = false;
		}else{
			im_MuteButton.enabled = true;
		}

		state = GameManager.instance.lowBatteryState;
		if(state == 0){
			im_LowBatteryButton.enabled = false;
		}else{
			im_LowBatteryButton.enabled = true;
		}

		// Read before any SetResolution call in this method, so these hold the size the scene
		// started with.
		defaultScreenHeight = Screen.height;
		defaultScreenWidth = Screen.width;
		state = GameManager.instance.GraphicQuality;
		if(state == 0){
			tx_GraphicQualityText.text = "よい";
			Screen.SetResolution(defaultScreenWidth, defaultScreenHeight, true);
		}else{
			tx_GraphicQualityText.text = "ふつう";
			// Caps the height at 1024 and keeps the aspect ratio: a 2048x1536 screen gives scale
			// 0.667 and becomes 1365x1024, while a 720-high screen gives 1.42, clamped to 1, and
			// keeps its size.
			float scale = 1024f / Screen.height;
			if(scale > 1f){
				scale = 1f;
			}
			int width = (int)(Screen.width * scale);
			int newHeight = (int)(Screen.height * scale);
			Screen.SetResolution(width, newHeight, true, 15);
		}

		state = GameManager.instance.ButtonPosition;
		if(state == 0){
			tx_ButtonPosText.text = "ひだり";
		}else{
			tx_ButtonPosText.text = "みぎ";
		}

		FadeIn ();

		// StartGame uses this, but it only runs when the one-second fade finishes, so the lookup
		// here is done by then.
		sc_TutorialManager = GameObject.Find("TutorialManager").GetComponent<TutorialManager>();

	}
		
	void Update () {
	}

	/// <summary>
	/// When the app goes to the background it pauses, unless it is already paused or the tutorial
	/// is showing a speech bubble.
	/// </summary>
	void OnApplicationPause( bool flag ) {
		if( flag == true )
		{
			if(pausing==false && !sc_TutorialManager.isShowBabble)
			{
				OnPause();
			}
		}
	}
			 
	void FadeIn(){
		go_FadePanel.SetActive (true);
		// iTween finds the update and completion methods by name, so renaming SetValueForIn or
		// StartGame breaks the fade.
		iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 1.0f, "onupdate", "SetValueForIn", "oncomplete", "StartGame"));
	}
	
	/// <summary>
	/// Sets a white overlay whose alpha falls from 1 to 0, revealing the scene.
	/// </summary>
	void SetValueForIn(float alpha){
		image_FadePanel.color = new Color (1f, 1f, 1f, alpha);
	}

	void EndWhiteFade(){
		go_FadePanel.SetActive (false);
	}

	void StartGame(){
		sc_TutorialManager.StartTutorial ();
		go_FadePanel.SetActive (false);
		if (isButtonLeft) {
			go_RailModeButton_L.SetActive (true);
			go_ShootModeButton_L.SetActive (true);
			go_PauseButton_L.SetActive (true);
		} else {
			go_RailModeButton_R.SetActive (true);
			go_ShootModeButton_R.SetActive (true);
			go_PauseButton_R.SetActive (true);
		}

		gameStart = true;
	}

	//Mode Button
	public void RailModeSwitch(bool onoff){
		if (onoff == true) {
			if(sc_BulletGenerator_Tutorial.SHOOT_MODE==false){
				sc_RailGenerator.RAIL_MODE = true;
			}else{
				sc_RailGenerator.RAIL_MODE = false;
			}
		} else {
			sc_RailGenerator.RAIL_MODE = false;
		}
	}

	public void ShootModeSwitch(bool onoff){
		if (onoff == true) {
			if(sc_RailGenerator.RAIL_MODE==false){
				sc_BulletGenerator_Tutorial.SHOOT_MODE = true;
			}else{
				sc_BulletGenerator_Tutorial.SHOOT_MODE = false;
			}
		} else {
			sc_BulletGenerator_Tutorial.SHOOT_MODE = false;
		}
	}

	public void ChangeStageFade(){
		go_FadePanel.SetActive (true);
		iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 0.3f, "onupdate", "SetValueForIn", "oncomplete", "EndWhiteFade"));
	}

	//Top UI Button
	public void OnPauseButton(){
		if (pausing == true) {
			//Continue
			sc_UITimerScript.CountStart (3); //3秒後に、対象メソッド発火(ここではポーズ解除)のメソッド実行
			// Only the pause screen is hidden here; time scale and buttons stay paused until
			// OnPause runs again.
			go_PauseScreen.SetActive (false);
		} else {
			//ポーズ
			OnPause ();
		}
	}

	//Pause
	public void OnPause(){
		//Pause Option
		if (pausing == true) {
			//Unpause
			Time.timeScale = 1f;
			Camera.main.GetComponent <UnityStandardAssets.ImageEffects.BlurOptimized> ().enabled = false;
			sc_AudioManager.ControllBGM ("UnPause");
			// Both sides are set, so a side change made with ChangeButtonPos while paused takes
			// effect on resume.
			if (isButtonLeft) {
				go_RailModeButton_R.SetActive (false);
				go_ShootModeButton_R.SetActive (false);
				go_PauseButton_R.SetActive (false);
				go_RailModeButton_L.SetActive (true);
				go_ShootModeButton_L.SetActive (true);
				go_PauseButton_L.SetActive (true);
			} else {
				go_RailModeButton_L.SetActive (false);
				go_ShootModeButton_L.SetActive (false);
				go_PauseButton_L.SetActive (false);
				go_RailModeButton_R.SetActive (true);
				go_ShootModeButton_R.SetActive (true);
				go_PauseButton_R.SetActive (true);
			}
			pausing = false;
			sc_TutorialManager.ManageShowTalkBabbleButton(true);
		} else {
			//Pause
			Time.timeScale = 0f;
			// timeScale 0 freezes gameplay that uses scaled time; blur is laid over the frozen
			// scene.
			Camera.main.GetComponent <UnityStandardAssets.ImageEffects.BlurOptimized> ().enabled = true;
			sc_AudioManager.ControllBGM ("Pause");
			sc_AudioManager.PlaySE ("Pause");
			go_PauseScreen.SetActive (true);
			if (isButtonLeft) {
				go_RailModeButton_L.SetActive (false);
				go_ShootModeButton_L.SetActive (false);
				go_PauseButton_L.SetActive (false);
			} else {
				go_RailModeButton_R.SetActive (false);
				go_ShootModeButton_R.SetActive (false);
				go_PauseButton_R.SetActive (false);
			}
			pausing = true;
			// Paired with the true call in the resume branch, so the talk bubble button is usable
			// only while running.
			sc_TutorialManager.ManageShowTalkBabbleButton(false);
		}

	}

	//Mute Settingボタン
	public void MuteSetting(){
		// The icon is shown when the new state is 1, matching Start, where a non-zero muteState
		// shows it.
		int muteState = AudioManager.instance.muteState;
		int turnTo = (muteState == 0)? 1:0;
		AudioManager.instance.MuteSetting (turnTo);

		if (muteState == 0) {
			im_MuteButton.enabled = true;
		} else {
			im_MuteButton.enabled = false;
		}
	}

	//Low Battery Settingボタン
	public void LowBatterySetting(){
		int state = GameManager.instance.lowBatteryState;
		int turnTo = (state == 0)? 1:0;
		GameManager.instance.LowBatterySetting (turnTo);

		// state is the value before the toggle, so 1 means low battery was on and is now off:
		// shadows, bloom and fog return and the icon hides.
		if (state == 1) { //ON
			im_LowBatteryButton.enabled = false;
			dLight.shadows = LightShadows.Hard;
			Camera.main.GetComponent <UnityStandardAssets.ImageEffects.Bloom>().enabled = true;
			RenderSettings.fog = true;
		} else { //OFF
			im_LowBatteryButton.enabled = true;
			dLight.shadows = LightShadows.None;
			Camera.main.GetComponent <UnityStandardAssets.ImageEffects.Bloom>().enabled = false;
			RenderSettings.fog = false;
		}
	}

	public void GraphicQualitySetting(){
		int state = GameManager.instance.GraphicQuality;
		int turnTo = (state == 0)? 1:0;
		GameManager.instance.GraphicQuality = turnTo;

		// As above, state is the old value: 1 means switching to full quality at the size recorded
		// in Start.
		if(state == 1){
			tx_GraphicQualityText.text = "よい";
			Screen.SetResolution(defaultScreenWidth, defaultScreenHeight, true);
		}else{
			tx_GraphicQualityText.text = "ふつう";
			float scale = 1024f / Screen.height;
			if(scale > 1f){
				scale = 1f;
			}
			int width = (int)(Screen.width * scale);
			int newHeight = (int)(Screen.height * scale);
			Screen.SetResolution(width, newHeight, true, 15);
		}
	}

	public void ChangeButtonPos(){
		int state = GameManager.instance.ButtonPosition;
		int turnTo = (state == 0)? 1:0;
		GameManager.instance.ButtonPosition = turnTo;
		// Only the label and flag change; the visible buttons swap sides when OnPause resumes.
		if(state == 1){
			tx_ButtonPosText.text = "ひだり";
			isButtonLeft = true;
		}else{
			tx_ButtonPosText.text = "みぎ";
			isButtonLeft = false;
		}
	}

	public void EndTutorial(){
		// Hides only the set for the current side.
		if (isButtonLeft) {
			go_RailModeButton_L.SetActive (false);
			go_ShootModeButton_L.SetActive (false);
			go_PauseButton_L.SetActive (false);
		} else {
			go_RailModeButton_R.SetActive (false);
			go_ShootModeButton_R.SetActive (false);
			go_PauseButton_R.SetActive (false);
		}
	}
}
