/*
 * Runs the title screen UI. Start loads saved settings into the toggles, applies the resolution,
 * routes the tutorial or present flow by tutorial state, and unlocks character 1 by total score.
 * Public handlers wired to buttons open and close the level-up, settings, tutorial, illustrated
 * book, credit and unlock or purchase windows. Opening the level-up or settings panel blocks
 * character info on CharacterSpotsScript, and closing it unblocks it. Choosing a weapon stores its
 * number and cost in fields that the confirm handler later spends. Coroutines stagger button
 * animations 0.1 s apart and hold present windows open until a tap.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;


public class TitleUIScript : MonoBehaviour {

	/// <summary>
	/// Rich-text suffix added on every rewrite of the total-coin label, so the number and suffix
	/// are always rebuilt together.
	/// </summary>
	private const string ADD_TOP_COIN_TEXT = "<size=2><color=orange>コイン</color></size>";
	private const string TEXT_COIN_DETAIL = "<size=1>コイン</size>";
	/// <summary>
	/// Total score that unlocks character 1 in Start; OnShowUnlockDetailButton subtracts the
	/// current score from it to show what is left.
	/// </summary>
	private const int NEW_MUNYO_NEED_SCORE = 10000;

	public GameObject 		go_Filter;

	public Animator			anim_StartButton;
	public Animator			anim__LevelUpButton;
	public Animator			anim__SettingButton;
	public Animator			anim_LevelUpScreen;
	public Animator			anim_SettingScreen;

	public Text				tx_Babble;
	/// <summary>
	/// Indexed by the number passed to UpdateCharacterBabble, so that number must be 0 to 5.
	/// </summary>
	private readonly string[] BABBLE_TEXT = 
	{
		"初心者向け。カートの速度が最初は遅い。",
		"ごく普通のむーにょ。実力が試される。",
		"近くを通ると、宝箱が勝手に壊れる。",
		"回復以外のアイテムの効果が上がる。",
		"障害物に対する攻撃力が少し上がる。",
		"瀕死になると、速度が落ちる。",
	};

	public Button 			button_LevelUp;
	public Button			button_Start;
	public Button			button_Setting;

	public Image			im_StartButton_BG;
	public Image			im_StartButton_Icon;

	public Text				tx_TotalCoin;

	public Image			im_MuteButton;
	public Image 			im_LowBatteryButton;
	public Text				tx_GraphicQualityText;
	public Text				tx_ButtonPosText;
	public GameObject		go_RestoreButton;
	public GameObject		go_CreditWindow;

	public GameObject		go_DetailLevelUpWindow;
	public Text 			tx_WeaponDetailName;
	public Image[]			im_WeaponDetailIconArrray;
	public Text				tx_NextLevel;
	public Text 			tx_NeedCoin;
	public Text				tx_Requirement;
	public Button			button_OKLevelUp;
	public Image			im_OKLevelUp_BG;
	public Image			im_OKLevelUpButton;
	public Text				tx_OKLevelUp;

	public GameObject		go_StartButton;
	public GameObject		go_DetailButton;
	public GameObject[] 	array_UnlockDetailWindow;
	public Text 			tx_RestCoinToNewCharacter;
	public GameObject		go_BuyCharacterButton;
	public GameObject		go_BuyCharacterWindow;

	public GameObject		go_Tutorial;
	public GameObject		go_TutorialImage;
	public Image[]			array_TutorialImage;
	public Text[]			array_TutorialText;
	public Text				tx_NextTutorialButton;
	public GameObject		go_BackTutorialButton;

	public GameObject		go_PresentWindow;
	public GameObject		go_Present_Book;
	public GameObject		go_Present_Coin;
	public Text				tx_PresentCoin;

	public GameObject		go_LevelUpSign;

	public ParticleSystem 	prtcl_Confetti;
	public ParticleSystem 	prtcl_PresentLight;

	public GameObject		go_IllustratedBookWindow;
	public GameObject		go_PrePageButton;
	public GameObject		go_NextPageButton;
	public GameObject		go_IllustratedBookSign;
	public GameObject[]		array_BookPages;

	public TitleScript		sc_TitleScript;
	public TitleCharacterScript sc_TitleCharacterScript;
	public TitleUnityAdsScript sc_TitleUnityAdsScript;
	public CharacterSpotsScript sc_CharacterSpotsScript;
	public GunListScript	sc_GunListScript;

	/// <summary>
	/// Assigned only by UpdateUsableStartButton for character 1, and used by the unlock-detail open
	/// and close handlers, so that call must come first.
	/// </summary>
	private GameObject		go_UnlockDetailWindow;

	private bool 			isShowLevelUpWindow;		// レベルアップ画面を表示しているか
	private bool 			isShowSettingWindow;		// 設定画面を表示しているか

	/// <summary>
	/// Indexed by weapon number, with the same order as im_WeaponDetailIconArrray.
	/// OnChooseWeaponButton also reads the entry before weapons 1 to 4 as their prerequisite, so
	/// reordering changes requirements.
	/// </summary>
	private readonly string[] WEAPON_NAMES = 
	{
		"おれんじラピッド",
		"ぶるーロンガー",
		"ぐりーんブロード",
		"ぱすてるツイナー",
		"ぶらっくチャージャー",
		"ぱわーガン",
		"すぴーどガン",
		"れーざーガン",
		"バリア",
		"むてき",
		"ボム",
	};

	/// <summary>
	/// Recomputed on every weapon selection; true when the chosen weapon's prerequisite is not at
	/// level 5.
	/// </summary>
	private bool 			cantLevelUp = false;

	/// <summary>
	/// Tracks whether the selected character can start; while false, DefaultTitleButton leaves
	/// button_Start's interactable state untouched.
	/// </summary>
	private bool 			isUsableStartButton = true;
	/// <summary>
	/// Icon of the last chosen weapon, kept so the next choice can hide it and only one icon shows.
	/// </summary>
	private Image			pre_WeaponIcon = null;
	private int 			choosingWeaponNum;
	/// <summary>
	/// Cost of the selected weapon's next level, spent later by OnOKLevelUpButton.
	/// </summary>
	private int 			needCoin;
	private int 			defaultScreenHeight;
	private int 			defaultScreenWidth;

	// Illustrated Book
	private int 			showingPageNumber;

	// Tutorial
	private int				tutorialPage;

	/// <summary>
	/// Stops a second native dialog from opening while one is shown.
	/// </summary>
	private bool 			isShowingDialog = false;

	public void ResetData()
	{
	}

	void Awake()
	{
		go_RestoreButton.SetActive(false);
	}

	void Start()
	{
		// State 0 opens the tutorial with character info blocked; 1 plays the present animation; 2
		// only feeds the level-up hint check below.
		if (GameManager.instance.isClearTutorial == 0) {
			// チュートリアル
			sc_CharacterSpotsScript.CanShowCharacterInfo(false);
			go_Tutorial.SetActive(true);
		} else if (GameManager.instance.isClearTutorial == 1) {
			// プレゼント演出
			StartCoroutine("ShowTutorialPresent");
		}

		// 初期レベルアップのチュートリアル
		if (GameManager.instance.isClearTutorial == 2 && WeaponLevelManager.instance.LoadWeaponLevel (0) == 1) {
			// The hint shows only once the tutorial is cleared and weapon 0 is still at level 1;
			// the first confirmed level-up hides it.
			go_LevelUpSign.SetActive (true);
		} else {
			go_LevelUpSign.SetActive (false);
		}

		// 各種設定表示
		if(AudioManager.instance.muteState == 0){
			// The image is enabled while muted (state 1), matching what MuteSetting sets on
			// toggle.
			im_MuteButton.enabled = false;
		}else{
			im_MuteButton.enabled = true;
		}

		if(GameManager.instance.lowBatteryState == 0){
			im_LowBatteryButton.enabled = false;
		}else{
			im_LowBatteryButton.enabled = true;
		}

		// Captured before the resize below, so these keep the native size that
		// GraphicQualitySetting restores.
		defaultScreenHeight = Screen.height;
		defaultScreenWidth = Screen.width;
		if(GameManager.instance.GraphicQuality == 0){
			tx_GraphicQualityText.text = "よい";
			Screen.SetResolution(Screen.width, Screen.height, true, 15);
		}else{
			tx_GraphicQualityText.text = "ふつう";

			// Caps the height at 1024 and keeps the aspect ratio: 2560x1440 gives scale 0.711 and
			// 1820x1024; a 720-high screen gives 1.42, clamped to 1, so nothing changes.
			float scale = 1024f / Screen.height;

			if (scale > 1f) {
				scale = 1f;
			}

			int w = (int)(Screen.width * scale);
			int h = (int)(Screen.height * scale);

			Screen.SetResolution(w, h, true, 15);
		}

		if(GameManager.instance.ButtonPosition == 0){
			tx_ButtonPosText.text = "ひだり";
		}else{
			tx_ButtonPosText.text = "みぎ";
		}

		// 新キャラクター
		if(!CharacterManager.instance.CheckEnableCharacter(1) && GameManager.instance.TotalScore >= NEW_MUNYO_NEED_SCORE){
			CharacterManager.instance.SetEnableCharacter(1);
			sc_TitleCharacterScript.UpdateCharacterMaterial ();
			sc_TitleCharacterScript.UpdateSelectingCharacter ();
			sc_TitleCharacterScript.SetSelectedGun(WeaponLevelManager.instance.UsingGunNumer);
			go_BuyCharacterButton.SetActive (false);
			go_BuyCharacterWindow.SetActive (false);
			go_StartButton.SetActive (true);
		}

		tx_TotalCoin.text = GameManager.instance.TotalCoins.ToString() + ADD_TOP_COIN_TEXT;

	}

	void Update()
	{
		
		// The Android back key opens a native quit dialog; the flag keeps repeated presses from
		// stacking dialogs.
		if (Application.platform == RuntimePlatform.Android
			&& Input.GetKeyUp (KeyCode.Escape) 
			&& isShowingDialog == false) {
			// ネイティブアンドロイド
			isShowingDialog = true;

			MobileNativeDialog dialog = new MobileNativeDialog("終了メニュー", "アプリケーションを終了しますか？","終了","キャンセル");

			dialog.OnComplete += OnDialogClose;

		}
	}

	/// <summary>
	/// YES quits; NO clears the flag so the back key can open the dialog again.
	/// </summary>
	void OnDialogClose(MNDialogResult result) {
		switch(result) {
		case MNDialogResult.YES:
			Application.Quit();
			break;
		case MNDialogResult.NO:
			isShowingDialog = false;
			break;
		}
	}

	/// <summary>
	/// Hides the previous text, then shows the next image while images remain, and after that hides
	/// the whole image area. With 3 images and 5 texts: page 3 hides the images, page 4 shows the
	/// last text and relabels the button OK!, and the next press closes.
	/// </summary>
	public void NextTutorial()
	{
		tutorialPage ++;

		// The label marks the last page; tutorialPage has already been incremented here, and
		// ShowTutorial resets it.
		if (tx_NextTutorialButton.text == "OK!") {
			// チュートリアル終了
			go_Tutorial.SetActive (false);
			// Only a first-time run clears the tutorial and grants the present; replays just
			// close.
			if(GameManager.instance.isClearTutorial == 0){
				ClearTutorial ();
			}
			return;
		} else {
			go_BackTutorialButton.SetActive (true);
		}

		// テキスト裏返し
		array_TutorialText [tutorialPage - 1].enabled = false;

		// 最後の2ページ
		if (tutorialPage < array_TutorialImage.Length) {
			array_TutorialImage [tutorialPage].enabled = true;
		} else {
			go_TutorialImage.SetActive (false);
		}

		if (tutorialPage == array_TutorialText.Length - 1) {
			// OK
			array_TutorialText [tutorialPage].enabled = true;
			tx_NextTutorialButton.text = "OK!";
		} else {
			array_TutorialText [tutorialPage].enabled = true;
		}
	}

	/// <summary>
	/// Reverses NextTutorial. It restores the image area when the page has an image and hides the
	/// later image. Then it swaps the texts back, hiding the back button on page 0.
	/// </summary>
	public void BackTutorial()
	{
		tutorialPage --;

		if (tutorialPage == 0) {
			go_BackTutorialButton.SetActive (false);
		}

		if (tutorialPage <= array_TutorialImage.Length - 1) {
			array_TutorialImage [tutorialPage].enabled = true;
			go_TutorialImage.SetActive (true);
		}

		if (tutorialPage < array_TutorialImage.Length - 1) {
			array_TutorialImage [tutorialPage+1].enabled = false;
			array_TutorialImage [tutorialPage].enabled = true;
		}

		array_TutorialText [tutorialPage + 1].enabled = false;
		// Resetting the label cancels the OK! state, so the next press advances instead of
		// closing.
		tx_NextTutorialButton.text = "つぎへ";
		array_TutorialText [tutorialPage].enabled = true;
	}

	void ClearTutorial()
	{
		// Setting 2 before the present stops later replays from clearing again, and lets the next
		// Start show the level-up hint.
		GameManager.instance.isClearTutorial = 2;
		tx_TotalCoin.text = GameManager.instance.TotalCoins.ToString () + ADD_TOP_COIN_TEXT;

		StartCoroutine ("ShowTutorialPresent");
	}

	/// <summary>
	/// Resets to page 0 for a replay; the later images and the last text are hidden because a
	/// finished run leaves them enabled.
	/// </summary>
	public void ShowTutorial()
	{

		for (int i = 1; i < array_TutorialImage.Length; i++) {
			array_TutorialImage [i].enabled = false;
		}

		array_TutorialImage [0].enabled = true;
		array_TutorialText [array_TutorialText.Length - 1].enabled = false;
		array_TutorialText [0].enabled = true;

		go_TutorialImage.SetActive (true);
		go_BackTutorialButton.SetActive (false);
		tx_NextTutorialButton.text = "つぎへ";

		tutorialPage = 0;
		go_Tutorial.SetActive (true);
	}

	IEnumerator ShowTutorialPresent()
	{
		prtcl_Confetti.Play ();
		go_Present_Book.SetActive (true);
		go_Present_Coin.SetActive (false);
		go_PresentWindow.SetActive (true);
		prtcl_PresentLight.Play ();

		// Polls once a frame; the first press after the window opens closes it, after a 0.1 s
		// wait. Only then is character info unblocked.
		while(!Input.GetMouseButtonDown(0)){
			yield return null;
		}

		yield return new WaitForSeconds (0.1f);

		go_Present_Book.SetActive (false);
		go_PresentWindow.SetActive (false);
		prtcl_Confetti.Stop ();
		prtcl_PresentLight.Stop ();
		prtcl_PresentLight.Clear ();

		sc_CharacterSpotsScript.CanShowCharacterInfo (true);
	}

	public void OnShowIllustratedBook()
	{
		// Always reopens at page 0 with only the next button, whatever page was shown last.
		for (int i = 0; i < array_BookPages.Length; i++) {
			if (i == 0) {
				array_BookPages [i].SetActive (true);
			} else {
				array_BookPages [i].SetActive (false);
			}
		}

		showingPageNumber = 0;
		go_PrePageButton.SetActive (false);
		go_NextPageButton.SetActive (true);

		go_IllustratedBookWindow.SetActive (true);
	}

	public void OnNextPageButton()
	{
		AudioManager.instance.PlaySE ("TurnPage");
		array_BookPages [showingPageNumber].SetActive (false);

		showingPageNumber ++;
		array_BookPages [showingPageNumber].SetActive (true);

		go_PrePageButton.SetActive (true);

		// The end buttons are hidden at the first and last page, which keeps showingPageNumber
		// inside array_BookPages.
		if (showingPageNumber == array_BookPages.Length - 1) {
			go_NextPageButton.SetActive (false);
		}

	}

	public void OnPrePageButton()
	{
		AudioManager.instance.PlaySE ("TurnPage");
		array_BookPages [showingPageNumber].SetActive (false);

		showingPageNumber --;
		array_BookPages [showingPageNumber].SetActive (true);

		go_NextPageButton.SetActive (true);

		if (showingPageNumber == 0) {
			go_PrePageButton.SetActive (false);
		}
	}

	public void HideIllustratedBook()
	{
		go_IllustratedBookWindow.SetActive (false);
	}

	public void UpdateCharacterBabble(int index)
	{
		tx_Babble.text = BABBLE_TEXT [index];
	}

	public void OnStartButton()
	{
		// Slides the title buttons away starting from Start, then hides the babble panel through
		// its parent.
		sc_TitleScript.GameStart();
		StartCoroutine(DefaultTitleButton (false, "Start"));
		tx_Babble.transform.parent.gameObject.SetActive (false);
	}

	// レベルアップ
	public void ShowLevelUpWindow()
	{
		// Repeat taps do nothing. Opening blocks character info, sends the buttons down, slides
		// the panel in after 0.1 s and shows the filter.
		if (isShowLevelUpWindow) {
			return;
		}

		sc_CharacterSpotsScript.CanShowCharacterInfo (false);
		StartCoroutine (DefaultTitleButton (false, "LevelUp"));
		StartCoroutine (DelayUIAnimation ("Right", true));
		go_Filter.SetActive (true);
		isShowLevelUpWindow = true;
	}

	public void HideLevelUpWindow()
	{
		// Undoes ShowLevelUpWindow with the panel sliding out at once, and unblocks character info
		// last.
		if (!isShowLevelUpWindow) {
			return;
		}

		go_Filter.SetActive (false);
		StartCoroutine (DelayUIAnimation ("Right", false));
		StartCoroutine (DefaultTitleButton (true, "LevelUp"));
		isShowLevelUpWindow = false;

		sc_CharacterSpotsScript.CanShowCharacterInfo (true);
	}

	// 設定
	public void ShowSettingWindow()
	{
		// Same sequence as the level-up window, but drives the left-hand settings panel.
		if (isShowSettingWindow) {
			return;
		}

		sc_CharacterSpotsScript.CanShowCharacterInfo (false);
		StartCoroutine (DefaultTitleButton (false, "Setting"));
		StartCoroutine (DelayUIAnimation ("Left", true));
		go_Filter.SetActive (true);
		isShowSettingWindow = true;
	}

	public void HideSettingWindow()
	{
		if (!isShowSettingWindow) {
			return;
		}

		go_Filter.SetActive (false);
		StartCoroutine (DelayUIAnimation ("Left", false));
		StartCoroutine (DefaultTitleButton (true, "Setting"));
		isShowSettingWindow = false;

		sc_CharacterSpotsScript.CanShowCharacterInfo (true);
	}

	IEnumerator DelayUIAnimation(string name, bool onoff)
	{
		// The name is both the Animator bool parameter and the panel selector: Right drives the
		// level-up screen, and any other name the settings screen. Only opening waits 0.1 s.
		if (onoff) {
			yield return new WaitForSeconds (0.1f);
		}

		if (name == "Right") {
			anim_LevelUpScreen.SetBool (name, onoff);
		} else {
			anim_SettingScreen.SetBool (name, onoff);
		}
	}

	IEnumerator DefaultTitleButton(bool onoff, string name)
	{
		// Sets the buttons' interactable state first, then fires Up or Down triggers 0.1 s apart,
		// starting from the pressed button; for Start the other two move together. An unknown name
		// changes interactability without animating.
		if (onoff) {
			button_LevelUp.interactable = true;

			// Start is left alone while its character can't start, so closing a panel does not
			// re-enable it.
			if (isUsableStartButton) {
				button_Start.interactable = true;
			}

			button_Setting.interactable = true;

			switch (name) {
			case "LevelUp":
				anim__LevelUpButton.SetTrigger ("Up");
				yield return new WaitForSeconds (0.1f);
				anim_StartButton.SetTrigger ("Up");
				yield return new WaitForSeconds (0.1f);
				anim__SettingButton.SetTrigger ("Up");
				break;
			case "Start":
				anim_StartButton.SetTrigger ("Up");
				yield return new WaitForSeconds (0.1f);
				anim__LevelUpButton.SetTrigger ("Up");
				anim__SettingButton.SetTrigger ("Up");
				break;
			case "Setting":
				anim__SettingButton.SetTrigger ("Up");
				yield return new WaitForSeconds (0.1f);
				anim_StartButton.SetTrigger ("Up");
				yield return new WaitForSeconds (0.1f);
				anim__LevelUpButton.SetTrigger ("Up");
				break;
			}
		} else {
			button_LevelUp.interactable = false;

			if (isUsableStartButton) {
				button_Start.interactable = false;
			}

			button_Setting.interactable = false;


			switch (name) {
			case "LevelUp":
				anim__LevelUpButton.SetTrigger ("Down");
				yield return new WaitForSeconds (0.1f);
				anim_StartButton.SetTrigger ("Down");
				yield return new WaitForSeconds (0.1f);
				anim__SettingButton.SetTrigger ("Down");
				break;
			case "Start":
				anim_StartButton.SetTrigger ("Down");
				yield return new WaitForSeconds (0.1f);
				anim__LevelUpButton.SetTrigger ("Down");
				anim__SettingButton.SetTrigger ("Down");
				break;
			case "Setting":
				anim__SettingButton.SetTrigger ("Down");
				yield return new WaitForSeconds (0.1f);
				anim_StartButton.SetTrigger ("Down");
				yield return new WaitForSeconds (0.1f);
				anim__LevelUpButton.SetTrigger ("Down");
				break;
			}

		}
	}

	public void UpdateUsableStartButton(bool state, int charaNum)
	{
		// Picks what fills the start slot: the start button if usable, the unlock-condition detail
		// for character 1, otherwise the purchase button.
		isUsableStartButton = state;

		if(isUsableStartButton){
			go_StartButton.SetActive (true);
			go_DetailButton.SetActive (false);
			go_BuyCharacterButton.SetActive (false);
		}else{
			if (charaNum == 1) {
				// 新キャラ解放条件
				go_StartButton.SetActive (false);
				go_UnlockDetailWindow = array_UnlockDetailWindow [0];
				go_DetailButton.SetActive (true);
				go_BuyCharacterButton.SetActive (false);
			} else {
				// これ以上存在しないキャラ
				go_StartButton.SetActive (false);
				go_DetailButton.SetActive (false);
				go_BuyCharacterButton.SetActive (true);
			}
		}
	}

	// サウンド設定
	public void MuteSetting()
	{
		// Toggles between 0 and 1 and branches on the old state, so the image shows when the new
		// state is 1.
		int state = AudioManager.instance.muteState;
		AudioManager.instance.MuteSetting (state == 0 ? 1 : 0);

		if (state == 0) {
			im_MuteButton.enabled = true;
		} else {
			im_MuteButton.enabled = false;
		}
	}

	// 電池消費カット設定
	public void LowBatterySetting()
	{
		// Same toggle pattern as MuteSetting: the image is on when the new state is 1.
		int state = GameManager.instance.lowBatteryState;

		GameManager.instance.LowBatterySetting (state == 0 ? 1 : 0);

		if (state == 1) {
			im_LowBatteryButton.enabled = false;
		} else {
			im_LowBatteryButton.enabled = true;
		}

	}
		
	// グラフィック設定
	public void GraphicQualitySetting()
	{
		// Branches on the old value. Leaving 1 restores the native size captured in Start; leaving
		// 0 applies the 1024-height cap to the current screen size.
		int state = GameManager.instance.GraphicQuality;
		GameManager.instance.GraphicQuality = state == 0 ? 1 : 0;

		if(state == 1){
			tx_GraphicQualityText.text = "よい";
			Screen.SetResolution(defaultScreenWidth, defaultScreenHeight, true, 15);
		}else{
			tx_GraphicQualityText.text = "ふつう";

			float scale = 1024f / Screen.height;

			if (scale > 1f) {
				scale = 1f;
			}

			int w = (int)(Screen.width * scale);
			int h = (int)(Screen.height * scale);

			Screen.SetResolution(w, h, true, 15);
		}
	}

	// ボタン位置設定
	public void ChangeButtonPos()
	{
		// Branches on the old value: the new 0 shows the left label and 1 the right, as in Start.
		int state = GameManager.instance.ButtonPosition;

		GameManager.instance.ButtonPosition = state == 0 ? 1 : 0;

		if(state == 1){
			tx_ButtonPosText.text = "ひだり";
		}else{
			tx_ButtonPosText.text = "みぎ";
		}
	}

	public void OnRestoreButton()
	{
		PaymentManager.Restore ();
	}

	public void OnCreditButton()
	{
		go_CreditWindow.SetActive (true);
	}

	public void HideCreditWindow()
	{
		go_CreditWindow.SetActive (false);
	}

	public void OnChooseWeaponButton(int weaponNumber)
	{
		// Fills the detail window and records the weapon and its cost for the confirm handler;
		// weaponNumber must index both WEAPON_NAMES and the icon array.
		choosingWeaponNum = weaponNumber;

		tx_WeaponDetailName.text = WEAPON_NAMES [weaponNumber];		// 銃の名前
		if (pre_WeaponIcon != null) {
			pre_WeaponIcon.enabled = false;
		}
		pre_WeaponIcon = im_WeaponDetailIconArrray [weaponNumber];	// 銃のアイコン
		pre_WeaponIcon.enabled = true;

		tx_NextLevel.text = WeaponLevelManager.instance.GetNextWeaponLevel (weaponNumber);	// 次のレベル

		needCoin = WeaponLevelManager.instance.GetNeedLevelUpCoins (weaponNumber);		// 必要コイン

		// Weapons 1 to 4 at level 0 need the weapon before them at level 5. Choosing weapon 2
		// while weapon 1 is at level 3 sets cantLevelUp.
		if (weaponNumber >= 1 && weaponNumber <= 4 && WeaponLevelManager.instance.LoadWeaponLevel (weaponNumber) == 0) {
			tx_Requirement.text = "条件: " + WEAPON_NAMES [weaponNumber - 1] + "を\nLv.Maxにする";	// 必要要件
			if(WeaponLevelManager.instance.LoadWeaponLevel(weaponNumber - 1) != 5){
				cantLevelUp = true;
			}else{
				cantLevelUp = false;
			}
		} else {
			tx_Requirement.text = "条件: " + "なし";	// 必要要件
			cantLevelUp = false;
		}

		// Disabled when coins fall short, the cost is 0 or the prerequisite fails. Alpha 0.4 greys
		// the parts out and 1 restores them; each colour's RGB is kept.
		if(needCoin > GameManager.instance.TotalCoins || needCoin == 0 || cantLevelUp){
			// 要件を満たしていないないとき
			button_OKLevelUp.interactable = false;
			im_OKLevelUpButton.color = new Color (im_OKLevelUpButton.color.r, im_OKLevelUpButton.color.g, im_OKLevelUpButton.color.b, 0.4f);
			im_OKLevelUp_BG.color = new Color (im_OKLevelUp_BG.color.r, im_OKLevelUp_BG.color.g, im_OKLevelUp_BG.color.b, 0.4f);
			tx_OKLevelUp.color = new Color (tx_OKLevelUp.color.r, tx_OKLevelUp.color.g, tx_OKLevelUp.color.b, 0.4f);
		}else{
			button_OKLevelUp.interactable = true;
			im_OKLevelUpButton.color = new Color (im_OKLevelUpButton.color.r, im_OKLevelUpButton.color.g, im_OKLevelUpButton.color.b, 1f);
			im_OKLevelUp_BG.color = new Color (im_OKLevelUp_BG.color.r, im_OKLevelUp_BG.color.g, im_OKLevelUp_BG.color.b, 1f);
			tx_OKLevelUp.color = new Color (tx_OKLevelUp.color.r, tx_OKLevelUp.color.g, tx_OKLevelUp.color.b, 1f);
		}

		// A zero cost shows dashes instead of a number.
		if (needCoin == 0) {
			tx_NeedCoin.text = "---";	// 必要コイン
		} else {
			tx_NeedCoin.text = needCoin.ToString () + TEXT_COIN_DETAIL;	// 必要コイン
		}

		go_DetailLevelUpWindow.SetActive (true);
	}

	public void OnCancelLevelUpButton()
	{
		go_DetailLevelUpWindow.SetActive (false);
	}

	public void OnOKLevelUpButton()
	{
		// Relies on the fields set by the last OnChooseWeaponButton. The TotalCoins setter gets
		// the negated cost, and the label re-reads the property.
		GameManager.instance.TotalCoins = -needCoin;
		tx_TotalCoin.text = GameManager.instance.TotalCoins.ToString() + ADD_TOP_COIN_TEXT;

		// The gun list refreshes only when LevelUp returns true, after the window has closed.
		bool isGun = WeaponLevelManager.instance.LevelUp (choosingWeaponNum);


		go_DetailLevelUpWindow.SetActive (false);

		// 最後に変更
		if (isGun) {
			sc_GunListScript.SetGun ();
		}

		// 銃のチュートリアル
		if (go_LevelUpSign.activeSelf) {
			go_LevelUpSign.SetActive (false);
		}
	}

	public void GetCoin_SeeAds()
	{
		// Ad reward: passes 100 to the TotalCoins setter, shows the coin version of the present
		// window and waits for a tap in AdsCoinPresent.
		int count = 100;

		GameManager.instance.TotalCoins = count;
		tx_TotalCoin.text = GameManager.instance.TotalCoins.ToString() + ADD_TOP_COIN_TEXT;

		tx_PresentCoin.text = count.ToString () + " Coin!";
		go_PresentWindow.SetActive (true);
		go_Present_Book.SetActive (false);
		go_Present_Coin.SetActive (true);

		prtcl_Confetti.Play ();
		prtcl_PresentLight.Play ();
		StartCoroutine ("AdsCoinPresent");
	}

	IEnumerator AdsCoinPresent()
	{

		// Closes on the tap with no delay; unblocking character info is left to
		// TitleUnityAdsScript.
		while(!Input.GetMouseButtonDown(0)){
			yield return null;
		}

		go_PresentWindow.SetActive (false);
		prtcl_Confetti.Stop ();
		prtcl_PresentLight.Stop ();
		prtcl_PresentLight.Clear ();
	}

	public void OnShowUnlockDetailButton()
	{
		// Remaining score is 10000 minus TotalScore, so a score of 7500 shows 2500.
		tx_RestCoinToNewCharacter.text = (NEW_MUNYO_NEED_SCORE - GameManager.instance.TotalScore).ToString() + "<size=2>スコア</size>";
		go_UnlockDetailWindow.SetActive (true);
	}

	public void OnCloseUnlockDetailWindow()
	{
		go_UnlockDetailWindow.SetActive (false);
	}

	// 隠された新キャラ
	public void OnShowBuyCharacterWindow()
	{
		go_BuyCharacterWindow.SetActive (true);
	}

	public void OnCloseBuyCharacterWindow()
	{
		go_BuyCharacterWindow.SetActive (false);
	}

	public void OnBuyNewCharacterButton()
	{
		// Only starts the purchase; the UI changes happen in SuccessBuyNewCharacter.
		PaymentManager.instance.Purchase_Munyo ();
	}

	// むにょ課金完了！
	public void SuccessBuyNewCharacter()
	{
		// Same refresh as the score unlock in Start, without enabling the character here.
		sc_TitleCharacterScript.UpdateCharacterMaterial ();
		sc_TitleCharacterScript.UpdateSelectingCharacter ();
		sc_TitleCharacterScript.SetSelectedGun (WeaponLevelManager.instance.UsingGunNumer);
		go_BuyCharacterButton.SetActive (false);
		go_BuyCharacterWindow.SetActive (false);
		go_StartButton.SetActive (true);
	}
}
