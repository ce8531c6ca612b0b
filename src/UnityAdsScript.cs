/*
 * Decides when ads are shown, keeping its counters in PlayerPrefs. AddAdsTimingPoint raises a play
 * counter by an amount that depends on the current score. CheckAdsTiming turns true once that
 * counter reaches 5, and ShowAds resets it. A separate counter makes the coin ad more likely each
 * time it is checked, and a finished coin ad is passed on to the UIScript on the Canvas. A stored
 * NoAds value of 1 blocks only the first kind.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAdsScript : MonoBehaviour
{
	private const string NO_ADS_KEY = "NoAds";
	private const string PLAY_COUNT_KEY = "PlayCount";
	private const string SEE_ADS_TO_COIN_KEY = "SeeAdsToCoinCount";

	private const int showAdTiming = 5;

	int playCount;

	int current_CoinAdsTiming;


	void Awake()
	{
		playCount = PlayerPrefs.GetInt (PLAY_COUNT_KEY, 0);
		current_CoinAdsTiming = PlayerPrefs.GetInt (SEE_ADS_TO_COIN_KEY, 0);
	}

	public void AddAdsTimingPoint()
	{
		int score = GameObject.FindWithTag ("Score").GetComponent<ScoreScript> ().GetNowScore ();
		// A score of 300 adds 2, and a score of 100 or less adds nothing; the in-memory counter
		// still grows when NoAds stops it being saved.
		if (score <= 100) {
			playCount += 0;
		}
		else if (score <= 250) {
			playCount += 1;
		}
		else if (score <= 400) {
			playCount += 2;
		}
		else if (score <= 600) {
			playCount += 3;
		}
		else {
			playCount += 4;
		}

		if (PlayerPrefs.GetInt (NO_ADS_KEY, 0) != 1) {
			PlayerPrefs.SetInt (PLAY_COUNT_KEY, playCount);
			PlayerPrefs.Save ();
		}
	}
		
	public bool CheckAdsTiming()
	{
		if (PlayerPrefs.GetInt (NO_ADS_KEY, 0) == 1) {
			return false;
		}
		else if (playCount >= showAdTiming && Advertisement.IsReady()) {
			return true;
		}
		else {
			return false;
		}
	}

	public void ShowAds()
	{
		Advertisement.Show ();
		PlayerPrefs.SetInt (PLAY_COUNT_KEY, 0);
		PlayerPrefs.Save ();
	}


	public bool CheckCoinAdsTiming()
	{
		// The counter rises only while an ad is ready. At 3 to 5 the coin ad is offered on a coin
		// flip, and from 6 on every time; nothing here resets it.
		if ( Advertisement.IsReady() ) {
			++current_CoinAdsTiming;
			PlayerPrefs.SetInt (SEE_ADS_TO_COIN_KEY, current_CoinAdsTiming);
		}
		else {
			return false;
		}

		if (current_CoinAdsTiming >= 6) {
			return true;
		}
		else if (current_CoinAdsTiming >= 3) {
			if (Random.Range (0, 2) == 0) {
				return true;
			}
		}
		return false;
	}

	public void ShowCoinAds()
	{
		ShowOptions options = new ShowOptions();
		options.resultCallback = HandleShowResult;

		Advertisement.Show(null, options);
	}

	private void HandleShowResult (ShowResult result)
	{
		switch (result)
		{
		case ShowResult.Finished:
			Debug.Log ("The ad was successfully shown.");
			OnFinished ();
			break;
		case ShowResult.Skipped:
			Debug.Log("The ad was skipped before reaching the end.");
			break;
		case ShowResult.Failed:
			Debug.LogError("The ad failed to be shown.");
			break;
		}
	}

	private void OnFinished()
	{
		GameObject.FindWithTag ("Canvas").GetComponent <UIScript> ().OnFinished ();
	}
}
