/*
 * Drives the Main scene's HUD counters, pause menu, result screen, ad, share and quit windows
 * through the Host shell, then checks the visible object names, the saved prefs and the host log.
 * Main writes the saved values before it starts the scene, so every test begins from a known prefs
 * file. Until steps frames until a condition holds and then asserts it. DieAndTally chains a
 * death, the game over trigger and a held touch, so later steps can click the result buttons.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

namespace Game.Tests
{
	/// The Main scene's HUD and UIScript's windows, driven through Host's Main builder.
	public class HudTests : Session
	{
		/// Starts Main on saved values ("key=value" pairs) and lets the opening fade end.
		Shell Main(string prefs = "")
		{
			Directory.CreateDirectory(dataDir);
			// Each space-separated "key=value" becomes one line. An empty string writes an empty
			// file, so values from an earlier test never carry over.
			File.WriteAllLines(Path.Combine(dataDir, "playerprefs.txt"), prefs.Split(' ', StringSplitOptions.RemoveEmptyEntries));
			Start("Main");
			host.Wait(1.1f);
			return host;
		}
		static UIScript UI => Shell.Find<UIScript>();
		/// <summary>
		/// The path must match in full and the object must be active in the hierarchy, so an active
		/// child under a hidden parent does not count.
		/// </summary>
		static bool On(string path) => Engine.All().Any(g => Shell.PathOf(g) == path && g.activeInHierarchy);
		/// <summary>
		/// Joins the names of the active objects under the counter in Engine.All order. A score of
		/// 305, for example, reads "One_5 Ten_0 Hundred_3".
		/// </summary>
		static string Shown(string counter) => string.Join(" ", Engine.All().Where(g => g.activeInHierarchy && Shell.PathOf(g).StartsWith(counter + "/")).Select(g => g.name));
		/// <summary>
		/// The -1 default tells an unset key apart from one saved as 0.
		/// </summary>
		static int Pref(string key) => PlayerPrefs.GetInt(key, -1);
		bool Logged(string start) => host.log.Any(l => l.StartsWith(start));

		/// Runs frames until the condition holds (at most the given seconds) and asserts it.
		void Until(Func<bool> done, float seconds = 12f)
		{
			// Counts simulated time in frame steps. The condition is checked again after the loop,
			// so a timeout fails at the assert.
			for (float t = 0; t < seconds && !done(); t += Engine.frameStep) host.Frames(1);
			Assert.True(done());
		}

		/// Dies by an enemy's hits (or waits for the death) and holds a finger on the result, which
		/// hurries its counts, until it offers its buttons.
		void DieAndTally(bool byEnemy = true)
		{
			// Six points of damage take all six lives at once.
			if (byEnemy) host.Run("click CartController.Damaged 6");
			Until(() => UI.anim_GameOverWindow.triggers.Contains("ShowGO"), 15f);
			host.Hold(360, 640, 3f, true);
			Until(() => UI.go_PlayAgainButton.activeSelf, 2f);
		}

		[Fact]
		public void Hud_ShowsScoreLifeCoinsRailsBullets_ModeButtons_AndStageName()
		{
			Main();
			int score = Shell.Find<ScoreScript>().GetNowScore();
			// UpdateScore adds a delta, so subtracting the current score lands the total on
			// exactly 305.
			Shell.Find<ScoreScript>().UpdateScore(305 - score);
			// Three of six lives are left, which shows as heart 1 full, heart 2 half and heart 3
			// empty.
			Shell.Find<LifeScript>().LifePoint(-3);
			Shell.Find<CoinCounterScript>().UpdateCoin(42);
			// Taking 20 rails away leaves 10, shown as "One_0 Ten_1" with the number material
			// turned red.
			Shell.Find<RailCounterScript>().UpdateRail_UI(-20);
			Shell.Find<BulletCounterScript>().SetGun_UI(5, 12);
			Assert.Equal("One_5 Ten_0 Hundred_3", Shown("Score"));
			Assert.Equal("Life_1_Full Life_2_Half Life_3_Empty", Shown("LifeGage"));
			Assert.Equal("One_2 Ten_4", Shown("CoinCounter"));
			Assert.Equal("One_0 Ten_1", Shown("RailCounter"));
			Assert.Equal(Color.red, Shell.Find<RailCounterScript>().mat_number.color);
			Assert.Equal("Gun_5 One_2 Ten_1", Shown("BulletCounter"));

			// With the default button position, the rail mode and pause buttons sit on the left
			// and the shoot mode button is hidden.
			Assert.True(On("Canvas/RailModeButton_L") && On("Canvas/PauseButton_L") && !On("Canvas/ShootModeButton_L"));
			host.Run("click UIScript.SwitchMode");
			Assert.True(On("Canvas/ShootModeButton_L") && !On("Canvas/RailModeButton_L") && UI.sc_BulletGenerator.SHOOT_MODE);

			UI.ChangeStageFade();
			// The stage name and the fade panel show, then both hide again after about two
			// seconds.
			UI.NewStage(5, 2);
			Assert.Equal("てんくう", UI.go_StageName.GetComponent<Text>().text);
			Assert.True(UI.go_FadePanel.activeSelf && UI.go_StageName.activeSelf);
			host.Wait(2.1f);
			Assert.False(UI.go_FadePanel.activeSelf || UI.go_StageName.activeSelf);
		}

		[Fact]
		public void Counters_HideLeadingZeros_AndCapAtTheirDigits()
		{
			Main();
			var score = Shell.Find<ScoreScript>();
			// A single-digit score shows only its ones digit, with no leading zeros.
			score.UpdateScore(7 - score.GetNowScore());
			Assert.Equal("One_7", Shown("Score"));
			// Adding 20000 overflows four digits, so the display holds at 9999.
			score.UpdateScore(20000);
			Assert.Equal("One_9 Ten_9 Hundred_9 Thousand_9", Shown("Score"));
			Shell.Find<CoinCounterScript>().UpdateCoin(1500);
			Assert.Equal("One_9 Ten_9 Hundred_9", Shown("CoinCounter"));
			Shell.Find<RailCounterScript>().UpdateRail_UI(500);
			// The rail count itself is capped at 100, and not only its display.
			Assert.Equal(100, Shell.Find<RailCounterScript>().RailCount);
			Assert.Equal("One_0 Ten_0 Hundred_1", Shown("RailCounter"));
			Shell.Find<BulletCounterScript>().SetGun_UI(6, 8);
			// A count of 99 shows the Infinity sign in place of digits.
			Shell.Find<BulletCounterScript>().SetGun_UI(0, 99);
			Assert.Equal("Gun_0 Infinity", Shown("BulletCounter"));
			// LifePoint returns true once the lives run out. Taking 9 from 6 leaves every heart
			// empty.
			Assert.True(Shell.Find<LifeScript>().LifePoint(-9));
			Assert.Equal("Life_1_Empty Life_2_Empty Life_3_Empty", Shown("LifeGage"));
		}

		[Fact]
		public void Pause_StopsTime_SettingsAreSaved_ResumesAfterThreeCountsOnTheChosenSide()
		{
			Main();
			host.Run("click UIScript.OnPauseButton");
			Assert.Equal(0f, Time.timeScale);
			Assert.True(UI.go_PauseScreen.activeSelf && Camera.main.GetComponent<BlurOptimized>().enabled);
			Assert.False(AudioManager.instance.source_BGM.isPlaying);
			// Each setting starts at 0 and one click saves it as 1.
			foreach (var s in new[] { "MuteSetting", "LowBatterySetting", "GraphicQualitySetting", "ChangeButtonPos" })
				host.Run("click UIScript." + s);
			Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { Pref("MuteState"), Pref("lowBatteryState"), Pref("GraphicQuality"), Pref("ButtonPosition") });
			Assert.True(UI.im_MuteButton.enabled && UI.im_LowBatteryButton.enabled && AudioManager.instance.source_BGM.mute);
			Assert.False(RenderSettings.fog || Camera.main.GetComponent<Bloom>().enabled);
			Assert.Equal(LightShadows.None, UI.dLight.shadows);
			Assert.Equal("ふつう みぎ", UI.tx_GraphicQualityText.text + " " + UI.tx_ButtonPosText.text);
			Assert.Equal(1024, Screen.height);

			// A second press closes the pause screen, but play waits on a countdown from 3.
			host.Run("click UIScript.OnPauseButton");
			Assert.False(UI.go_PauseScreen.activeSelf);
			Assert.Equal("3", UI.sc_UITimerScript.tx_TimerCount.text);
			host.Wait(2.9f);
			// At 2.9 s time is still stopped; only after the third count does the time scale
			// return to 1.
			Assert.Equal(0f, Time.timeScale);
			host.Wait(0.2f);
			Assert.Equal(1f, Time.timeScale);
			// ButtonPosition 1 has moved the buttons to the right side.
			Assert.True(On("Canvas/RailModeButton_R") && On("Canvas/PauseButton_R") && !On("Canvas/PauseButton_L"));
		}

		[Fact]
		public void Death_ResultCountsRunIntoTotals_PresentWaitsForTap_ShowsCharacterInUse()
		{
			Main("TotalScore=900 TotalCoins=10");
			int score = Shell.Find<ScoreScript>().GetNowScore();
			Shell.Find<ScoreScript>().UpdateScore(150 - score);
			Shell.Find<CoinCounterScript>().UpdateCoin(20);
			host.Run("click CartController.Damaged 6");
			Until(() => UI.anim_GameOverWindow.triggers.Contains("ShowGO"), 1.5f);
			// Saved totals 900 and 10 plus the run's 150 points and 20 coins give 1050 and 30.
			Assert.Equal(new[] { 1050, 30 }, new[] { Pref("TotalScore"), Pref("TotalCoins") });
			Assert.Equal(1, Pref("PlayCount"));   // a run of 101 to 250 points counts one toward the next ad
			Until(() => UI.go_PresentWindow.activeSelf);
			Assert.Equal("100 Coin!", UI.tx_PresentName.text);
			// The 100 coin present is saved at once, giving 30 + 100 = 130.
			Assert.Equal(130, Pref("TotalCoins"));
			Assert.True(On("Canvas/ResultScreen/Chara_0"));
			host.Wait(1f);
			Assert.True(UI.go_PresentWindow.activeSelf);
			// The present window stays open until a tap.
			host.Run("tap 360 640");
			Assert.False(UI.go_PresentWindow.activeSelf);
			Until(() => UI.go_PlayAgainButton.activeSelf);
			// The run's coins show 120, which is its 20 coins plus the 100 coin present.
			Assert.Equal(new[] { "150", "1050", "50", "120", "130" }, new[] { UI.tx_NowScore, UI.tx_TotalScore, UI.tx_AddingScore, UI.tx_NowCoin, UI.tx_TotalCoin }.Select(t => t.text));
		}

		[Fact]
		public void DeathReasons_NameTheCharacterInUse_InTheSharedText()
		{
			// Character 1 is owned and in use. With no damage, the run ends when the cart runs off
			// its rails.
			Main("Character_1=1 UsingCharacterNumber=1");
			DieAndTally(byEnemy: false);   // the cart runs off its rails
			Assert.True(On("Canvas/ResultScreen/Chara_1") && !On("Canvas/ResultScreen/Chara_0"));
			var said = new[] { "Derailment", "Water", "Obstacle", "Enemy", "Boss", "Unknown" }.Select(r =>
			{
				// Derailment comes from the run itself; the other reasons are set by hand before
				// each share.
				if (r != "Derailment") UI.SetDeathReason(r);
				host.Run("click UIScript.OnSocialButton 2");
				// Only the text before the full-width exclamation mark is compared.
				return host.log.Last(l => l.StartsWith("[share]")).Split('！')[0];
			});
			// An unknown reason yields the same sentence as a boss.
			Assert.Equal(new[] { "脱線してしまった", "落っこちてしまった", "障害物にぶつかってしまった", "敵にやられてしまった", "ボスにやられてしまった", "ボスにやられてしまった" }.Select(s => "[share] text: クマむーにょは" + s), said);
		}

		[Fact]
		public void AfterResult_PlayAgainAndRestartReloadMain_BackTitleShowsTheTotals()
		{
			Main();
			Shell.Find<CoinCounterScript>().UpdateCoin(25);
			DieAndTally();
			host.Run("click UIScript.OnPlayAgainButton");
			host.Wait(1.6f);
			// Play again reloads Main, so the load line appears a second time.
			Assert.Equal(2, host.log.Count(l => l == "[scene] Main loaded"));
			host.Wait(1.1f);
			host.Run("click UIScript.OnPauseButton");
			host.Run("click UIScript.RestartGame");
			Assert.Equal(3, host.log.Count(l => l == "[scene] Main loaded"));
			// Restarting from the pause screen also puts time back to 1, even though the pause
			// stopped it.
			Assert.Equal(1f, Time.timeScale);
			host.Wait(1.1f);
			Shell.Find<CoinCounterScript>().UpdateCoin(15);
			DieAndTally();
			host.Run("click UIScript.OnBackTitleButton");
			host.Wait(1.6f);
			Assert.Equal("Title", Application.loadedLevelName);
			// The two runs' 25 and 15 coins add up to the 40 shown on the title screen.
			Assert.StartsWith("40", Shell.Find<TitleUIScript>().tx_TotalCoin.text);
		}

		[Fact]
		public void EnoughPlays_AdPlaysBeforeResult_UnpaidAdRemovalLetsTheCountGoOn()
		{
			// A saved PlayCount of 5 makes the death show the ad countdown before the result.
			Main("PlayCount=5");
			host.Run("click CartController.Damaged 6");
			Until(() => UI.go_AdsCountDownWindow.activeSelf, 2f);
			host.Wait(1f);
			host.Run("click UIScript.OnDeleteAdsButton");
			// An unpaid purchase leaves the ad in place.
			Assert.True(Logged("[store] purchase delete_ads: not paid"));
			Until(() => Logged("[ad] showing"), 2.5f);
			Assert.Equal(0, Pref("PlayCount"));
			// The game over window has no trigger yet, because it waits for the ad to finish.
			Assert.Empty(UI.anim_GameOverWindow.triggers);
			Until(() => Logged("[ad] finished") && UI.anim_GameOverWindow.triggers.Contains("ShowGO"), 6f);
			Assert.True(Pref("TotalScore") > 0);
		}

		[Fact]
		public void PaidAdRemoval_SkipsTheAdForGood()
		{
			Main("PlayCount=5");
			host.Run("click CartController.Damaged 6");
			Until(() => UI.go_AdsCountDownWindow.activeSelf, 2f);
			// The store's static answer is reset in finally, so later tests still see unpaid
			// purchases.
			Store.answerPaid = true;
			try { host.Run("click UIScript.OnDeleteAdsButton"); }
			finally { Store.answerPaid = false; }
			// A paid removal saves NoAds, closes the countdown and goes straight to the result,
			// and no ad is logged afterwards.
			Assert.Equal(1, Pref("NoAds"));
			Assert.False(UI.go_AdsCountDownWindow.activeSelf);
			Assert.Equal("ShowGO", UI.anim_GameOverWindow.triggers.Single());
			host.Wait(4f);
			Assert.False(Logged("[ad]"));
		}

		[Fact]
		public void Clear_AddsAdPointsByScore_AndCountsTheBonusCoins()
		{
			Main();
			int score = Shell.Find<ScoreScript>().GetNowScore();
			Shell.Find<ScoreScript>().UpdateScore(300 - score);
			host.Run("click CartController.GameClear_StopCart");
			host.Run("click CartController.GameClear_ShowWindow");
			// A 300 point clear adds two points toward the next ad, where a 101 to 250 point death
			// adds one.
			Assert.Equal(2, Pref("PlayCount"));
			Assert.Equal("Clear!", UI.go_StageName.GetComponent<Text>().text);
			Until(() => UI.go_GameClearBonusWindow.activeSelf, 2.5f);
			host.Wait(2f);
			host.Run("tap 360 640");
			Until(() => UI.go_PlayAgainButton.activeSelf);
			// The clear bonus pays 300 coins, all counted into the run and the total.
			Assert.Equal(new[] { "300", "300" }, new[] { UI.tx_NowCoin.text, UI.tx_TotalCoin.text });
			Assert.Equal(300, Pref("TotalCoins"));
		}

		[Fact]
		public void CoinAd_FinishedAdGivesFiftyCoins_AndTheTotalStaysShown()
		{
			// With SeeAdsToCoinCount at 5, the result offers the coin ad window.
			Main("SeeAdsToCoinCount=5 TotalCoins=10");
			DieAndTally();
			Assert.True(UI.go_CoinAdsWindow.activeSelf);
			host.Run("click UIScript.PlayCoinAds");
			Assert.False(UI.go_CoinAdsWindow.activeSelf);
			Until(() => UI.go_PresentWindow.activeSelf, 3.5f);
			Assert.Equal("50 Coin!", UI.tx_PresentName.text);
			// The finished ad's 50 coins are saved at once: 10 + 50 = 60.
			Assert.Equal(60, Pref("TotalCoins"));
			host.Wait(0.3f);
			host.Run("tap 360 640");
			Assert.False(UI.go_PresentWindow.activeSelf);
			Assert.Equal("60", UI.tx_TotalCoin.text);
		}

		[Fact]
		public void Share_SendsTextAddressAndTheCapturedImage_HideClosesThePreview()
		{
			Main();
			DieAndTally();
			Assert.Contains("ShowSS", UI.anim_ScreenShot.triggers);
			Assert.NotNull(UI.rim_ScreenShot.texture);
			host.Run("click UIScript.OnSocialButton 2");
			string image = Path.Combine(dataDir, "image.png");
			// The share log line carries the text, the download link and the path of the captured
			// image, which must also exist on disk.
			Assert.Contains(host.log, l => l.StartsWith("[share] text: 縞むーにょは敵にやられてしまった！") && l.Contains("http://download.example/app") && l.EndsWith("| image: " + image));
			Assert.True(File.Exists(image));
			host.Run("click UIScript.HideScreenShot");
			Assert.Equal("HideSS", UI.anim_ScreenShot.triggers.Last());
		}

		[Fact]
		public void BackKey_PausesAndAsksToQuit_NoKeepsPlaying_YesQuits()
		{
			Main();
			host.Run("key escape");
			// Escape both pauses the game and opens the native quit dialog. Answering no leaves
			// the game running, and yes sets the host's quit flag.
			Assert.True(MobileNativeDialog.pending && UI.go_PauseScreen.activeSelf);
			Assert.Equal(0f, Time.timeScale);
			host.Run("answer no");
			Assert.False(host.Quit);
			host.Run("key escape");
			Assert.True(MobileNativeDialog.pending);
			host.Run("answer yes");
			Assert.True(host.Quit);
		}
	}
}
