/*
 * Runs the title-screen character carousel: six characters sit 1.8 units apart along x, and this
 * object's x is set to -1.8 times the chosen index so that character is centred. Start restores
 * the saved character and gun, tints locked characters and places the carousel without animating.
 * Update turns one press and release into one step, either a tap on an arrow touch area or a drag
 * that began on one. Every step goes through SetCharacter, which saves the choice to
 * CharacterManager and refreshes the UI and spotlight. TitleScript later asks
 * StartSelectedCharacter for the objects to move forward when the game starts.
 */
using UnityEngine;
using System.Collections.Generic;

public class TitleCharacterScript : MonoBehaviour {

    public GameObject go_touchArea_R;
    public GameObject go_touchArea_L;

    public GameObject go_ArrowRight;
    public GameObject go_ArrowLeft;

    /// <summary>
    /// Indexed by character number 0 to 5, matching list_CartDust and the 1.8-unit spacing.
    /// </summary>
    public List<GameObject> list_Chara;
    public List<GameObject> list_Chara_0_Gun;
    public List<GameObject> list_Chara_1_Gun;
    public List<GameObject> list_Chara_2_Gun;
    public List<GameObject> list_Chara_3_Gun;
    public List<GameObject> list_Chara_4_Gun;
    public List<GameObject> list_Chara_5_Gun;

    public List<ParticleSystem> list_CartDust;

    public CharacterSpotsScript sc_CharacterSpotsScript;
    public TitleUIScript sc_TitleUIScript;

    /// <summary>
    /// Element 0 is used for locked characters and element 1 for unlocked ones.
    /// </summary>
    public Material[] mat_Characters;

    GameObject go_Character;
    GameObject go_Gun;
    Transform transf_Characters;
    
    /// <summary>
    /// The touch area hit on press; the release must hit the same one to count as a tap.
    /// </summary>
    GameObject touchedArrow;
    Vector3 startTouchPos;
    Vector3 curTouchPos;
    /// <summary>
    /// True from a press on a touch area until the next release.
    /// </summary>
    bool scrolling;

    /// <summary>
    /// Index of the character whose cart dust is playing, starting from the saved choice; after a
    /// step, that dust is stopped and this is replaced by charaNum.
    /// </summary>
    int useCharaIndex;
    int gunIndex;
    int charaNum;
    /// <summary>
    /// -1 means no index has been recorded yet, so neither re-show case in SwitchArrowBalloon can
    /// match before the first call.
    /// </summary>
    int preCharaNum = -1;

    // Use this for initialization
    void Start(){
        transf_Characters = GetComponent<Transform>();

        useCharaIndex = CharacterManager.instance.UsingCharacterNum;
        charaNum = useCharaIndex;
        // charaNum is set directly rather than through SetCharacter, so the start button,
        // spotlight and saved choice are not touched here.
        sc_TitleUIScript.UpdateCharacterBabble(charaNum);
        
        gunIndex = WeaponLevelManager.instance.UsingGunNumer;
        SetSelectedGun(gunIndex);

        UpdateCharacterMaterial();
        SetStartCharacter();
    }

