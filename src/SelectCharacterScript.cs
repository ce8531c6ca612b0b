/*
 * Lets the player step through six characters by sliding the main camera along x, one world unit
 * per character index, while the selected one spins in place. Start reads the current index from
 * CharacterManager, and Update eases the camera toward it on every frame. Move changes the index
 * and the arrow buttons' visibility. OnSelectButton stores the index back and loads the Title
 * scene half a second later.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class SelectCharacterScript : MonoBehaviour {
    
    /// <summary>
    /// Highest character index, counting from zero, so six characters exist.
    /// </summary>
    const int charaMax = 5; // 0 origin
    
    public List<GameObject> list_Character;
    
    public GameObject rightButton;
    public GameObject leftButton;
    
    private Transform transf_Camera;
    private int characterNum;
    private float defaultYpos;
    private float defaultZpos;
    private float cameraXpos;
    private float velocity;

	// Use this for initialization
	void Start () {
        characterNum = CharacterManager.instance.UsingCharacterNum;
        transf_Camera = Camera.main.transform;
        // The assignments inside the constructor keep the camera's scene height and depth, which
        // Update reuses as fixed y and z.
        transf_Camera.position = new Vector3(characterNum, defaultYpos = transf_Camera.position.y, defaultZpos = transf_Camera.position.z);
        // Update overwrites the position set above, so the camera starts from x = -1 and glides to
        // the saved index; Move(0) only refreshes the buttons.
        cameraXpos = -1;
        Move(0);
	}
	
	// Update is called once per frame
	void Update () {
        // velocity is carried between frames for SmoothDamp, and 0.3 s is roughly the time it
        // takes to reach the target.
        cameraXpos = Mathf.SmoothDamp(cameraXpos, characterNum, ref velocity, 0.3f);
        transf_Camera.position = new Vector3(cameraXpos, defaultYpos, defaultZpos);
        for(int i = 0; i < list_Character.Count; i++){
            if(i == characterNum)
                list_Character[i].transform.Rotate(Vector3.up * 120 * Time.deltaTime, Space.Self);
            else
                list_Character[i].transform.eulerAngles = new Vector3(0, 180, 0);
        }
	}
    
    public void Move(int num) {
        // Only +1 and -1 change the index, which stays within 0..charaMax; for example, a +1 at
        // index 5 is ignored.
        if(num == 1 && characterNum < charaMax)
            characterNum += num;
        else if(num == -1){
            if(characterNum > 0)
                characterNum += num;
        }
        
        if(characterNum == charaMax){
            rightButton.GetComponent<Image>().enabled = false;
            rightButton.transform.FindChild("Image").GetComponent<Image>().enabled = false;
        }else if(characterNum == 0){
            leftButton.GetComponent<Image>().enabled = false;
            leftButton.transform.FindChild("Image").GetComponent<Image>().enabled = false;
        }else{
            rightButton.GetComponent<Image>().enabled = true;
            rightButton.transform.FindChild("Image").GetComponent<Image>().enabled = true;
            leftButton.GetComponent<Image>().enabled = true;
            leftButton.transform.FindChild("Image").GetComponent<Image>().enabled = true;
        }
    }
    
    public void OnSelectButton(){
        CharacterManager.instance.UsingCharacterNum = characterNum;
        Invoke("LoadCharacterScene", 0.5f);
    }
    
    void LoadCharacterScene() {
        Application.LoadLevel("Title");
    }
}
