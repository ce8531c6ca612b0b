/*
 * Keeps rail pieces scrolling along +x and runs the start sequence. GameStart marks the spots
 * script, fades the music, takes the selected character and the one before it from
 * TitleCharacterScript, and shows the fade panel. Update then pushes those characters along z and,
 * after 0.5 seconds, fades the panel to opaque white over one second before loading the Main
 * scene.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class TitleScript : MonoBehaviour {
	public float scrollRailSpeed = 1f;
	
	public List<GameObject> list_Rail;
	
	public GameObject go_FadePanel;
	
	public CharacterSpotsScript sc_CharacterSpotsScript;
	public TitleCharacterScript sc_TitleCharacterScript;
	
	GameObject go_SelectedChara;
	GameObject go_SelectedChara_pre;
	
	bool start;
	bool startFade;
	float timer;
	
	void Update () {
		for(int i = 0; i < list_Rail.Count; i++){
			list_Rail[i].transform.position += Vector3.right * Time.deltaTime * scrollRailSpeed;
		}
		
		for(int i = 0; i < list_Rail.Count; i++){
			// A piece past x = 3 jumps to one unit behind the previous piece in the list, with the
			// first wrapping to the last; for example, piece 2 lands at piece 1's x minus 1.
			if(list_Rail[i].transform.position.x > 3f){
				int temp = (i-1 < 0) ? list_Rail.Count - 1 : i-1;
				list_Rail[i].transform.position = list_Rail[temp].transform.position - Vector3.right;
			}
		}
		
		if (start) {
			iTween.MoveAdd(go_SelectedChara, iTween.Hash(
                "z", 3,
                "time", 2,
                "easetype", "Linear"
            ));
			// Null when the selected character is the first one.
			if(go_SelectedChara_pre != null){
				iTween.MoveAdd(go_SelectedChara_pre, iTween.Hash(
	                "z", 3,
	                "time", 2,
	                "easetype", "Linear"
	            ));
			}
			
			timer += Time.deltaTime;
			
			if (timer > 0.5f && startFade) {
				iTween.ValueTo(gameObject, iTween.Hash(
	                "from", 0f,
	                "to", 1f,
	                "time", 1f,
	                "onupdate", "SetValue",
	                "oncomplete", "StartGame"
	            ));
	            // Cleared so the fade tween is created only once.
	            startFade = false;
            }
		}
	}
	
	void SetValue(float alpha){
	    go_FadePanel.GetComponent<UnityEngine.UI.Image>().color = new Color(1, 1, 1, alpha);
	}
	
	void StartGame() {
	    Application.LoadLevel("Main");
	}
	
	public void GameStart(){
		sc_CharacterSpotsScript.isGameStart = true;
		GameObject.FindWithTag("Audio").GetComponent<AudioManager>().ControllBGM("FadeOut");
		
		go_SelectedChara = sc_TitleCharacterScript.StartSelectedCharacter(0);
		go_SelectedChara_pre = sc_TitleCharacterScript.StartSelectedCharacter(-1);
		
		go_FadePanel.SetActive(true);
		
		timer = 0;
		start = true;
		startFade = true;
	}
}
