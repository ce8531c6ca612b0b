/*
 * Drives the in-game UI: it applies saved settings at startup, fades the screen in and starts
 * play, and keeps the rail and shoot mode buttons on the side chosen in settings. It also handles
 * pausing, the item book, stage banners and the settings toggles. At game over or clear it
 * captures the screen and may run an ad countdown. After that, the StartScoreCount coroutine and
 * Update work together through shared flags and one countTimer to animate the score, target
 * progress and coin totals. Several steps are wired by method-name strings through iTween
 * callbacks, StartCoroutine and Invoke, so renaming those private methods breaks them without a
 * compile error.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Advertisements;

public class UIScript : MonoBehaviour
{
    /// <summary>
    /// Coins granted on clearing the game; shown in the bonus window and assigned to
    /// sc_CoinCounterScript.NowCoin.
    /// </summary>
    private const int CLEAR_BONUS_COIN = 300;
    /// <summary>
    /// Seconds the ad countdown bar takes to fill. Update adds deltaTime / 3 each frame, so the bar
    /// reaches 1 after about three seconds.
    /// </summary>
    private const float ADS_COUNT_TIME = 3.0f;

    public Light dLight;

    public RailGenerator sc_RailGenerator;
    public BulletGenerator sc_BulletGenerator;
    public ScoreScript sc_ScoreScript;
    public CoinCounterScript sc_CoinCounterScript;
    public UITimerScript sc_UITimerScript;
    public UnityAdsScript sc_UnityAdsScript;
    private AudioManager sc_AudioManager;

    public GameObject go_FadePanel;
    public GameObject go_RailModeButton_L;
    public GameObject go_ShootModeButton_L;
    public GameObject go_RailModeButton_R;
    public GameObject go_ShootModeButton_R;
    public GameObject go_PauseButton_L;
    public GameObject go_PauseButton_R;
    public GameObject go_StageName;
    public GameObject go_GameClearBonusWindow;
    public GameObject go_IllustratedBookWindow;
    public GameObject[] array_IllustratedPages;
    public GameObject go_PauseScreen;
    public Image im_MuteButton;
    public Image im_LowBatteryButton;
    public Text tx_GraphicQualityText;
    public Text tx_ButtonPosText;
    public Animator anim_GameOverWindow;
    public Animator anim_ScreenShot;
    public RawImage rim_ScreenShot;
    public GameObject go_PresentWindow;
    public Text tx_PresentName;
    public GameObject go_CoinAdsWindow;
    public GameObject go_TwitterButton;
    public GameObject go_FaceBookButton;
    public GameObject go_SocialShareButton;
    public GameObject go_BackTitleButton;
    public GameObject go_PlayAgainButton;
    public ParticleSystem prtcl_Confetti;
    public Text tx_NowScore;
    public Text tx_TotalScore;
    public Text tx_AddingScore;
    public Text tx_TargetScore;
    public Text tx_NowCoin;
    public Text tx_TotalCoin;
    public Text tx_GameClearBonusCoin;
    public GameObject go_AdsCountDownWindow;
    public Scrollbar bar_AdsCountDownBar;

    /// <summary>
    /// Colour arrays used by NewStage and GameClear_UI; the stage-name colour arrays are indexed by
    /// stage number and must hold at least seven entries, because index 6 is the clear banner.
    /// </summary>
    public Color[] color_PresentNameColor;
    public Color[] color_StageNames_Text;
    public Color[] color_StageNames_Outline;

    /// <summary>
    /// Index 0 to 5 are stage names and index 6 is the clear banner; NewStage appends the level to
    /// every entry except index 5.
    /// </summary>
    private string[] array_StageNames = new string[] { "そうげん", "すなはま", "せつげん", "ぬまち", "かざん", "てんくう", "Clear!" };

    private Image image_FadePanel;
    private Texture2D tex_ScreenShot;
    private Texture2D tex_ScreenShot_Share;

    private bool gameStart = false;
    private bool pausing = false;
    private bool isButtonLeft = true;
    private int nowScore = 0;
    private int totalScore = 0;
    private int targetScore = 0;
    private int restScore = 0;
    private int tempScore = 0;
    private int nowCoin = 0;
    private int totalCoin = 0;

    /// <summary>
    /// Captured once in Start, before any resolution change, so that switching back to high quality
    /// can restore the device's own resolution.
    /// </summary>
    private int defaultScreenHeight;
    private int defaultScreenWidth;

    private bool startAddPresentlScore = false;
    private bool startAddPresentlScore_toTotal = false;
    private bool startAddPresentlScore_toRest = false;
    private bool startAddTotalScore = false;
    private bool startAddTotalCoin = false;
    /// <summary>
    /// Progress value shared by every score and coin count-up in Update. StartScoreCount resets it
    /// to 0 before raising each flag and waits until it reaches 1; only one count-up flag is meant
    /// to be raised at a time.
    /// </summary>
    private float countTimer = 0;
    private string callMethodName;
    private string deathReason;
    /// <summary>
    /// Remembers which illustrated page FirstGetItem opened, so that HideIllustratedBook closes the
    /// same page.
    /// </summary>
    private int showingIllustratedPageNum;

    /// <summary>
    /// Fill ratio of the ad countdown bar, from 0 to 1. OnDeleteAdsButton does not reset it, so a
    /// countdown resumed by EndPurchaseFlow continues from where it stopped.
    /// </summary>
    private float adsCountDown = 0;
    private bool startAdsCountDown = false;
    private bool showAds = false;
    private bool isShowAdsWindow = false;
    private bool showScreenShot = true;

    private float doubleTouchTimer = 0;
    private bool isOneTouchDown = false;
    private bool isOneTouchUp = false;
    /// <summary>
    /// Blocks a second exit dialog while one is open; only a NO result clears it, because YES quits
    /// the application.
    /// </summary>
    private bool isShowingDialog = false;

    private bool isTutorial = false;
    private TutorialManager sc_TutorialManager;

    void Start()
    {
        // Fetches the audio manager by tag; a scene without an object tagged Audio would make
        // every later sc_AudioManager call fail.
        sc_AudioManager = (GameObject.FindWithTag("Audio")).GetComponent<AudioManager>();

        image_FadePanel = go_FadePanel.GetComponent<Image>();

        go_TwitterButton.SetActive(false);
        go_FaceBookButton.SetActive(false);
        go_SocialShareButton.SetActive(false);
        go_BackTitleButton.SetActive(false);
        go_PlayAgainButton.SetActive(false);

        //ゲーム設定の反映
        isButtonLeft = GameManager.instance.ButtonPosition == 0 ? true : false;

        // A mute state of 0 hides the mute icon; any other value shows it, matching how
        // MuteSetting sets the icon after a toggle.
        int setNum = AudioManager.instance.muteState;
        if (setNum == 0)
        {
            im_MuteButton.enabled = false;
        }
        else
        {
            im_MuteButton.enabled = true;
        }

        setNum = GameManager.instance.lowBatteryState;
        if (setNum == 0)
        {
            im_LowBatteryButton.enabled = false;
        }
        else
        {
            im_LowBatteryButton.enabled = true;
        }

        //デフォルトの解像度を取得（標準解像度の上限1024*768とする）
        defaultScreenHeight = Screen.height;
        defaultScreenWidth = Screen.width;

        // Quality 0 keeps the native resolution. Otherwise the height is capped at 1024 with a 15
        // Hz preferred refresh rate: for example, 2048x1536 gives a factor of 1024/1536 ≈ 0.667
        // and a result of 1365x1024, while a 768-high screen gives 1.33, clamped to 1, so it stays
        // unchanged.
        setNum = GameManager.instance.GraphicQuality;
        if (setNum == 0)
        {
            tx_GraphicQualityText.text = "よい";
            Screen.SetResolution(defaultScreenWidth, defaultScreenHeight, true);
        }
        else
        {
            tx_GraphicQualityText.text = "ふつう";
            float scaleFactor = 1024f / Screen.height;
            if (scaleFactor > 1)
            {
                scaleFactor = 1;
            }
            int setWidth = (int)(Screen.width * scaleFactor);
            int setHeight = (int)(Screen.height * scaleFactor);
            Screen.SetResolution(setWidth, setHeight, true, 15);
        }

        setNum = GameManager.instance.ButtonPosition;
        if (setNum == 0)
        {
            tx_ButtonPosText.text = "ひだり";
        }
        else
        {
            tx_ButtonPosText.text = "みぎ";
        }

        // Read here for the first time; StartScoreCount reads it again, because it is also the
        // divisor of the leftover-score calculation there.
        targetScore = GameManager.instance.GetTargetScore;

        // StartGame runs only when the fade-in tween completes, so the mode buttons and the first
        // stage banner appear after about one second.
        FadeIn();
    }

    void Update()
    {
        //広告に関するカウントダウン
        if (startAdsCountDown)
        {
            // Dividing by ADS_COUNT_TIME turns elapsed seconds into a 0–1 fill ratio, which also
            // serves as the scrollbar size.
            adsCountDown += Time.deltaTime / ADS_COUNT_TIME;
            bar_AdsCountDownBar.size = adsCountDown;

            if (adsCountDown >= 1)
            {
                // EndAdsCountDown is called once, on the frame the ratio reaches 1; the flag is
                // cleared afterwards, so it is not called again.
                EndAdsCountDown();
                startAdsCountDown = false;
            }
        }

        //スコアカウント用の処理
        if (startAddPresentlScore)
        {
            // Mathf.Lerp clamps its t to 0–1, so countTimer may overshoot without harm. Holding
            // the mouse button or a touch adds a whole 1.0 per frame, so holding finishes the
            // count-up in a single frame.
            countTimer += Time.deltaTime;
            if (Input.GetMouseButton(0))
            {
                countTimer += 1.0f;
            }
            // Counts the progress toward the target from the leftover score up to leftover plus
            // this run; for example, 200 leftover and 700 earned shows 200 rising to 900.
            tx_AddingScore.text = ((int)(Mathf.Lerp(restScore, restScore + nowScore, countTimer))).ToString();
        }
        if (startAddPresentlScore_toTotal)
        {
            countTimer += Time.deltaTime;
            if (Input.GetMouseButton(0))
            {
                countTimer += 1.0f;
            }
            // Used when the run crosses the target: it counts only from the leftover score up to
            // the target, for example from 800 to 1000, before the present is shown.
            tx_AddingScore.text = ((int)(Mathf.Lerp(restScore, targetScore, countTimer))).ToString();
        }
        if (startAddPresentlScore_toRest)
        {
            countTimer += Time.deltaTime;
            if (Input.GetMouseButton(0))
            {
                countTimer += 1.0f;
            }
            // After the present, counts the surplus above the target up from zero; for example,
            // 800 + 700 − 1000 gives 0 rising to 500.
            tx_AddingScore.text = ((int)(Mathf.Lerp(0f, tempScore, countTimer))).ToString();
        }
        if (startAddTotalScore)
        {
            countTimer += Time.deltaTime;
            if (Input.GetMouseButton(0))
            {
                countTimer += 1.0f;
            }
            // The total was already saved with this run included, so the display counts from the
            // old total (total − nowScore) up to the new total.
            tx_TotalScore.text = ((int)(Mathf.Lerp(totalScore - nowScore, totalScore, countTimer))).ToString();
        }
        if (startAddTotalCoin)
        {
            countTimer += Time.deltaTime;
            if (Input.GetMouseButton(0))
            {
                countTimer += 1.0f;
            }
            tx_TotalCoin.text = ((int)(Mathf.Lerp(totalCoin - nowCoin, totalCoin, countTimer))).ToString();
        }

        //Android
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyUp(KeyCode.Escape) && !isShowingDialog)
        {
            isShowingDialog = true;

            //一時停止
            if (!pausing && GameObject.FindWithTag("Player").GetComponent<CartController>().enabled)
            {
                OnPause();
            }

            MobileNativeDialog dialog = new MobileNativeDialog("終了メニュー", "アプリケーションを終了しますか？", "終了", "キャンセル");
            dialog.OnComplete += OnDialogClose;
        }

    }

    void OnDialogClose(MNDialogResult result)
    {
        switch (result)
        {
            case MNDialogResult.YES:
                Application.Quit();
                break;
            case MNDialogResult.NO:
                isShowingDialog = false;
                break;
        }
    }

    /// <summary>
    /// When the application is sent to the background during active play, the game is paused, so it
    /// resumes frozen behind the pause screen rather than running unattended.
    /// </summary>
    void OnApplicationPause(bool flag)
    {
        if (flag && !pausing && GameObject.FindWithTag("Player").GetComponent<CartController>().enabled)
        {
            OnPause();
        }
    }

    private void FadeIn()
    {
        go_FadePanel.SetActive(true);

        // Fades the white panel from opaque to clear over one second; iTween calls SetValueForIn
        // with each alpha and calls StartGame by name at the end.
        iTween.ValueTo(this.gameObject, iTween.Hash(
            "from", 1.0f,
            "to", 0.0f,
            "time", 1.0f,
            "onupdate", "SetValueForIn",
            "oncomplete", "StartGame"
        ));
    }

    private void SetValueForIn(float alpha)
    {
        image_FadePanel.color = new Color(1, 1, 1, alpha);
    }

    private void EndWhiteFade()
    {
        go_FadePanel.SetActive(false);
    }

    /// <summary>
    /// Reached only as the fade-in's oncomplete callback. Play always starts in rail mode, and in
    /// tutorials the stage banner is left to the tutorial flow instead of NewStage.
    /// </summary>
    private void StartGame()
    {
        if (isTutorial)
        {
            sc_TutorialManager.StartTutorial();
        }

        go_FadePanel.SetActive(false);
        sc_RailGenerator.RAIL_MODE = true;

        if (isButtonLeft)
        {
            go_ShootModeButton_L.SetActive(false);
            go_RailModeButton_L.SetActive(true);
            go_PauseButton_L.SetActive(true);
        }
        else
        {
            go_ShootModeButton_R.SetActive(false);
            go_RailModeButton_R.SetActive(true);
            go_PauseButton_R.SetActive(true);
        }

        gameStart = true;

        if (!isTutorial)
        {
            NewStage(0, 1);
        }
    }

    /// <summary>
    /// Switches between the two exclusive modes, so exactly one of SHOOT_MODE and RAIL_MODE is true
    /// afterwards, and shows the matching button only on the configured side.
    /// </summary>
    public void SwitchMode()
    {
        AudioManager.instance.PlaySE("SwitchMode");

        if (sc_BulletGenerator.SHOOT_MODE)
        {
            sc_BulletGenerator.SHOOT_MODE = false;
            sc_RailGenerator.RAIL_MODE = true;

            if (isButtonLeft)
            {
                go_ShootModeButton_L.SetActive(false);
                go_RailModeButton_L.SetActive(true);
            }
            else
            {
                go_ShootModeButton_R.SetActive(false);
                go_RailModeButton_R.SetActive(true);
            }
        }
        else
        {
            sc_RailGenerator.RAIL_MODE = false;
            sc_BulletGenerator.SHOOT_MODE = true;

            if (isButtonLeft)
            {
                go_RailModeButton_L.SetActive(false);
                go_ShootModeButton_L.SetActive(true);
            }
            else
            {
                go_RailModeButton_R.SetActive(false);
                go_ShootModeButton_R.SetActive(true);
            }
        }
    }

    /// <summary>
    /// A quicker 0.3-second white flash, used between stages; unlike FadeIn it ends by hiding the
    /// panel instead of starting the game.
    /// </summary>
    public void ChangeStageFade()
    {
        go_FadePanel.SetActive(true);

        iTween.ValueTo(this.gameObject, iTween.Hash(
            "from", 1.0f,
            "to", 0.0f,
            "time", 0.3f,
            "onupdate", "SetValueForIn",
            "oncomplete", "EndWhiteFade"
        ));
    }

    /// <summary>
    /// Shows the stage banner, for example NewStage(0, 1) shows the first name followed by "1".
    /// Stage 5 shows its name without a level. stageNum indexes the name and colour arrays
    /// directly, so it must lie within all three.
    /// </summary>
    public void NewStage(int stageNum, int stageLevel)
    {
        if (stageNum != 5)
        {
            go_StageName.GetComponent<Text>().text = array_StageNames[stageNum] + stageLevel.ToString();
        }
        else
        {
            go_StageName.GetComponent<Text>().text = array_StageNames[stageNum];
        }

        go_StageName.GetComponent<Text>().color = color_StageNames_Text[stageNum];
        go_StageName.GetComponent<Outline>().effectColor = color_StageNames_Outline[stageNum];

        go_StageName.SetActive(true);
        go_StageName.GetComponent<Animator>().SetTrigger("Show_t");
    }

    public void FirstGetItem(int itemNum)
    {
        //激しい操作不能なまま、ポーズしちゃった時への対策
        sc_BulletGenerator.SHOOT_MODE_CONTROLL = true;
        sc_RailGenerator.RAIL_MODE_CONTROLL = true;

        // A time scale of 0 freezes physics and scaled timers, so the game stays stopped while the
        // page is read; HideIllustratedBook restores it to 1.
        Time.timeScale = 0;

        //ポーズ
        Camera.main.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>().enabled = true;
        sc_AudioManager.ControllBGM("Pause");
        sc_AudioManager.PlaySE("Pause");

        if (isButtonLeft)
        {
            go_RailModeButton_L.SetActive(false);
            go_ShootModeButton_L.SetActive(false);
            go_PauseButton_L.SetActive(false);
        }
        else
        {
            go_RailModeButton_R.SetActive(false);
            go_ShootModeButton_R.SetActive(false);
            go_PauseButton_R.SetActive(false);
        }

        showingIllustratedPageNum = itemNum;
        array_IllustratedPages[showingIllustratedPageNum].SetActive(true);
        go_IllustratedBookWindow.SetActive(true);
        pausing = true;
    }

    /// <summary>
    /// Undoes FirstGetItem: it restores time, blur and music and shows the button for the current
    /// mode again. The control flags are cleared only at the end, after the buttons are back.
    /// </summary>
    public void HideIllustratedBook()
    {
        go_IllustratedBookWindow.SetActive(false);
        array_IllustratedPages[showingIllustratedPageNum].SetActive(false);

        pausing = false;
        Time.timeScale = 1.0f;
        Camera.main.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>().enabled = false;
        sc_AudioManager.ControllBGM("UnPause");

        if (sc_RailGenerator.RAIL_MODE)
        {
            if (isButtonLeft)
            {
                go_RailModeButton_L.SetActive(true);
                go_PauseButton_L.SetActive(true);
            }
            else
            {
                go_RailModeButton_R.SetActive(true);
                go_PauseButton_R.SetActive(true);
            }
        }
        else
        {
            if (isButtonLeft)
            {
                go_ShootModeButton_L.SetActive(true);
                go_PauseButton_L.SetActive(true);
            }
            else
            {
                go_ShootModeButton_R.SetActive(true);
                go_PauseButton_R.SetActive(true);
            }
        }

        sc_BulletGenerator.SHOOT_MODE_CONTROLL = false;
        sc_RailGenerator.RAIL_MODE_CONTROLL = false;
    }

    /// <summary>
    /// While paused this branch does not unpause directly: it hides the pause screen and hands
    /// resuming to sc_UITimerScript's three-second countdown.
    /// </summary>
    public void OnPauseButton()
    {
        if (pausing)
        {
            sc_UITimerScript.CountStart(3); //3秒後に再開
            go_PauseScreen.SetActive(false);
        }
        else
        {
            OnPause();
        }
    }

    /// <summary>
    /// Acts as a toggle. Resuming hides the buttons on both sides and then shows only those on the
    /// side set in isButtonLeft, because ChangeButtonPos can switch sides while the game is paused.
    /// </summary>
    public void OnPause()
    {

        if (pausing)
        {
            Time.timeScale = 1.0f;
            Camera.main.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>().enabled = false;
            sc_AudioManager.ControllBGM("UnPause");

            if (isButtonLeft)
            {
                go_RailModeButton_R.SetActive(false);
                go_ShootModeButton_R.SetActive(false);
                go_PauseButton_R.SetActive(false);

                if (sc_RailGenerator.RAIL_MODE)
                {
                    go_RailModeButton_L.SetActive(true);
                }
                else
                {
                    go_ShootModeButton_L.SetActive(true);
                }

                go_PauseButton_L.SetActive(true);
            }
            else
            {
                go_RailModeButton_L.SetActive(false);
                go_ShootModeButton_L.SetActive(false);
                go_PauseButton_L.SetActive(false);

                if (sc_RailGenerator.RAIL_MODE)
                {
                    go_RailModeButton_R.SetActive(true);
                }
                else
                {
                    go_ShootModeButton_R.SetActive(true);
                }

                go_PauseButton_R.SetActive(true);
            }

            sc_RailGenerator.RAIL_MODE_CONTROLL = false;
            sc_BulletGenerator.SHOOT_MODE_CONTROLL = false;
            pausing = false;
        }
        else
        {
            // Pausing freezes time, blurs the camera, pauses the music and raises both control
            // flags, so rail and shoot input stay locked until the resume branch clears them.
            Time.timeScale = 0;
            Camera.main.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>().enabled = true;
            sc_AudioManager.ControllBGM("Pause");
            sc_AudioManager.PlaySE("Pause");
            go_PauseScreen.SetActive(true);
            sc_RailGenerator.RAIL_MODE_CONTROLL = true;
            sc_BulletGenerator.SHOOT_MODE_CONTROLL = true;

            if (isButtonLeft)
            {
                go_RailModeButton_L.SetActive(false);
                go_ShootModeButton_L.SetActive(false);
                go_PauseButton_L.SetActive(false);
            }
            else
            {
                go_RailModeButton_R.SetActive(false);
                go_ShootModeButton_R.SetActive(false);
                go_PauseButton_R.SetActive(false);
            }

            pausing = true;
        }
    }

    /// <summary>
    /// Reads the old state before toggling. An old value of 0 means audio is now muted, so the icon
    /// is shown; any other old value unmutes and hides it.
    /// </summary>
    public void MuteSetting()
    {
        int setNum = AudioManager.instance.muteState;

        AudioManager.instance.MuteSetting(setNum == 0 ? 1 : 0);

        if (setNum == 0)
        {
            im_MuteButton.enabled = true;
        }
        else
        {
            im_MuteButton.enabled = false;
        }
    }

    /// <summary>
    /// An old state of 1 means low-battery mode is now off, so hard shadows, bloom and fog are
    /// turned back on; any other old state turns them off to save power.
    /// </summary>
    public void LowBatterySetting()
    {
        int setNum = GameManager.instance.lowBatteryState;

        GameManager.instance.LowBatterySetting(setNum == 0 ? 1 : 0);

        if (setNum == 1)
        {
            im_LowBatteryButton.enabled = false;
            dLight.shadows = LightShadows.Hard;
            Camera.main.GetComponent<UnityStandardAssets.ImageEffects.Bloom>().enabled = true;
            RenderSettings.fog = true;
        }
        else
        {
            im_LowBatteryButton.enabled = true;
            dLight.shadows = LightShadows.None;
            Camera.main.GetComponent<UnityStandardAssets.ImageEffects.Bloom>().enabled = false;
            RenderSettings.fog = false;
        }
    }

    /// <summary>
    /// Uses the same resolution rule as Start, but it is chosen by the old value: an old value of 1
    /// switches to high quality at the captured default resolution, and an old value of 0 caps the
    /// height at 1024.
    /// </summary>
    public void GraphicQualitySetting()
    {
        int setNum = GameManager.instance.GraphicQuality;
        GameManager.instance.GraphicQuality = setNum == 0 ? 1 : 0;

        if (setNum == 1)
        {
            tx_GraphicQualityText.text = "よい";
            Screen.SetResolution(defaultScreenWidth, defaultScreenHeight, true);
        }
        else
        {
            tx_GraphicQualityText.text = "ふつう";
            float scaleFactor = 1024f / Screen.height;
            if (scaleFactor > 1)
            {
                scaleFactor = 1;
            }
            int setWidth = (int)(Screen.width * scaleFactor);
            int setHeight = (int)(Screen.height * scaleFactor);
            Screen.SetResolution(setWidth, setHeight, true, 15);
        }

        Debug.Log("dpi: " + Screen.dpi + " current: " + Screen.currentResolution);
    }

    /// <summary>
    /// Changes only the stored side and isButtonLeft; the buttons on screen move the next time
    /// OnPause resumes or the buttons are shown again.
    /// </summary>
    public void ChangeButtonPos()
    {
        int setNum = GameManager.instance.ButtonPosition;
        GameManager.instance.ButtonPosition = setNum == 0 ? 1 : 0;

        if (setNum == 1)
        {
            tx_ButtonPosText.text = "ひだり";
            isButtonLeft = true;
        }
        else
        {
            tx_ButtonPosText.text = "みぎ";
            isButtonLeft = false;
        }
    }

    /// <summary>
    /// timeScale is global and survives a scene load, so it is reset to 1 before reloading.
    /// Otherwise a restart from the pause screen would start frozen.
    /// </summary>
    public void RestartGame()
    {
        //全ての敵を消す
        EnemyGenerator.instance.DestroyAllEnemies();

        Time.timeScale = 1.0f;

        AudioManager.instance.ControllBGM("Stop");
        Application.LoadLevel(Application.loadedLevel);
    }

    /// <summary>
    /// Goes to the title scene at once, without the fade used by OnBackTitleButton.
    /// </summary>
    public void BackTitle()
    {
        Time.timeScale = 1.0f;
        LoadGame();
    }

    /// <summary>
    /// Stops the ad countdown, so that an ad does not start automatically while the purchase flow
    /// is running.
    /// </summary>
    public void OnDeleteAdsButton()
    {
        startAdsCountDown = false;
        PaymentManager.Purchase_DelelteAds();
    }

    /// <summary>
    /// Called after the purchase flow. If an ad is still due, the countdown resumes; otherwise the
    /// ad window closes and the score sequence starts without an ad.
    /// </summary>
    public void EndPurchaseFlow()
    {
        //広告表示タイミングの判別
        if (sc_UnityAdsScript.CheckAdsTiming())
        {
            startAdsCountDown = true;
        }
        else
        {
            //カウントダウンなしでゲームオーバーウィンドウを表示
            go_AdsCountDownWindow.SetActive(false);
            anim_GameOverWindow.SetTrigger("ShowGO");
            StartCoroutine("StartScoreCount");
        }
    }

    /// <summary>
    /// showAds makes StartScoreCount wait until the ad finishes before it shows the game-over
    /// window.
    /// </summary>
    public void EndAdsCountDown()
    {
        go_AdsCountDownWindow.SetActive(false);
        sc_UnityAdsScript.ShowAds();
        showAds = true;

        //カウントダウン終了したので、ゲームオーバーウィンドウを表示            
        StartCoroutine("StartScoreCount");
    }


    public void PlayCoinAds()
    {
        sc_UnityAdsScript.ShowCoinAds();
        go_CoinAdsWindow.SetActive(false);
    }

    public void HideCoinAdsWindow()
    {
        go_CoinAdsWindow.SetActive(false);
    }

    public void OnFinished()
    {
        StartCoroutine("GetCoin_CoinAds");
    }

    /// <summary>
    /// Waits until the rewarded ad stops showing, then shows a 50-coin present. After a 0.2-second
    /// delay it waits for a tap before closing the window.
    /// </summary>
    IEnumerator GetCoin_CoinAds()
    {
        while (Advertisement.isShowing)
        {
            yield return null;
        }

        (GameObject.FindWithTag("Canvas")).GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
        prtcl_Confetti.Play();
        int presentAdsCoin = 50;
        tx_PresentName.color = color_PresentNameColor[0];
        tx_PresentName.text = presentAdsCoin.ToString() + " Coin!";
        go_PresentWindow.SetActive(true);
        GameManager.instance.TotalCoins = presentAdsCoin;
        tx_TotalCoin.text = GameManager.instance.TotalCoins.ToString();

        yield return new WaitForSeconds(0.2f);

        while (!Input.GetMouseButton(0))
        {
            yield return null;
        }

        prtcl_Confetti.Stop();
        go_PresentWindow.SetActive(false);
    }

    /// <summary>
    /// Ends play without the game-over sequence: both modes are turned off, and the buttons on the
    /// configured side are hidden.
    /// </summary>
    public void HidePlayerButton()
    {
        gameStart = false;
        sc_RailGenerator.RAIL_MODE = false;
        sc_BulletGenerator.SHOOT_MODE = false;

        if (isButtonLeft)
        {
            go_RailModeButton_L.SetActive(false);
            go_ShootModeButton_L.SetActive(false);
            go_PauseButton_L.SetActive(false);
        }
        else
        {
            go_RailModeButton_R.SetActive(false);
            go_ShootModeButton_R.SetActive(false);
            go_PauseButton_R.SetActive(false);
        }
    }

    /// <summary>
    /// The screenshot coroutine starts at once and the game-over window follows one second later by
    /// Invoke, giving the capture time to read the screen first.
    /// </summary>
    public void GameOver_UI()
    {
        gameStart = false;
        sc_RailGenerator.RAIL_MODE = false;
        sc_BulletGenerator.SHOOT_MODE = false;

        if (isButtonLeft)
        {
            go_RailModeButton_L.SetActive(false);
            go_ShootModeButton_L.SetActive(false);
            go_PauseButton_L.SetActive(false);
        }
        else
        {
            go_RailModeButton_R.SetActive(false);
            go_ShootModeButton_R.SetActive(false);
            go_PauseButton_R.SetActive(false);
        }

        StartCoroutine("CaptureGameScreen");
        Invoke("ShowGameOverWindow", 1.0f);
    }

    /// <summary>
    /// Sets the clear message for sharing, shows the clear banner from index 6, captures the screen
    /// and adds an ad timing point. The bonus window follows after two seconds.
    /// </summary>
    public void GameClear_UI()
    {
        AudioManager.instance.ControllBGM("GameClear");
        SetDeathReason("Clear");

        go_StageName.GetComponent<Text>().text = array_StageNames[6];
        go_StageName.GetComponent<Text>().color = color_StageNames_Text[6];
        go_StageName.GetComponent<Outline>().effectColor = color_StageNames_Outline[6];

        go_StageName.SetActive(true);
        go_StageName.GetComponent<Animator>().SetTrigger("Clear_t");

        StartCoroutine("CaptureGameScreen");

        sc_UnityAdsScript.AddAdsTimingPoint();

        StartCoroutine("ShowGameClearMessage");
    }

    /// <summary>
    /// The first wait lets the clear banner play. The second wait stops the tap that dismisses the
    /// banner from also closing the bonus window at once.
    /// </summary>
    IEnumerator ShowGameClearMessage()
    {
        yield return new WaitForSeconds(2.0f);

        go_StageName.SetActive(false);
        tx_GameClearBonusCoin.text = CLEAR_BONUS_COIN.ToString() + " Coin!";
        go_GameClearBonusWindow.SetActive(true);
        sc_CoinCounterScript.NowCoin = CLEAR_BONUS_COIN;

        yield return new WaitForSeconds(2.0f);

        while (!Input.GetMouseButton(0))
        {
            yield return null;
        }

        go_GameClearBonusWindow.SetActive(false);
        ShowGameOverWindow();
    }

    /// <summary>
    /// Dims the screen with the panel at half alpha, which is also where FadeOutComplete starts.
    /// Then either an ad countdown runs in Update, or the window and score sequence start at once
    /// and the coin-ad offer is decided.
    /// </summary>
    void ShowGameOverWindow()
    {
        image_FadePanel.color = new Color(1, 1, 1, 0.5f);
        go_FadePanel.SetActive(true);

        //広告表示タイミングの判別
        if (sc_UnityAdsScript.CheckAdsTiming())
        {
            go_AdsCountDownWindow.SetActive(true);
            startAdsCountDown = true;
        }
        else
        {
            anim_GameOverWindow.SetTrigger("ShowGO");
            StartCoroutine("StartScoreCount");

            //コインの広告を表示判別
            isShowAdsWindow = sc_UnityAdsScript.CheckCoinAdsTiming();
        }
    }

    /// <summary>
    /// Shows the run's results in stages. Each count-up raises one Update flag, resets countTimer,
    /// and waits until Update has pushed it to 1. The final step shows the screenshot, the share
    /// button and the navigation buttons.
    /// </summary>
    IEnumerator StartScoreCount()
    {
        //広告の表示がされた時は、広告の終了を待ってウィンドウを表示        
        if (showAds)
        {
            //しばらくした後に、終了判別。終わっていたらループを抜けてウィンドウを表示
            yield return new WaitForSeconds(2.0f);

            while (Advertisement.isShowing)
            {
                yield return null;
            }

            anim_GameOverWindow.SetTrigger("ShowGO");
        }

        //データ処理
        GameManager.instance.SaveNowScoreAndCoin();
        nowScore = sc_ScoreScript.GetNowScore();
        totalScore = GameManager.instance.TotalScore;
        targetScore = GameManager.instance.GetTargetScore;
        // The leftover progress toward the next target is taken from the total before this run.
        // For example, a total of 2500 with 700 from this run and a target of 1000 gives 1800 %
        // 1000 = 800. targetScore must not be zero, since it is the divisor.
        restScore = (totalScore - nowScore) % targetScore;
        nowCoin = sc_CoinCounterScript.NowCoin;
        totalCoin = GameManager.instance.TotalCoins;

        //基本的な表示更新
        tx_NowScore.text = nowScore.ToString();
        // The "before" values are shown first, so the count-ups in Update start from what the
        // player had before this run.
        tx_TotalScore.text = (totalScore - nowScore).ToString();
        tx_AddingScore.text = restScore.ToString();
        tx_TargetScore.text = targetScore.ToString();

        tx_NowCoin.text = nowCoin.ToString();
        tx_TotalCoin.text = (totalCoin - nowCoin).ToString();

        //ウィンドウが出るまで待機
        yield return new WaitForSeconds(2.0f);

        //目標を超えたらプレゼント表示を挟む
        if ((restScore + nowScore) >= targetScore)
        {
            (GameObject.FindWithTag("Canvas")).GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
            // Surplus carried past the target, shown by the _toRest count-up; for example, 800 +
            // 700 − 1000 = 500.
            tempScore = (restScore + nowScore) - targetScore;

            countTimer = 0;
            startAddPresentlScore_toTotal = true;

            while (countTimer < 1.0f)
            {
                yield return null;
            }

            yield return new WaitForSeconds(0.1f);
            prtcl_Confetti.Play();

            startAddPresentlScore_toTotal = false;
            go_PresentWindow.SetActive(true);
            // Adds the present's coins to this run's coin display and then rereads the stored
            // total, so the later coin count-up ends at the updated total.
            int presentCoin = GameManager.instance.GetPresent;
            tx_PresentName.color = color_PresentNameColor[0];
            tx_PresentName.text = presentCoin.ToString() + " Coin!";
            nowCoin += presentCoin;
            tx_NowCoin.text = nowCoin.ToString();
            GameManager.instance.TotalCoins = presentCoin;
            totalCoin = GameManager.instance.TotalCoins;


            while (!Input.GetMouseButton(0))
            {
                yield return null;
            }

            prtcl_Confetti.Stop();
            go_PresentWindow.SetActive(false);
            tx_TargetScore.text = targetScore.ToString();

            yield return new WaitForSeconds(0.5f);

            countTimer = 0;
            startAddPresentlScore_toRest = true;
        }
        else
        {
            countTimer = 0;
            startAddPresentlScore = true;
        }

        // Waits for whichever of the two progress count-ups was started above; both flags are then
        // cleared, since only one of them was raised.
        while (countTimer < 1.0f)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.1f);
        startAddPresentlScore_toRest = false;
        startAddPresentlScore = false;

        countTimer = 0;
        startAddTotalScore = true;

        while (countTimer < 1.0f)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.1f);

        startAddTotalScore = false;
        countTimer = 0;
        startAddTotalCoin = true;

        // With zero coins there is nothing to count, so the wait is skipped; the flag is cleared
        // after the short wait below.
        if (nowCoin != 0)
        {
            while (countTimer < 1.0f)
            {
                yield return null;
            }
        }

        yield return new WaitForSeconds(0.1f);

        startAddTotalCoin = false;

        //データ処理系が終わった段階で、スクリーンショットを表示
        if (showScreenShot)
        {
            anim_ScreenShot.SetTrigger("ShowSS");
        }

        if (isShowAdsWindow)
        {
            go_CoinAdsWindow.SetActive(true);
        }

        yield return new WaitForSeconds(0.5f);

        go_SocialShareButton.SetActive(true);

        yield return new WaitForSeconds(0.5f);

        go_BackTitleButton.SetActive(true);
        go_PlayAgainButton.SetActive(true);

    }

    /// <summary>
    /// The argument is overwritten in every branch, so the result depends only on the platform:
    /// under persistentDataPath on Android and iOS, and a relative file name elsewhere.
    /// </summary>
    private string GetScreenShotPath(string path)
    {
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                path = Application.persistentDataPath + "/image.png";
                break;
            case RuntimePlatform.IPhonePlayer:
                path = Application.persistentDataPath + "/image.png";
                break;
            default:
                path = "image.png";
                break;
        }

        return path;
    }

    /// <summary>
    /// The 0.4-second wait lets effects draw first. ReadPixels must run after WaitForEndOfFrame,
    /// when the frame has finished rendering. The texture is kept for the in-game display, and
    /// CaptureScreenshot writes the file that GetScreenShotPath points to for sharing.
    /// </summary>
    IEnumerator CaptureGameScreen()
    {
        //エフェクトの描画を待つ
        yield return new WaitForSeconds(0.4f);

        yield return new WaitForEndOfFrame();

        int width = Screen.width;
        int height = Screen.height;

        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();

        Application.CaptureScreenshot("image.png");
        AudioManager.instance.PlaySE("Camera");

        yield return new WaitForSeconds(1.0f);

        // The texture is assigned only after a further second. showScreenShot then lets
        // StartScoreCount show the capture at the end of its sequence.
        tex_ScreenShot = tex;
        rim_ScreenShot.texture = tex_ScreenShot;
        showScreenShot = true;
    }

    /// <summary>
    /// The share text combines the reason set by SetDeathReason with nowScore. The share button
    /// appears only at the end of StartScoreCount, after nowScore has been loaded.
    /// </summary>
    public void OnSocialButton(string index)
    {
        string defaultTitle = deathReason + nowScore + "レール進んだ！ #Trocco \n【Download】";
        string appURL = "http://download.example/app";
        var media = GetScreenShotPath(string.Empty);

        SocialConnector.Share(defaultTitle + appURL, string.Empty, media);
    }

    public void HideScreenShot()
    {
        anim_ScreenShot.SetTrigger("HideSS");
    }

    public void OnPlayAgainButton()
    {
        AudioManager.instance.PlaySE("Start");

        go_PlayAgainButton.SetActive(false);
        go_BackTitleButton.SetActive(false);

        //GO/SSを非表示に
        anim_GameOverWindow.SetTrigger("HideGO");

        // FadeOutComplete uses this name as the tween's oncomplete callback, so it must be set
        // before the tween starts.
        callMethodName = "PlayAgain";
        FadeOutComplete();
    }

    public void OnBackTitleButton()
    {
        go_PlayAgainButton.SetActive(false);
        go_BackTitleButton.SetActive(false);

        //GO/SSを非表示に
        anim_GameOverWindow.SetTrigger("HideGO");

        callMethodName = "LoadGame";
        FadeOutComplete();
    }

    /// <summary>
    /// Fades the panel from the half alpha set by ShowGameOverWindow to opaque over 1.5 seconds,
    /// then calls PlayAgain or LoadGame by name.
    /// </summary>
    private void FadeOutComplete()
    {
        iTween.ValueTo(this.gameObject, iTween.Hash(
            "from", 0.5f,
            "to", 1.0f,
            "time", 1.5f,
            "onupdate", "SetValueForOut",
            "oncomplete", callMethodName
        ));
    }

    private void SetValueForOut(float alpha)
    {
        image_FadePanel.color = new Color(1, 1, 1, alpha);
    }

    /// <summary>
    /// The captured Texture2D is a native Unity object, so it is destroyed explicitly before the
    /// scene changes; enemies are cleared before the main scene is loaded again.
    /// </summary>
    private void PlayAgain()
    {
        Destroy(tex_ScreenShot);

        //全ての敵を消す
        EnemyGenerator.instance.DestroyAllEnemies();

        Application.LoadLevel("Main");
    }

    private void LoadGame()
    {
        Destroy(tex_ScreenShot);

        //全ての敵を消す
        EnemyGenerator.instance.DestroyAllEnemies();

        Application.LoadLevel("Title");
    }

    /// <summary>
    /// Builds the share sentence from the selected character and a reason key. A character number
    /// outside 0–5 leaves the name empty, and an unknown reason keeps the previous deathReason.
    /// </summary>
    public void SetDeathReason(string reason)
    {
        string characterName = string.Empty;
        int characterNum = CharacterManager.instance.UsingCharacterNum;

        switch (characterNum)
        {
            case 0:
                characterName = "縞むーにょ";
                break;
            case 1:
                characterName = "クマむーにょ";
                break;
            case 2:
                characterName = "紳士むーにょ";
                break;
            case 3:
                characterName = "苺むーにょ";
                break;
            case 4:
                characterName = "天使むーにょ";
                break;
            case 5:
                characterName = "ゾンビむーにょ";
                break;
        }

        switch (reason)
        {
            case "Water":
                deathReason = characterName + "は落っこちてしまった！";
                break;
            case "Derailment":
                deathReason = characterName + "は脱線してしまった！";
                break;
            case "Enemy":
                deathReason = characterName + "は敵にやられてしまった！";
                break;
            case "Obstacle":
                deathReason = characterName + "は障害物にぶつかってしまった！";
                break;
            case "Poison":
                deathReason = characterName + "は毒にやられてしまった！";
                break;
            case "Boss":
                deathReason = characterName + "はボスにやられてしまった！";
                break;
            case "Clear":
                deathReason = characterName + "はついにボスを倒した！！";
                break;
        }
    }

    /// <summary>
    /// Only hides the player buttons on the configured side; the mode flags and gameStart are left
    /// as they are.
    /// </summary>
    public void EndTutorial()
    {
        if (isButtonLeft)
        {
            go_RailModeButton_L.SetActive(false);
            go_ShootModeButton_L.SetActive(false);
            go_PauseButton_L.SetActive(false);
        }
        else
        {
            go_RailModeButton_R.SetActive(false);
            go_ShootModeButton_R.SetActive(false);
            go_PauseButton_R.SetActive(false);
        }
    }


}
