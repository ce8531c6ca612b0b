/*
 * Runs the cart tutorial as a chain of checkpoints. At each one it pauses the game by setting
 * Time.timeScale to 0, opens a talk panel at a fixed text index, places guide arrows and records
 * which scene to reload on failure. StartTutorial restores the state for the scene's
 * tutorialNumber, and PassCheckPoint opens each later talk. The Next and Back handlers move
 * talkBabbleCounter through the texts until an index listed in array_EndTalkBabblePos closes the
 * panel and resumes time. Destroyed props report through CheckPropDestroyed; death fades to white
 * and reloads the scene chosen by loadPoint, and finishing fades to white and loads the title
 * scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class TutorialManager : MonoBehaviour {

    //チュートリアルフェーズ番号
    public int tutorialNumber;

    //関数コール用変数
    private CartController_Tutorial sc_CartController;
    public RailGenerator_Tutorial sc_RailGenerator;
    public BulletGenerator_Tutorial sc_BulletGenerator_Tutorial;
    /// <summary>
    /// Text indices that end a conversation: showing one labels Next as OK!, and pressing Next on
    /// it closes the panel, so the conversations are 0-1, 2-4, 5-7, 8, 9, 10, 11-12, 13, 14-15 and
    /// 16-17. The leading -1 lets OnBackBabbleButton hide Back at text 0, because it tests the
    /// index before the current one.
    /// </summary>
    private int[] array_EndTalkBabblePos = { -1, 1, 4, 7, 8, 9, 10, 12, 13, 15, 17 };

    //オブジェクト管理用
    public GameObject go_FadePanel;
    public GameObject go_TalkBabbble;
    public GameObject go_BackBabbleButton;
    public GameObject go_NextBabbleButton;
    public GameObject go_ShowTalkBabbleButton;
    public Text tx_NextBabbleButton;
    /// <summary>
    /// Indexed directly by talk index, and Next can reach index 17, so this needs at least 18
    /// entries.
    /// </summary>
    public GameObject[] array_TalkBabbleTexts;
    /// <summary>
    /// Arrow 0 is moved around per checkpoint and by MoveAssistArrow, arrows 1 to 3 appear at
    /// checkpoint 1, and arrow 4 appears at checkpoint 5, so at least five entries are needed.
    /// </summary>
    public GameObject[] array_Arrows;
    public GameObject assistRails_2;

    //StreetGeneratorから
    public GameObject pf_Cart;
    public GameObject[] array_Field;

    private GameObject playerCart;
    private System.Collections.Generic.List<GameObject> list_Props;

    private GameObject pre_TalkBabble; //直前に表示していたテキスト
    private Image image_FadePanel;

    //どこまでコースを通過したか、数字で記録。0は初期状態。
    private int checkPointNumber;
    //壊したオブジェクトの数をカウント。0→石、1→木、2→ピンクキノコ、3→紫キノコ
    private int propCounter; 
    //BabbleのNoCount
    private int talkBabbleCounter;
    //アシレイルを出すための変数
    private int assistArrowCount;
    //ロードするチェックポイント
    private int loadPoint;
    //次のBABBLEボタンを押せるかどうか
    private bool showNextBabble = true;
    //トークバブルを見ていたかどうか
    [System.NonSerialized]
    public bool isShowBabble = true;



    /// <summary>
    /// StopCart uses the cart controller found here on the object tagged Player, so these lookups
    /// must finish before any checkpoint code runs.
    /// </summary>
    void Start()
    {
        image_FadePanel = go_FadePanel.GetComponent<Image>();
        sc_CartController = GameObject.FindWithTag("Player").GetComponent<CartController_Tutorial>();
    }

    /// <summary>
    /// Restores the state that PassCheckPoint(index + 1) would have left: loadPoint equals index,
    /// checkPointNumber is index + 1, and talkBabbleCounter is the first text of that checkpoint's
    /// conversation. For example, index 3 gives loadPoint 3, checkpoint 4 and counter 9, the text
    /// PassCheckPoint(4) opens. Values outside 0 to 7 change nothing.
    /// </summary>
    private void SetTutorial(int index)
    {
        switch (index)
        {
            // Only shoot mode is set here; loadPoint, checkPointNumber and talkBabbleCounter keep
            // their default of 0.
            case 0:
                ChangeModeSetting("S", true);
                break;

            case 1:
                Time.timeScale = 0;
                loadPoint = 1;
                checkPointNumber = 2;
                sc_RailGenerator.SetRailPos(1, 5, 2);
                talkBabbleCounter = 5;

                // With 12, the first MoveAssistArrow call advances to step 13 of its path. The
                // later cases use 99, which lands past the path's last step, so that method
                // returns false for them.
                assistArrowCount = 12;
                array_Arrows[0].transform.position = new Vector3(0, 0.7f, 5);
                array_Arrows[0].SetActive(true);
                break;

            case 2:
                Time.timeScale = 0;
                StopCart(false);
                loadPoint = 2;
                checkPointNumber = 3;
                sc_RailGenerator.SetRailPos(1, 16, 1);
                talkBabbleCounter = 8;

                assistArrowCount = 99;
                array_Arrows[0].transform.position = new Vector3(1, 1.1f, 18);
                array_Arrows[0].GetComponent<IconArrowScript>().SetYPos(1.1f);
                array_Arrows[0].SetActive(true);
                break;

            case 3:
                Time.timeScale = 0;
                StopCart(false);
                loadPoint = 3;
                checkPointNumber = 4;
                sc_RailGenerator.SetRailPos(-2, 22, 1);
                talkBabbleCounter = 9;

                assistArrowCount = 99;
                array_Arrows[0].transform.position = new Vector3(-2, 1.2f, 24);
                array_Arrows[0].GetComponent<IconArrowScript>().SetYPos(1.2f);
                array_Arrows[0].SetActive(true);
                break;

            case 4:
                Time.timeScale = 0;
                StopCart(false);
                loadPoint = 4;
                checkPointNumber = 5;
                sc_RailGenerator.SetRailPos(0, 26, 2);
                talkBabbleCounter = 10;

                assistArrowCount = 99;
                array_Arrows[4].SetActive(true);
                break;

            case 5:
                Time.timeScale = 0;
                StopCart(false);
                loadPoint = 5;
                checkPointNumber = 6;
                sc_RailGenerator.SetRailPos(0, 34, 1);
                talkBabbleCounter = 11;

                assistArrowCount = 99;
                array_Arrows[0].transform.position = new Vector3(0, 1.5f, 35);
                array_Arrows[0].GetComponent<IconArrowScript>().SetYPos(1.5f);
                array_Arrows[0].SetActive(true);
                break;

            case 6:
                Time.timeScale = 0;
                StopCart(false);
                loadPoint = 6;
                checkPointNumber = 7;
                sc_RailGenerator.SetRailPos(2, 43, 1);
                talkBabbleCounter = 13;

                assistArrowCount = 99;
                array_Arrows[0].transform.position = new Vector3(-1, 1.2f, 45);
                array_Arrows[0].GetComponent<IconArrowScript>().SetYPos(1.2f);
                array_Arrows[0].SetActive(true);
                break;

            case 7:
                Time.timeScale = 0;
                StopCart(false);
                loadPoint = 7;
                checkPointNumber = 8;
                sc_RailGenerator.SetRailPos(-1, 50, 2);
                talkBabbleCounter = 14;

                assistArrowCount = 99;
                array_Arrows[0].transform.position = new Vector3(0, 2.3f, 56.5f);
                array_Arrows[0].GetComponent<IconArrowScript>().SetYPos(2.3f);
                array_Arrows[0].SetActive(true);
                break;
        }
    }

    /// <summary>
    /// SetTutorial must run first so the counter matches the conversation the panel opens on.
    /// </summary>
    public void StartTutorial()
    {
        SetTutorial(tutorialNumber);
        go_TalkBabbble.SetActive(true);
    }

    //チェックポイントを通過した時の関数円
    public void PassCheckPoint(int checkNumber)
    {
        // Hides the replay button while a talk is open; the branch in OnNextBabbleButton that
        // closes a talk turns it back on.
        go_ShowTalkBabbleButton.SetActive(false);
        checkPointNumber = checkNumber;
        switch (checkNumber)
        {
            //※チュートリアル開始前に、最初のトークバブルを出す
            case 0:
                Time.timeScale = 0;
                // ManageTalkBabbles toggles rather than sets, so this shows text 0 only if it is
                // currently hidden; every case opens its first text this way.
                ManageTalkBabbles(0);
                go_TalkBabbble.SetActive(true);
                break;

            //終点に来たら、レールモードに移行する
            case 1:
                // The cart stops and rail mode replaces shoot mode. CheckPropDestroyed hides
                // arrows 1 to 3 with matching indices, and their sum 1 + 2 + 3 = 6 triggers
                // checkpoint 2.
                StopCart(true);
                Time.timeScale = 0;
                ChangeModeSetting("R", true);
                ChangeModeSetting("S", false);
                ManageTalkBabbles(2);
                go_TalkBabbble.SetActive(true);
                array_Arrows[1].SetActive(true);
                array_Arrows[2].SetActive(true);
                array_Arrows[3].SetActive(true);
                break;

            //終点に来たら、赤キノコ×1を破壊してスタート
            case 2:
                Time.timeScale = 0;
                ChangeModeSetting("R", false);
                ManageTalkBabbles(5);
                go_TalkBabbble.SetActive(true);
                array_Arrows[0].SetActive(true);
                assistRails_2.SetActive(true);
                // In cases 2 to 8, loadPoint is the checkpoint number minus one, so a failure
                // after checkpoint n reloads Tutorial_(n - 1).
                loadPoint = 1;
                break;

            //終点に来たら、レールを設置してスタート
            case 3:
                Time.timeScale = 0;
                ManageTalkBabbles(8);
                go_TalkBabbble.SetActive(true);
                // Arrow 0 gets the same position and SetYPos height that SetTutorial uses for the
                // scene resuming at this checkpoint.
                array_Arrows[0].transform.position = new Vector3(1, 1.1f, 18);
                array_Arrows[0].GetComponent<IconArrowScript>().SetYPos(1.1f);
                array_Arrows[0].SetActive(true);
                loadPoint = 2;
                break;

            //終点に来たら、木×1を破壊してスタート
            case 4:
                Time.timeScale = 0;
                ManageTalkBabbles(9);
                go_TalkBabbble.SetActive(true);
                array_Arrows[0].transform.position = new Vector3(-2, 1.2f, 24);
                array_Arrows[0].GetComponent<IconArrowScript>().SetYPos(1.2f);
                array_Arrows[0].SetActive(true);
                loadPoint = 3;
                break;

            //終点に来たら、紫キノコ×1を破壊してスタート
            case 5:
                Time.timeScale = 0;
                ManageTalkBabbles(10);
                go_TalkBabbble.SetActive(true);
                array_Arrows[4].SetActive(true);
                loadPoint = 4;
                break;

            //終点に来たら、レールを設置してスタート
            case 6:
                Time.timeScale = 0;
                ManageTalkBabbles(11);
                go_TalkBabbble.SetActive(true);
                array_Arrows[0].transform.position = new Vector3(0, 1.5f, 35);
                array_Arrows[0].GetComponent<IconArrowScript>().SetYPos(1.5f);
                array_Arrows[0].SetActive(true);
                loadPoint = 5;
                break;

            //終点に来たら、木を×2を破壊してスタート
            case 7:
                Time.timeScale = 0;
                ManageTalkBabbles(13);
                go_TalkBabbble.SetActive(true);
                array_Arrows[0].transform.position = new Vector3(-1, 1.2f, 45);
                array_Arrows[0].GetComponent<IconArrowScript>().SetYPos(1.2f);
                array_Arrows[0].SetActive(true);
                loadPoint = 6;
                break;

            //終点に来たら、ベンチを破壊してスタート
            case 8:
                Time.timeScale = 0;
                ManageTalkBabbles(14);
                go_TalkBabbble.SetActive(true);
                array_Arrows[0].transform.position = new Vector3(0, 2.3f, 56.5f);
                array_Arrows[0].GetComponent<IconArrowScript>().SetYPos(2.3f);
                array_Arrows[0].SetActive(true);
                loadPoint = 7;
                break;

            //終点に来たら、OK!
            case 99:
                // The counter is set directly to 16, so Next shows 17 (labelled OK!), and the
                // following press takes the reload branch in OnNextBabbleButton.
                talkBabbleCounter = 16;
                ManageTalkBabbles(16);
                go_TalkBabbble.SetActive(true);
                break;
        }
        // The Next button is toggled, not set, so this relies on OnNextBabbleButton having toggled
        // it off when it closed the previous talk.
        isShowBabble = true;
        ManageNextBabbleButton();
    }

    public void StopCart(bool frag)
    {
        sc_CartController.TutorialMovement(frag);
    }

    //モード設定を変えるための関数
    private void ChangeModeSetting(string modeName, bool state)
    {
        // Only "R" and "S" are recognised; any other name changes nothing.
        if (modeName == "R") { sc_RailGenerator.RAIL_MODE_CONTROLL = state; }
        if (modeName == "S") { sc_BulletGenerator_Tutorial.SHOOT_MODE_CONTROLL = state; }
    }

    /// <summary>
    /// Text 17 is the last one; pressing Next on it reloads the scene for the current loadPoint
    /// instead of advancing.
    /// </summary>
    public void OnNextBabbleButton()
    {
        if (talkBabbleCounter == 17)
        {
            ReloadScene();
            return;
        }
        // Hides the current text and toggles Next off; the branch below either toggles it back on
        // or leaves it off until the next talk opens.
        ManageTalkBabbles(talkBabbleCounter);
        ManageNextBabbleButton();
        // The end test uses the index before the post-increment, so the counter already points at
        // the following text either way. Example: at 3, the counter becomes 4 and text 4 appears
        // as OK!; pressing again at 4 closes the panel and leaves the counter at 5, the text
        // PassCheckPoint(2) opens.
        if (array_EndTalkBabblePos.Contains<int>(talkBabbleCounter++) == false)
        {
            ManageTalkBabbles(talkBabbleCounter);
            go_BackBabbleButton.SetActive(true);
            ManageNextBabbleButton();
        }
        else
        {
            // Closing the talk resumes time, clears isShowBabble and offers the replay button.
            go_TalkBabbble.SetActive(false);
            go_BackBabbleButton.SetActive(false);
            if (Time.timeScale != 1)
            {
                Time.timeScale = 1;
            }
            isShowBabble = false;
            go_ShowTalkBabbleButton.SetActive(true);
        }
    }

    public void OnBackBabbleButton()
    {
        // Hides the current text, steps back one and shows that text. Back disappears once the
        // shown text starts its conversation: from 3 the counter drops to 2, and since 1 is an end
        // index, Back is hidden.
        ManageTalkBabbles(talkBabbleCounter);
        talkBabbleCounter--;
        ManageTalkBabbles(talkBabbleCounter);
        if (array_EndTalkBabblePos.Contains<int>(talkBabbleCounter - 1) == true)
        {
            go_BackBabbleButton.SetActive(false);
        }
    }

    public void OnShowTalkBabbleButton()
    {
        // Rewinds the counter to the first text of the current checkpoint's conversation, the same
        // index PassCheckPoint opens. Other checkpoint numbers leave it unchanged.
        switch (checkPointNumber)
        {
            case 0:
                talkBabbleCounter = 0;
                break;

            case 1:
                talkBabbleCounter = 2;
                break;

            case 2:
                talkBabbleCounter = 5;
                break;

            case 3:
                talkBabbleCounter = 8;
                break;

            case 4:
                talkBabbleCounter = 9;
                break;

            case 5:
                talkBabbleCounter = 10;
                break;

            case 6:
                talkBabbleCounter = 11;
                break;

            case 7:
                talkBabbleCounter = 13;
                break;

            case 8:
                talkBabbleCounter = 14;
                break;
        }
        ShowTalkBabbleAgain(checkPointNumber);
    }

    //もう一回見れるようなトークを出すための関数
    public void ShowTalkBabbleAgain(int checkNumber)
    {
        // Repeats PassCheckPoint's pause, text and loadPoint for each checkpoint. It positions
        // arrow 0 only for checkpoint 7 and does not activate arrows 1 to 4 or assistRails_2.
        go_ShowTalkBabbleButton.SetActive(false);
        checkPointNumber = checkNumber;
        switch (checkNumber)
        {
            case 0:
                Time.timeScale = 0;
                ManageTalkBabbles(0);
                go_TalkBabbble.SetActive(true);
                break;

            //終点に来たら、レールモードに移行する
            case 1:
                StopCart(true);
                Time.timeScale = 0;
                ChangeModeSetting("R", true);
                ChangeModeSetting("S", false);
                ManageTalkBabbles(2);
                go_TalkBabbble.SetActive(true);
                break;

            //終点に来たら、赤キノコ×1を破壊してスタート
            case 2:
                Time.timeScale = 0;
                ChangeModeSetting("R", false);
                ManageTalkBabbles(5);
                go_TalkBabbble.SetActive(true);
                loadPoint = 1;
                break;

            //終点に来たら、レールを設置してスタート
            case 3:
                Time.timeScale = 0;
                ManageTalkBabbles(8);
                go_TalkBabbble.SetActive(true);
                loadPoint = 2;
                break;

            //終点に来たら、木を破壊してスタート
            case 4:
                Time.timeScale = 0;
                ManageTalkBabbles(9);
                go_TalkBabbble.SetActive(true);
                loadPoint = 3;
                break;

            //終点に来たら、紫キノコを破壊してスタート
            case 5:
                Time.timeScale = 0;
                ManageTalkBabbles(10);
                go_TalkBabbble.SetActive(true);
                loadPoint = 4;
                break;

            //終点に来たら、レールを設置してスタート
            case 6:
                Time.timeScale = 0;
                ManageTalkBabbles(11);
                go_TalkBabbble.SetActive(true);
                loadPoint = 5;
                break;

            //終点に来たら、木を×2を破壊してスタート
            case 7:
                Time.timeScale = 0;
                ManageTalkBabbles(13);
                go_TalkBabbble.SetActive(true);
                array_Arrows[0].transform.position = new Vector3(-1, 1.2f, 45);
                array_Arrows[0].GetComponent<IconArrowScript>().SetYPos(1.2f);
                array_Arrows[0].SetActive(true);
                loadPoint = 6;
                break;

            //終点に来たら、ベンチを破壊してスタート
            case 8:
                Time.timeScale = 0;
                ManageTalkBabbles(14);
                go_TalkBabbble.SetActive(true);
                loadPoint = 7;
                break;
        }
        isShowBabble = true;
        ManageNextBabbleButton();
    }

    private void ManageTalkBabbles(int index)
    {
        // Hiding a text resets the Next label, and showing an end index switches it to OK!, so the
        // label follows the last text shown. Nothing checks the wanted state, so callers must
        // alternate hide and show strictly.
        if (array_TalkBabbleTexts[index].activeSelf)
        {
            array_TalkBabbleTexts[index].SetActive(false);
            tx_NextBabbleButton.text = "つぎへ";
        }
        else
        {
            if (array_EndTalkBabblePos.Contains<int>(index) == true)
            {
                tx_NextBabbleButton.text = "OK!";
            }
            array_TalkBabbleTexts[index].SetActive(true);
        }
    }

    private void ManageNextBabbleButton()
    {
        if (go_NextBabbleButton.activeSelf)
        {
            go_NextBabbleButton.SetActive(false);
        }
        else
        {
            go_NextBabbleButton.SetActive(true);
        }
    }

    //こっからTutorialPropScriptから引っ張ってきた関数
    //オブジェクトを壊した時の処理
    public void CheckPropDestroyed(int index)
    {
        // The index doubles as the arrow to hide, so it must lie within array_Arrows.
        array_Arrows[index].SetActive(false);
        // Only indices 1 to 3 add to the running sum. The checkpoint 2 talk opens when the sum is
        // exactly 6, for example after reports of 1, 2 and 3; index 0 or 4 only hides its arrow.
        if (index != 0 && index <= 3)
        {
            propCounter += index;
            if (propCounter == 6)
            {
                PassCheckPoint(2);
            }
        }
    }

    public void ManageShowTalkBabbleButton(bool state)
    {
        go_ShowTalkBabbleButton.SetActive(state);
    }

    //プレイヤーがやられたときの処理
    public void DeathPlayer()
    {
        // Closes the tutorial UI, clears all enemies and starts the fade whose completion reloads
        // the scene chosen by loadPoint.
        go_ShowTalkBabbleButton.SetActive(false);
        GameObject.FindWithTag("Canvas").GetComponent<TutorialUIScript>().EndTutorial();
        isShowBabble = true;
        EnemyGenerator.instance.DestroyAllEnemies();
        FadeOut();
    }

    private void FadeOut()
    {
        go_FadePanel.SetActive(true);
        // iTween invokes SetValueForOut and FailedTutorial by name through messages, so renaming
        // those private methods silently breaks the fade. The white panel's alpha goes from 0 to 1
        // over 1.5 seconds.
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", 1.5f, "onupdate", "SetValueForOut", "oncomplete", "FailedTutorial"));
    }
    
    private void SetValueForOut(float alpha)
    {
        image_FadePanel.color = new Color(1f, 1f, 1f, alpha);
    }

    private void FailedTutorial()
    {
        ReloadScene();
        Camera.main.GetComponent<CameraController>().StopCamera(false);
    }
    
    private void ReloadScene()
    {
        // Maps loadPoint 0 to 7 to the scene of the same number, and any other value loads
        // nothing. For example, loadPoint 4, set by PassCheckPoint(5), loads Tutorial_4.
        switch (loadPoint)
        {
            case 0:
                Application.LoadLevel("Tutorial_0");
                break;
            case 1:
                Application.LoadLevel("Tutorial_1");
                break;
            case 2:
                Application.LoadLevel("Tutorial_2");
                break;
            case 3:
                Application.LoadLevel("Tutorial_3");
                break;
            case 4:
                Application.LoadLevel("Tutorial_4");
                break;
            case 5:
                Application.LoadLevel("Tutorial_5");
                break;
            case 6:
                Application.LoadLevel("Tutorial_6");
                break;
            case 7:
                Application.LoadLevel("Tutorial_7");
                break;
        }
    }

    private void FadeIn()
    {
        go_ShowTalkBabbleButton.SetActive(false);
        go_FadePanel.SetActive(true);
        // Uses the same name-based callbacks as FadeOut, but runs for 2 seconds with a cubic
        // ease-in and ends in the title scene.
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", 2f, "easeType", "easeInCubic", "onupdate", "SetValueForIn", "oncomplete", "BackTitle"));
    }

    private void SetValueForIn(float alpha)
    {
        image_FadePanel.color = new Color(1f, 1f, 1f, alpha);
    }

    private void BackTitle()
    {
        Application.LoadLevel("Title");
    }

    public bool MoveAssistArrow()
    {
        // Moves arrow 0 one step along a fixed path and reports whether it did. From loadPoint 3
        // on, and once the counter passes 22, it returns false without moving. The counter is
        // incremented first, so from 0 the first call uses step 1, and SetTutorial's 12 resumes at
        // step 13, position (0, 0.7, 6).
        if (loadPoint >= 3)
        {
            return false;
        }
        
        assistArrowCount++;
        // Steps that leave a coordinate unset use these defaults, so steps 13 to 22 keep x at 0,
        // and y falls back to 0.7 after step 19.
        float x = 0;
        float y = 0.7f;
        float z = 1f;
        switch (assistArrowCount)
        {
            case 0:
                x = 0;
                z = 1;
                break;

            case 1:
                x = -1;
                z = 1;
                break;

            case 2:
                x = -2;
                z = 1;
                break;

            case 3:
                x = -2;
                z = 2;
                break;

            case 4:
                x = -2;
                z = 3;
                break;

            case 5:
                x = -1;
                z = 3;
                break;

            case 6:
                x = 0;
                z = 3;
                break;

            case 7:
                x = 1;
                z = 3;
                break;

            case 8:
                x = 2;
                z = 3;
                break;

            case 9:
                x = 2;
                z = 4;
                break;

            case 10:
                x = 2;
                z = 5;
                break;

            case 11:
                x = 1;
                z = 5;
                break;

            case 12:
                // The arrow is hidden but still moved to (0, 0.7, 5); it stays hidden until
                // something reactivates it, such as PassCheckPoint(2).
                array_Arrows[0].SetActive(false);
                x = 0;
                z = 5;
                break;

            case 13:
                z = 6;
                break;

            case 14:
                z = 7;
                break;

            case 15:
                z = 8;
                break;

            case 16:
                z = 9;
                break;

            case 17:
                z = 10f;
                break;

            case 18:
                z = 11f;
                break;

            case 19:
                z = 12f;
                y = 1.3f;
                // SetYPos is passed 1.3 at step 19 and 0.7 again at step 20, matching the height
                // used in the position.
                array_Arrows[0].GetComponent<IconArrowScript>().SetYPos(y);
                break;

            case 20:
                z = 13f;
                array_Arrows[0].GetComponent<IconArrowScript>().SetYPos(y);
                break;
            case 21:
                z = 14f;
                break;

            case 22:
                array_Arrows[0].SetActive(false);
                break;

            default:
                return false;
        }
        array_Arrows[0].transform.position = new Vector3(x, y, z);
        return true;
    }

    //チュートリアルのクリア処理
    public void FinishTutorial()
    {
        go_ShowTalkBabbleButton.SetActive(false);
        GameObject.FindWithTag("Canvas").GetComponent<TutorialUIScript>().EndTutorial();
        // Records the clear as 1 on the game manager, then stops the cart and fades to the title
        // scene.
        GameManager.instance.isClearTutorial = 1;
        StopCart(true);
        isShowBabble = true;
        FadeIn();
    }
}
