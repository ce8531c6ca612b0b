using UnityEngine;

/// <summary>
/// Scene-persistent singleton for in-app purchases, made by Loader when missing. It asks the store
/// and unlocks only on a paid answer. The hidden-character purchase unlocks characters 2 to 5, the
/// ones the title offers through its buy button, and then tells TitleUIScript. The ad removal sets
/// the NoAds key that UnityAdsScript reads; paid or not, the Main scene's purchase flow is ended
/// through UIScript.EndPurchaseFlow.
/// </summary>
public class PaymentManager : MonoBehaviour {

	public static PaymentManager instance;

	// ストアの商品ID
	private const string PRODUCT_MUNYO = "hidden_character";
	private const string PRODUCT_DELETE_ADS = "delete_ads";

	// UnityAdsScript と同じキー
	private const string NO_ADS_KEY = "NoAds";

	// 課金で開放するキャラクター（タイトルで購入ボタンが出るキャラ）
	private const int FIRST_HIDDEN_CHARACTER = 2;
	private const int LAST_HIDDEN_CHARACTER = 5;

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

	// 購入済みの商品を復元
	public static void Restore () {
		Store.Restore (OnRestore);
	}

	/// <summary>
	/// Unlocks what the store reports as owned. When characters were newly unlocked on the title,
	/// the title is redrawn as after a purchase.
	/// </summary>
	static void OnRestore (string[] ownedProducts) {
		bool unlockedCharacter = false;

		foreach (string productId in ownedProducts) {
			if (productId == PRODUCT_MUNYO) {
				if (UnlockHiddenCharacters ()) {
					unlockedCharacter = true;
				}
			} else if (productId == PRODUCT_DELETE_ADS) {
				DeleteAds ();
			}
		}

		if (unlockedCharacter) {
			TitleUIScript sc_TitleUIScript = FindTitleUI ();
			if (sc_TitleUIScript != null) {
				sc_TitleUIScript.SuccessBuyNewCharacter ();
			}
		}
	}

	// 隠しキャラを購入
	public void Purchase_Munyo () {
		Store.Purchase (PRODUCT_MUNYO, OnPurchaseMunyo);
	}

	/// <summary>
	/// A failed or cancelled purchase unlocks nothing and leaves the title as it is.
	/// </summary>
	void OnPurchaseMunyo (bool paid) {
		if (!paid) {
			Debug.Log ("むーにょの購入はキャンセルされました");
			return;
		}

		UnlockHiddenCharacters ();

		// むにょ課金完了！
		TitleUIScript sc_TitleUIScript = FindTitleUI ();
		if (sc_TitleUIScript != null) {
			sc_TitleUIScript.SuccessBuyNewCharacter ();
		}
	}

	// 広告削除を購入
	public static void Purchase_DelelteAds () {
		Store.Purchase (PRODUCT_DELETE_ADS, OnPurchaseDeleteAds);
	}

	/// <summary>
	/// UIScript stopped its ad countdown before calling, so the flow is ended whatever the answer.
	/// </summary>
	static void OnPurchaseDeleteAds (bool paid) {
		if (paid) {
			DeleteAds ();
		} else {
			Debug.Log ("広告削除の購入はキャンセルされました");
		}

		GameObject go_Canvas = GameObject.FindWithTag ("Canvas");
		if (go_Canvas != null) {
			UIScript sc_UIScript = go_Canvas.GetComponent<UIScript> ();
			if (sc_UIScript != null) {
				sc_UIScript.EndPurchaseFlow ();
			}
		}
	}

	// 隠しキャラを開放。新しく開放したキャラがいれば true
	static bool UnlockHiddenCharacters () {
		bool unlocked = false;

		for (int i = FIRST_HIDDEN_CHARACTER; i <= LAST_HIDDEN_CHARACTER; i++) {
			if (!CharacterManager.instance.CheckEnableCharacter (i)) {
				CharacterManager.instance.SetEnableCharacter (i);
				unlocked = true;
			}
		}

		return unlocked;
	}

	// 広告を出さないようにする
	static void DeleteAds () {
		PlayerPrefs.SetInt (NO_ADS_KEY, 1);
		PlayerPrefs.Save ();
	}

	// タイトル画面のUI（タイトル以外のシーンでは null）
	static TitleUIScript FindTitleUI () {
		GameObject go_Canvas = GameObject.FindWithTag ("Canvas");
		if (go_Canvas == null) {
			return null;
		}
		return go_Canvas.GetComponent<TitleUIScript> ();
	}
}
