using UnityEngine;

/// <summary>
/// Scene-persistent singleton that Loader creates when it is missing. It keeps the saved totals and
/// settings in PlayerPrefs and hands the end of a run on to the Main scene's UIScript.
/// </summary>
public class GameManager : MonoBehaviour {

	public static GameManager instance;

	// PlayerPrefs のキー
	private const string TOTAL_COINS_KEY = "TotalCoins";
	private const string TOTAL_SCORE_KEY = "TotalScore";
	private const string CLEAR_TUTORIAL_KEY = "isClearTutorial";
	private const string LOW_BATTERY_KEY = "lowBatteryState";
	private const string GRAPHIC_QUALITY_KEY = "GraphicQuality";
	private const string BUTTON_POSITION_KEY = "ButtonPosition";
	private const string FIRST_GET_ITEM_KEY = "FirstGetItem_";

	/// <summary>
	/// Every TARGET_SCORE points of total score earn one present of PRESENT_COIN coins. UIScript
	/// takes the total modulo this target, so it must not be 0.
	/// </summary>
	private const int TARGET_SCORE = 1000;
	private const int PRESENT_COIN = 100;

	/// <summary>
	/// Only BossController writes it: SaveBossHP stores the boss's remaining life when the player
	/// dies in the battle, and the boss's death sets 0. Nothing reads it, and it is not saved.
	/// </summary>
	[System.NonSerialized]
	public float BossHp = 0f;

	/// <summary>
	/// Set once this run's score and coins are in the totals, so a second call in the same tally
	/// cannot add them twice. A new run's end clears it.
	/// </summary>
	private bool isSavedNowRun = false;

	void Awake () {

		// シングルトン
		if (instance == null) {
			instance = this;
		} else if (instance != this) {
			Destroy (gameObject);
		}

		// シーンが切り替わっても消さない
		DontDestroyOnLoad (gameObject);
	}

	// 所持コイン
	/// <summary>
	/// The setter adds the value given instead of replacing the total: pass a negative amount to
	/// spend. The new total is saved at once.
	/// </summary>
	public int TotalCoins {
		get { return PlayerPrefs.GetInt (TOTAL_COINS_KEY, 0); }
		set {
			PlayerPrefs.SetInt (TOTAL_COINS_KEY, TotalCoins + value);
			PlayerPrefs.Save ();
		}
	}

	// 累計スコア（SaveNowScoreAndCoin だけが増やす）
	public int TotalScore {
		get { return PlayerPrefs.GetInt (TOTAL_SCORE_KEY, 0); }
	}

	// チュートリアルの状態 0: 未クリア、1: クリアしてプレゼント待ち、2: プレゼント受け取り済み
	public int isClearTutorial {
		get { return PlayerPrefs.GetInt (CLEAR_TUTORIAL_KEY, 0); }
		set {
			PlayerPrefs.SetInt (CLEAR_TUTORIAL_KEY, value);
			PlayerPrefs.Save ();
		}
	}

	// 電池消費カット 0: OFF、1: ON（変更は LowBatterySetting で）
	public int lowBatteryState {
		get { return PlayerPrefs.GetInt (LOW_BATTERY_KEY, 0); }
	}

	/// <summary>
	/// Only stores the state. The shadows, bloom and fog it stands for are switched by the callers
	/// (UIScript, TutorialUIScript) and read again by StageManager when a stage starts.
	/// </summary>
	public void LowBatterySetting (int state) {
		PlayerPrefs.SetInt (LOW_BATTERY_KEY, state);
		PlayerPrefs.Save ();
	}

	// グラフィック 0: よい、1: ふつう
	public int GraphicQuality {
		get { return PlayerPrefs.GetInt (GRAPHIC_QUALITY_KEY, 0); }
		set {
			PlayerPrefs.SetInt (GRAPHIC_QUALITY_KEY, value);
			PlayerPrefs.Save ();
		}
	}

	// ボタンの位置 0: ひだり、1: みぎ
	public int ButtonPosition {
		get { return PlayerPrefs.GetInt (BUTTON_POSITION_KEY, 0); }
		set {
			PlayerPrefs.SetInt (BUTTON_POSITION_KEY, value);
			PlayerPrefs.Save ();
		}
	}

	// プレゼントまでの目標スコア
	public int GetTargetScore {
		get { return TARGET_SCORE; }
	}

	// 目標スコアに届いた時にもらえるコイン
	public int GetPresent {
		get { return PRESENT_COIN; }
	}

	// そのアイテムを初めて取ったか（まだ一度も取っていなければ true）
	public bool CheckFirstGetItem (int itemNum) {
		return PlayerPrefs.GetInt (FIRST_GET_ITEM_KEY + itemNum, 0) == 0;
	}

	// アイテムを取ったことを記録
	public void SaveFirstGetItem (int itemNum) {
		PlayerPrefs.SetInt (FIRST_GET_ITEM_KEY + itemNum, 1);
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Adds this run's score and coins to the saved totals. UIScript reads the totals back right
	/// after, so both already include the run. The coins include the clear bonus, which UIScript
	/// puts into the counter before the tally starts.
	/// </summary>
	public void SaveNowScoreAndCoin () {
		if (isSavedNowRun) {
			return;
		}

		int nowScore = 0;
		int nowCoin = 0;

		GameObject go_Score = GameObject.FindWithTag ("Score");
		if (go_Score != null) {
			nowScore = go_Score.GetComponent<ScoreScript> ().GetNowScore ();
		}

		GameObject go_CoinCounter = GameObject.FindWithTag ("CoinCounter");
		if (go_CoinCounter != null) {
			nowCoin = go_CoinCounter.GetComponent<CoinCounterScript> ().NowCoin;
		}

		PlayerPrefs.SetInt (TOTAL_SCORE_KEY, TotalScore + nowScore);
		PlayerPrefs.SetInt (TOTAL_COINS_KEY, TotalCoins + nowCoin);
		PlayerPrefs.Save ();

		isSavedNowRun = true;
	}

	// ゲームオーバー：リザルト画面の表示はUIに任せる
	public void GameOver () {
		isSavedNowRun = false;
		GameObject go_Canvas = GameObject.FindWithTag ("Canvas");
		// 広告のタイミング（クリア時は GameClear_UI が加える）
		go_Canvas.GetComponent<UnityAdsScript> ().AddAdsTimingPoint ();
		go_Canvas.GetComponent<UIScript> ().GameOver_UI ();
	}

	// ゲームクリア：クリア演出とリザルト画面の表示はUIに任せる
	public void GameClear () {
		isSavedNowRun = false;
		GameObject.FindWithTag ("Canvas").GetComponent<UIScript> ().GameClear_UI ();
	}
}