    // Update is called once per frame
    void Update() {
        if (Input.GetMouseButtonDown(0)) {
            // The UI check reads the first touch's fingerId, or the mouse pointer's -1 when no
            // touch is present.
            if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.touchCount > 0 ? Input.GetTouch(0).fingerId : -1)) {
                Ray cameraRay = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                // A press over UI, or one that hits nothing within 100 units, leaves scrolling
                // unchanged; a press on any other collider cancels it.
                if (Physics.Raycast(cameraRay, out hit, 100f)) {
                    if (hit.collider.gameObject == go_touchArea_R || hit.collider.gameObject == go_touchArea_L) {
                        touchedArrow = hit.collider.gameObject;
                        startTouchPos = Input.mousePosition;
                        scrolling = true;
                    }else {
                        scrolling = false;
                    }
                }
            }
        }

        if (scrolling) {
            // The step is decided on release, so a held press does nothing until the button or
            // finger lifts.
            if (Input.GetMouseButtonUp(0)) {
                scrolling = false;

                float tempXpos = 0;

                Ray cameraRay = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;

                // A release that hits the same touch area that was pressed counts as a tap on that
                // side's arrow.
                if (Physics.Raycast(cameraRay, out hit, 100f) && hit.collider.gameObject == touchedArrow) {    // 캐릭터가 터치되었는지 검사
                    if(hit.collider.gameObject == go_touchArea_L){   // 왼쪽 버튼이 터치되었다면
                        if(charaNum != 0){  // 왼쪽 캐릭터로 넘길 수 있는 상태이면
                            // Each case moves to the previous index and targets x = -1.8 × the new
                            // index; from 3, for example, this calls SetCharacter(2) and targets x
                            // = -3.6.
                            switch (charaNum) {
                                case 1:
                                    tempXpos = 0;
                                    SetCharacter(0);
                                    SwitchArrowBalloon(0);
                                    break;
                                case 2:
                                    tempXpos = -1.8f;
                                    SetCharacter(1);
                                    SwitchArrowBalloon(1);
                                    break;
                                case 3:
                                    tempXpos = -3.6f;
                                    SetCharacter(2);
                                    SwitchArrowBalloon(2);
                                    break;
                                case 4:
                                    tempXpos = -5.4f;
                                    SetCharacter(3);
                                    SwitchArrowBalloon(3);
                                    break;
                                case 5:
                                    tempXpos = -7.2f;
                                    SetCharacter(4);
                                    SwitchArrowBalloon(4);
                                    break;
                            }
                            // Tweens this object's x over 0.4 s with easeOutCubic; y and z are
                            // left as they are.
                            iTween.MoveTo(gameObject, iTween.Hash(
                                "x", tempXpos,
                                "easetype", "easeOutCubic",
                                "time", 0.4f
                            ));
                        }
                    }else if (hit.collider.gameObject == go_touchArea_R) {  // 오른쪽 버튼이 터치되었다면
                        if(charaNum != 5) { // 오른쪽 캐릭터로 넘길 수 있는 상태이면
                            // Mirror of the left side, moving to the next index; from 4, for
                            // example, it becomes 5 at x = -9.0.
                            switch (charaNum) {
                                case 0:
                                    tempXpos = -1.8f;
                                    SetCharacter(1);
                                    SwitchArrowBalloon(1);
                                    break;
                                case 1:
                                    tempXpos = -3.6f;
                                    SetCharacter(2);
                                    SwitchArrowBalloon(2);
                                    break;
                                case 2:
                                    tempXpos = -5.4f;
                                    SetCharacter(3);
                                    SwitchArrowBalloon(3);
                                    break;
                                case 3:
                                    tempXpos = -7.2f;
                                    SetCharacter(4);
                                    SwitchArrowBalloon(4);
                                    break;
                                case 4:
                                    tempXpos = -9.0f;
                                    SetCharacter(5);
                                    SwitchArrowBalloon(5);
                                    break;
                            }
                            iTween.MoveTo(gameObject, iTween.Hash(
                                "x", tempXpos,
                                "easetype", "easeOutCubic",
                                "time", 0.4f
                            ));
                        }
                    }
                }else{// 캐릭터가 터치되었다면
                    // Any other release, including one that hits nothing, is read as a drag from
                    // the pressed point.
                    curTouchPos = Input.mousePosition;
                    
                    // A rightward drag steps back one character; everything else, including zero
                    // movement, steps forward. So at index 0 even a rightward drag moves to 1, and
                    // at index 5 only a rightward drag does anything.
                    if (charaNum != 0 && startTouchPos.x < curTouchPos.x) {
                        switch (charaNum) {
                            case 1:
                                tempXpos = 0;
                                SetCharacter(0);
                                SwitchArrowBalloon(0);
                                break;
                            case 2:
                                tempXpos = -1.8f;
                                SetCharacter(1);
                                SwitchArrowBalloon(1);
                                break;
                            case 3:
                                tempXpos = -3.6f;
                                SetCharacter(2);
                                SwitchArrowBalloon(2);
                                break;
                            case 4:
                                tempXpos = -5.4f;
                                SetCharacter(3);
                                SwitchArrowBalloon(3);
                                break;
                            case 5:
                                tempXpos = -7.2f;
                                SetCharacter(4);
                                SwitchArrowBalloon(4);
                                break;
                        }
                        iTween.MoveTo(gameObject, iTween.Hash(
                            "x", tempXpos,
                            "easetype", "easeOutCubic",
                            "time", 0.4f
                        ));
                    }else if (charaNum != 5) {
                        switch (charaNum) {
                            case 0:
                                tempXpos = -1.8f;
                                SetCharacter(1);
                                SwitchArrowBalloon(1);
                                break;
                            case 1:
                                tempXpos = -3.6f;
                                SetCharacter(2);
                                SwitchArrowBalloon(2);
                                break;
                            case 2:
                                tempXpos = -5.4f;
                                SetCharacter(3);
                                SwitchArrowBalloon(3);
                                break;
                            case 3:
                                tempXpos = -7.2f;
                                SetCharacter(4);
                                SwitchArrowBalloon(4);
                                break;
                            case 4:
                                tempXpos = -9.0f;
                                SetCharacter(5);
                                SwitchArrowBalloon(5);
                                break;
                        }
                        iTween.MoveTo(gameObject, iTween.Hash(
                            "x", tempXpos,
                            "easetype", "easeOutCubic",
                            "time", 0.4f
                        ));
                    }
                }

                // SetCharacter has already started the new character's dust, so the previous
                // character's dust is stopped and its index replaced.
                if (charaNum != useCharaIndex) {
                    list_CartDust[useCharaIndex].Stop();
                    useCharaIndex = charaNum;
                }
            }
        }
    }

    /// <summary>
    /// Each list holds the five gun objects for one character, and index picks which one to show.
    /// Character 0's gun always shows; the others show only when CheckEnableCharacter passes for
    /// them. An index outside 0 to 4 hides every gun, and each list needs at least five entries.
    /// </summary>
    public void SetSelectedGun(int index) {
        for (int i = 0; i < 5; i++) {
            if (i == index) list_Chara_0_Gun[i].SetActive(true);
            else list_Chara_0_Gun[i].SetActive(false);
        }

        for (int i = 0; i < 5; i++) {
            if (i == index && CharacterManager.instance.CheckEnableCharacter(1)) list_Chara_1_Gun[i].SetActive(true);
            else list_Chara_1_Gun[i].SetActive(false);
        }

        for (int i = 0; i < 5; i++) {
            if (i == index && CharacterManager.instance.CheckEnableCharacter(2)) list_Chara_2_Gun[i].SetActive(true);
            else list_Chara_2_Gun[i].SetActive(false);
        }

        for (int i = 0; i < 5; i++) {
            if (i == index && CharacterManager.instance.CheckEnableCharacter(3)) list_Chara_3_Gun[i].SetActive(true);
            else list_Chara_3_Gun[i].SetActive(false);
        }

        for (int i = 0; i < 5; i++) {
            if (i == index && CharacterManager.instance.CheckEnableCharacter(4)) list_Chara_4_Gun[i].SetActive(true);
            else list_Chara_4_Gun[i].SetActive(false);
        }

        for (int i = 0; i < 5; i++) {
            if (i == index && CharacterManager.instance.CheckEnableCharacter(5)) list_Chara_5_Gun[i].SetActive(true);
            else list_Chara_5_Gun[i].SetActive(false);
        }
    }

    /// <summary>
    /// Returns the character num places away from useCharaIndex. TitleScript passes 0 and -1, and
    /// with useCharaIndex 0 the -1 request yields null; only the lower bound is checked.
    /// </summary>
    public GameObject StartSelectedCharacter(int num) {
        if (useCharaIndex + num >= 0) {
            return list_Chara[useCharaIndex + num];
        }
        else return null;
    }

    /// <summary>
    /// Characters 1 to 5 get mat_Characters[1] when unlocked and mat_Characters[0] otherwise, on
    /// both their own renderer and the child named "Character"; character 0 keeps its material.
    /// </summary>
    public void UpdateCharacterMaterial() {
        for (int i = 1; i <= 5; i++) {
            if (CharacterManager.instance.CheckEnableCharacter(i)) {
                list_Chara[i].GetComponent<MeshRenderer>().material = mat_Characters[1];
                list_Chara[i].transform.FindChild("Character").GetComponent<MeshRenderer>().material = mat_Characters[1];
            }else {
                list_Chara[i].GetComponent<MeshRenderer>().material = mat_Characters[0];
                list_Chara[i].transform.FindChild("Character").GetComponent<MeshRenderer>().material = mat_Characters[0];
            }
        }
    }

    /// <summary>
    /// Places the carousel at -1.8 × the saved index without a tween and starts that character's
    /// dust. Only cases 0, 4 and 5 call SwitchArrowBalloon: for 0 and 5 it hides that side's arrow,
    /// and for 4 it only records the index.
    /// </summary>
    void SetStartCharacter(){
        switch (useCharaIndex){
            case 0:
                transf_Characters.position = Vector3.zero;
                go_Character = list_Chara[0];
                list_CartDust[0].Play();
                SwitchArrowBalloon(0);
                break;
            case 1:
                transf_Characters.position = new Vector3(-1.8f, 0, 0);
                go_Character = list_Chara[1];
                list_CartDust[1].Play();
                break;
            case 2:
                transf_Characters.position = new Vector3(-3.6f, 0, 0);
                go_Character = list_Chara[2];
                list_CartDust[2].Play();
                break;
            case 3:
                transf_Characters.position = new Vector3(-5.4f, 0, 0);
                go_Character = list_Chara[3];
                list_CartDust[3].Play();
                break;
            case 4:
                transf_Characters.position = new Vector3(-7.2f, 0, 0);
                go_Character = list_Chara[4];
                list_CartDust[4].Play();
                SwitchArrowBalloon(4);
                break;
            case 5:
                transf_Characters.position = new Vector3(-9.0f, 0, 0);
                go_Character = list_Chara[5];
                list_CartDust[5].Play();
                SwitchArrowBalloon(5);
                break;
        }
    }

    /// <summary>
    /// Reapplies the current index through SetCharacter, which refreshes the start button,
    /// spotlight and babble and saves the choice again; it also replays that character's dust.
    /// </summary>
    public void UpdateSelectingCharacter() {
        SetCharacter(charaNum);
    }

    void SetCharacter(int num){
        // The start button's usable state follows the unlock check, but the index is saved to
        // UsingCharacterNum even for a locked character.
        sc_TitleUIScript.UpdateUsableStartButton(CharacterManager.instance.CheckEnableCharacter(num), num);

        CharacterManager.instance.UsingCharacterNum = num;
        go_Character = list_Chara[num];
        list_CartDust[num].Play();
        sc_CharacterSpotsScript.ChangeSpotSize(num);

        // charaNum changes only after the calls above, and before the babble update that reads it.
        charaNum = num;
        sc_TitleUIScript.UpdateCharacterBabble(charaNum);
    }
    
    void SwitchArrowBalloon(int index) {
        // Hides the arrow on the side reached at an end, and shows it again only when stepping off
        // that end (0 to 1, or 5 to 4). Other moves just record the index; for example, 2 to 3
        // changes nothing visible.
        if(index == 0){
            go_ArrowLeft.GetComponent<ArrowBalloonScript>().HideArrowBalloon();
        }else if(index == 5){
            go_ArrowRight.GetComponent<ArrowBalloonScript>().HideArrowBalloon();
        }else if(preCharaNum == 0 && index == 1){
            go_ArrowLeft.GetComponent<ArrowBalloonScript>().ShowArrowBalloon();
        }else if(preCharaNum == 5 && index == 4){
            go_ArrowRight.GetComponent<ArrowBalloonScript>().ShowArrowBalloon();
        }
        preCharaNum = index;
    }
}
