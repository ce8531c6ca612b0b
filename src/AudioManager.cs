/*
 * Keeps one audio object alive across scenes, loads every clip under Resources Sound/BGM and
 * Sound/SE into dictionaries keyed by name, and plays them through four AudioSources. The first
 * instance wins and later copies are destroyed. Update runs the fades: a fade-out lowers the BGM
 * volume to zero and stops it. If the "Boss" action set a fade-in, "BossBalloon" then starts at
 * volume 0 and rises to 1 before fading out again. PlayBossBGM, invoked 11 seconds after "Boss",
 * returns to the main theme.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour {

	public static AudioManager instance;

	public AudioSource source_BGM;
	public AudioSource source_SE;
	public AudioSource source_Rail;
	public AudioSource source_Charge;

	Dictionary<string, AudioClip> dic_BGM;
	Dictionary<string, AudioClip> dic_SE;

	string pre_SEName;
	bool isFadeOut;
	bool isFadeIn;
	bool playBossBGM = false;

	[System.NonSerialized]
	public int muteState;

	const string MUTE_KEY = "MuteState";

	// 音量指定
	const float DEFAULT_BGM_VOLUME = 0.9f;
	const float DEFAULT_SE_VOLUME = 0.6f;

	// BGMのフェードスピード
	const float TITLE_FADE_OUT_SPEED = 0.7f;
	const float MAIN_FADE_OUT_SPEED = 0.3f;
	float fadeOutSpeed = TITLE_FADE_OUT_SPEED;
	float fadeOutSpeed_Boss = 9f;
	float fadeInSpeed = .9f;

	void Awake () {

		// シングルトン
		if (instance == null) {
			instance = this;
		} else if (instance != this) {
			Destroy (gameObject);
		}

		// シーン切り替わってもサウンドマネージャーは消さない
		DontDestroyOnLoad (instance);

		// 値の初期化とオーディオクリップ読み込み
		dic_BGM = new Dictionary<string, AudioClip> ();
		dic_SE = new Dictionary<string, AudioClip> ();
		Object[] clipsBGM = Resources.LoadAll ("Sound/BGM");
		Object[] clipsSE = Resources.LoadAll ("Sound/SE");

		// BGM
		foreach (AudioClip clip in clipsBGM) {
			dic_BGM [clip.name] = clip;
		}
		// SE
		foreach (AudioClip clip in clipsSE) {
			dic_SE [clip.name] = clip;
		}

		// SE,BGM,走行音の音量調整
		source_BGM.volume = DEFAULT_BGM_VOLUME;
		source_SE.volume = DEFAULT_SE_VOLUME;
		source_Rail.volume = 0.5f;

		// ミュートの設定
		MuteSetting (PlayerPrefs.GetInt (MUTE_KEY, 0));

		// BGM再生
		if (Application.loadedLevelName == "Title") {
			PlayBGM ("TitleBGM");
		} else if (Application.loadedLevelName == "Main") {
			PlayBGM ("MainBGM");
		}
	}

	// シーン切り替わった時
	void OnLevelWasLoaded(int sceneNum){
		// Build index 0 gets the title theme and indices 1 and 3 get the main theme; any other
		// index leaves the current music and fade speed as they were.
		if (sceneNum == 0) {
			PlayBGM ("TitleBGM");
			fadeOutSpeed = TITLE_FADE_OUT_SPEED;
		} else if (sceneNum == 1 || sceneNum == 3) {
			PlayBGM ("MainBGM");
			fadeOutSpeed = MAIN_FADE_OUT_SPEED;
		}
	}

	void Update(){
		// フェードアウトの処理
		if (isFadeOut) {
			// Example: at MAIN_FADE_OUT_SPEED 0.3 the volume falls from 0.9 to 0 in 3 seconds; at
			// the title speed 0.7 it takes about 1.3 seconds.
			source_BGM.volume -= Time.deltaTime * fadeOutSpeed;
			if (source_BGM.volume <= 0f) {
				ControllBGM ("Stop");
				source_BGM.volume = DEFAULT_BGM_VOLUME;
				isFadeOut = false;

				// フェードインの処理
				if (isFadeIn) {
					source_BGM.volume = 0f;
					PlayBGM ("BossBalloon");
				}
			}

		} else if (isFadeIn) {
			source_BGM.volume += Time.deltaTime * fadeInSpeed;
			if (source_BGM.volume >= 1f) {
				isFadeIn = false;
				// The boss theme then fades out at 0.15 per second, about 6.7 s from 1 to 0, and
				// simply stops because isFadeIn is now false.
				fadeOutSpeed = 0.15f;
				isFadeOut = true;
			}
		}
	}

	void PlayBGM(string bgmName){
		source_BGM.clip = dic_BGM [bgmName];
		source_BGM.Play ();
	}

	// それぞれのコントロール
	public void ControllBGM(string action){
		switch (action) {
		case "Play":
			source_BGM.Play ();
			break;
		case "Pause":
			source_BGM.Pause ();
			break;
		case "UnPause":
			source_BGM.UnPause ();
			break;
		case "Stop":
			source_BGM.Stop ();
			break;
		case "FadeOut":
			isFadeOut = true;
			if (Application.loadedLevelName == "Title") {
				fadeOutSpeed = TITLE_FADE_OUT_SPEED;
			} else if (Application.loadedLevelName == "Main") {
				fadeOutSpeed = MAIN_FADE_OUT_SPEED;
			}
			break;
		case "Boss":
			// ボスのタイマー設定
			isFadeIn = true;
			Invoke ("PlayBossBGM", 11f);
			break;
		case "GameClear":
			PlayBGM ("TitleBGM");
			break;
		}
	}

	// SE再生
	public void PlaySE(string seName){
		if (!dic_SE.ContainsKey(seName)) {
			Debug.LogError (seName+"という名前のSEはないよ〜ん！");
			return;
		}

		// Repeats of "Destroyed" while the SE source is still playing are quieter (0.36 instead of
		// 0.6), so bursts of destructions don't stack at full volume.
		if(seName=="Destroyed" && seName==pre_SEName && source_SE.isPlaying){
			source_SE.volume = 0.36f;
		}else{
			source_SE.volume = DEFAULT_SE_VOLUME;
		}

		if (seName == "LayRail") {
			// 線路の時専用の SourceへBGM用のSE
			source_Rail.PlayOneShot (dic_SE [seName]);
		} else {
			source_SE.PlayOneShot (dic_SE [seName]);
		}

		pre_SEName = seName;
	}

	// SE 再生時の音量調整
	public void PlaySE_Volume(string seName,float minusVolume){
		// SE_Volume
		source_SE.volume = DEFAULT_SE_VOLUME - minusVolume;
		source_SE.PlayOneShot (dic_SE [seName]);
		pre_SEName = seName;
	}

	// チャージSE
	public void SE_Charge(bool state,float pitch){
		if (state) {
			// Pitch is inversely proportional to the argument: 2.66 plays at normal pitch, and
			// 1.33 plays at double pitch.
			source_Charge.pitch = 2.66f / pitch;
			source_Charge.PlayOneShot (dic_SE ["Charge"]);
		} else {
			source_Charge.Stop ();
		}
	}
		
	// 11秒後にメインBGMを再開
	void PlayBossBGM(){
		isFadeOut = false;
		source_BGM.volume = DEFAULT_BGM_VOLUME;
		PlayBGM ("MainBGM");
	}

	// ミュート設定
	public void MuteSetting(int state){
		muteState = state;
		PlayerPrefs.SetInt (MUTE_KEY, state);

		// ミュートがOFFならSEをなオンに
		if (state == 0) {
			source_BGM.mute = false;
			source_SE.mute = false;
			source_Rail.mute = false;
			source_Charge.mute = false;

			// それ以外ならミュートに
		} else {
			source_BGM.mute = true;
			source_SE.mute = true;
			source_Rail.mute = true;
			source_Charge.mute = true;
		}
	}
}
