/*
 * Offers a coin-for-ad window at random on title visits, and the chance rises with each visit. A
 * visit count kept in PlayerPrefs sets the odds. Watching the ad grants coins through
 * TitleUIScript. Watching or declining resets the count and unblocks character info.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;
	
public class TitleUnityAdsScript : MonoBehaviour {

	private const string TITLE_ADS_COUNT_KEY = "TitleAdsCount";
	private const int MIN_ADS_TIMING = 2;

 	public GameObject go_TitleAdsWindow;
	public TitleUIScript sc_TitleUIScript;
	public CharacterSpotsScript sc_CharacterSpotsScript;

	private int titleCount;

	void Start()
	{
		if (GameManager.instance.TotalScore == 0) {
			// 初プレイの場合
			return;
		}

		if (!Advertisement.IsReady()) {
			return;
		}

		titleCount = PlayerPrefs.GetInt (TITLE_ADS_COUNT_KEY, 0);
		titleCount ++;
		PlayerPrefs.SetInt (TITLE_ADS_COUNT_KEY, titleCount);

		// The chance is 1 in (7 - count), with a floor of 1: count 2 gives 1 in 5, and count 6 or
		// more always shows. Random.Range excludes its int maximum.
		int offset = 7 - titleCount;

		if (offset <= 0) {
			offset = 1;
		}

		if (titleCount >= MIN_ADS_TIMING && Random.Range (0, offset) == 0) {
			ShowTitleAdsWindow ();
		}
	}

	void ShowTitleAdsWindow()
	{
		go_TitleAdsWindow.SetActive (true);
		sc_CharacterSpotsScript.CanShowCharacterInfo (false);
	}

	public void OnGetCoinButton()
	{
		go_TitleAdsWindow.SetActive (false);
		ShowAds ();
	}

	public void OnCancelCoinButton()
	{
		go_TitleAdsWindow.SetActive (false);
		PlayerPrefs.SetInt (TITLE_ADS_COUNT_KEY, 0);
		PlayerPrefs.Save ();

		sc_CharacterSpotsScript.CanShowCharacterInfo (true);
	}

	public void StartGame()
	{
		if (go_TitleAdsWindow.activeSelf) {
			OnCancelCoinButton ();
		}
	}

	void ShowAds()
	{
		Advertisement.Show ();
		StartCoroutine ("CheckEndAds");
	}

	IEnumerator CheckEndAds()
	{
		// Waits 1 s before polling isShowing, then grants coins once the ad ends.
		yield return new WaitForSeconds (1f);

		while(Advertisement.isShowing){
			yield return null;
		}

		// コインプレゼント
		sc_TitleUIScript.GetCoin_SeeAds ();

		PlayerPrefs.SetInt (TITLE_ADS_COUNT_KEY, 0);
		PlayerPrefs.Save ();

		sc_CharacterSpotsScript.CanShowCharacterInfo (true);
	}

}
