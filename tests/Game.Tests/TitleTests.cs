/*
 * Tests the Title scene and the character-select scene as a returning player sees them. Saved
 * writes "key=value" pairs into the host's preference file before the scene starts. The tests then
 * press buttons and touch the screen through host, and read the results from the UI script,
 * PlayerPrefs and the manager singletons. Several tests chain assertions: each step depends on the
 * state that the step before it left behind.
 */
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// The Title scene and the character-select scene, driven through Host's builders.
	public class TitleTests : Session
	{
		/// Starts a scene on saved values ("key=value" pairs), as a player who has played before.
		Shell Saved(string prefs, string scene = "Title")
		{
			// Each space-separated pair becomes one line of playerprefs.txt. An empty string
			// writes an empty file, so the scene starts with nothing saved.
			Directory.CreateDirectory(dataDir);
			File.WriteAllLines(Path.Combine(dataDir, "playerprefs.txt"), prefs.Split(' ', System.StringSplitOptions.RemoveEmptyEntries));
			return Start(scene);
		}
		static TitleUIScript UI => Shell.Find<TitleUIScript>();
		/// <summary>
		/// Returns -1 for an unset key, so "never saved" can be told apart from a saved 0.
		/// </summary>
		static int Pref(string key) => PlayerPrefs.GetInt(key, -1);
		/// <summary>
		/// Counts every scene object that carries T. A result of 1 shows that a manager survived
		/// scene loads without being duplicated.
		/// </summary>
		static int Count<T>() where T : Component => Engine.All().Count(g => g.GetComponent<T>() != null);
		static Transform Chara(int i) => Shell.Find<TitleCharacterScript>().list_Chara[i].transform;
		/// <summary>
		/// Host input scripts that step the Title character row one place right or left.
		/// </summary>
		const string Right = "touch 1.4 -1 0.5", Left = "touch -1.4 -1 0.5";

		[Fact]
		public void Start_MakesEachManagerOnce_PlaysTitleMusic_ShowsSavedCoinsAndSettings()
		{
			Saved("isClearTutorial=2 TotalCoins=120 MuteState=1 lowBatteryState=1 GraphicQuality=1 ButtonPosition=1");
			// Each persistent manager must exist exactly once after startup.
			Assert.Equal(new[] { 1, 1, 1, 1, 1, 1 }, new[] { Count<GameManager>(), Count<AudioManager>(), Count<EnemyGenerator>(), Count<WeaponLevelManager>(), Count<CharacterManager>(), Count<PaymentManager>() });
			var bgm = AudioManager.instance.source_BGM;
			// MuteState=1 keeps the title music playing but silent.
			Assert.True(bgm.isPlaying && bgm.mute);
			Assert.Equal("TitleBGM", bgm.clip.name);
			Assert.StartsWith("120<", UI.tx_TotalCoin.text);
			Assert.True(UI.im_MuteButton.enabled && UI.im_LowBatteryButton.enabled);
			// GraphicQuality=1 and ButtonPosition=1 are shown as these two labels, and the lower
			// quality sets the screen height to 1024.
			Assert.Equal("ふつう みぎ", UI.tx_GraphicQualityText.text + " " + UI.tx_ButtonPosText.text);
			Assert.Equal(1024, Screen.height);
		}

		[Fact]
		public void CharacterChoice_ArrowsBrowse_LockedOnesAreNotSaved_TapShowsInfo()
		{
			Saved("isClearTutorial=2 TotalScore=4000 Character_2=1");
			// One step right reaches character 1, which is locked at a score of 4000. Only the
			// detail button shows and nothing is saved.
			host.Run(Right);
			host.Wait(0.5f);
			Assert.True(UI.go_DetailButton.activeSelf && !UI.go_StartButton.activeSelf);
			Assert.Equal(-1, Pref("UsingCharacterNumber"));
			host.Click("TitleUIScript.OnShowUnlockDetailButton");
			// Character 1 unlocks at 10000 total score (see the next test), so with 4000 the
			// remaining amount is 6000.
			Assert.StartsWith("6000<", UI.tx_RestCoinToNewCharacter.text);
			host.Click("TitleUIScript.OnCloseUnlockDetailWindow");
			// A second step reaches character 2, which Character_2=1 has unlocked. It is saved and
			// can be started.
			host.Run(Right);
			host.Wait(0.5f);
			Assert.Equal(2, Pref("UsingCharacterNumber"));
			Assert.True(UI.go_StartButton.activeSelf);
			Assert.Equal(-3.6f, Shell.Find<TitleCharacterScript>().transform.position.x, 3);
			Assert.Equal(0.12f, Chara(2).Find("Spot").localScale.x, 3);
			Assert.Equal("近くを通ると、宝箱が勝手に壊れる。", UI.tx_Babble.text);

			// A touch on the centre opens the info panel for the current character.
			host.Run("touch 0 0 0.5");
			var spots = Shell.Find<CharacterSpotsScript>();
			Assert.True(spots.im_FadePanel.gameObject.activeSelf && spots.list_Chara[2].activeSelf);
			Assert.Contains("Show_t", spots.im_CharaInfo.GetComponent<Animator>().triggers);
		}

		[Fact]
		public void NewCharacter_UnlocksAtTheNeededTotalScore()
		{
			Saved("isClearTutorial=2 TotalScore=10000");
			// A score of exactly 10000 is enough to unlock character 1. Its material changes while
			// character 2 stays locked.
			Assert.True(CharacterManager.instance.CheckEnableCharacter(1));
			Assert.Equal("Unlocked", Chara(1).GetComponent<MeshRenderer>().material.name);
			Assert.Equal("Locked", Chara(2).Find("Character").GetComponent<MeshRenderer>().material.name);
			host.Run(Right);
			Assert.Equal(1, Pref("UsingCharacterNumber"));
		}

		[Fact]
		public void SelectScene_MovesWithinTheRow_SavesTheChoice_AndReturnsToTitle()
		{
			Saved("Character_2=1", "SelectCharacter");
			// At the first character a move left hides the left arrow.
			host.Click("SelectCharacterScript.Move", "-1");
			Assert.False(Shell.Find<SelectCharacterScript>().leftButton.GetComponent<Image>().enabled);
			host.Click("SelectCharacterScript.Move", "1");
			host.Click("SelectCharacterScript.Move", "1");
			// Quick taps left while the camera still eases: the row stops at the first character.
			host.Wait(1);
			// The three quick left taps from the second position must stop at the first character
			// rather than go past it.
			for (int i = 0; i < 3; i++) host.Click("SelectCharacterScript.Move", "-1");
			Assert.False(Shell.Find<SelectCharacterScript>().leftButton.GetComponent<Image>().enabled);
			host.Click("SelectCharacterScript.Move", "1");
			host.Click("SelectCharacterScript.Move", "1");
			host.Click("SelectCharacterScript.OnSelectButton");
			host.Wait(0.6f);
			// Selecting loads Title 0.6 s later, and the Title row starts at the saved character
			// 2.
			Assert.Equal("Title", Application.loadedLevelName);
			Assert.Equal(2, Pref("UsingCharacterNumber"));
			Assert.Equal(-3.6f, Shell.Find<TitleCharacterScript>().transform.position.x, 3);
		}

		[Fact]
		public void SelectScene_LockedCharacterIsNotSaved_RightEndStops()
		{
			Saved("", "SelectCharacter");
			// Seven moves right reach the end of the row, where the right arrow is hidden.
			// Selecting a locked character there saves nothing.
			for (int i = 0; i < 7; i++) host.Click("SelectCharacterScript.Move", "1");
			var select = Shell.Find<SelectCharacterScript>();
			Assert.False(select.rightButton.GetComponent<Image>().enabled);
			host.Click("SelectCharacterScript.OnSelectButton");
			host.Wait(0.6f);
			Assert.Equal(-1, Pref("UsingCharacterNumber"));
		}

		[Fact]
		public void LevelUpShop_SpendsCoins_PaintsTheList_RefusesTooFewCoins_GunIsChosen()
		{
			// Gun_1_Level=5 meets the requirement for the second gun, which is shown as Gun_2 in
			// the list.
			Saved("isClearTutorial=2 TotalCoins=80 Gun_1_Level=5");
			host.Click("TitleUIScript.ShowLevelUpWindow");
			host.Wait(0.2f);
			Assert.True(UI.anim_LevelUpScreen.bools["Right"] && UI.go_Filter.activeSelf);
			host.Click("TitleUIScript.OnChooseWeaponButton", "1");
			Assert.True(UI.button_OKLevelUp.interactable);
			host.Click("TitleUIScript.OnOKLevelUpButton");
			// Its first level costs 40 of the 80 coins, and the list then shows Lv.1 with the next
			// cost of 60.
			Assert.Equal(40, GameManager.instance.TotalCoins);
			Assert.StartsWith("40<", UI.tx_TotalCoin.text);
			var gun2 = GameObject.FindWithTag("WeaponList").transform.Find("Gun_2");
			Assert.Equal("Lv.1", gun2.Find("LevelText").GetComponent<Text>().text);
			Assert.StartsWith("60\n", gun2.Find("CoinText").GetComponent<Text>().text);
			Assert.Equal(1, Pref("Gun_2_Level"));
			Assert.True(Shell.Find<GunListScript>().array_GunButton[1].interactable);

			// With 40 coins the 60-coin level is refused. The OK button is disabled and dimmed to
			// alpha 0.4, and a press only logs the refusal.
			host.Click("TitleUIScript.OnChooseWeaponButton", "1");
			Assert.False(UI.button_OKLevelUp.interactable);
			Assert.Equal(0.4f, UI.tx_OKLevelUp.color.a, 3);
			host.Click("TitleUIScript.OnOKLevelUpButton");
			Assert.Equal("cannot press OKButton", host.log.Last());
			// Neither the coins nor the saved level changed after the refused press.
			Assert.Equal((40, 1), (GameManager.instance.TotalCoins, Pref("Gun_2_Level")));

			// A gun button of the list: saves the gun and shows it on the characters.
			host.Click("WeaponLevelManager.set_UsingGunNumer", "1");
			Assert.Equal(1, Pref("UsingGunNumber"));
			Assert.True(Chara(0).Find("Gun_1").gameObject.activeSelf && !Chara(0).Find("Gun_0").gameObject.activeSelf);
			host.Click("TitleUIScript.HideLevelUpWindow");
			// Hiding the window clears the animator's "Right" flag that showing it set.
			Assert.False(UI.anim_LevelUpScreen.bools["Right"]);
		}

		[Fact]
		public void LevelUpRules_PrerequisiteMaxLevelAndFirstLevelUpSign()
		{
			Saved("isClearTutorial=2 TotalCoins=5000");
			// The level-up sign shows until the first gun has been levelled.
			Assert.True(UI.go_LevelUpSign.activeSelf);
			host.Click("TitleUIScript.ShowLevelUpWindow");
			host.Wait(0.2f);
			// Without the first gun levelled, the second gun is refused and the requirement names
			// the gun that is needed.
			host.Click("TitleUIScript.OnChooseWeaponButton", "1");
			Assert.False(UI.button_OKLevelUp.interactable);
			Assert.Contains("おれんじラピッド", UI.tx_Requirement.text);
			host.Click("TitleUIScript.OnChooseWeaponButton", "8");
			Assert.StartsWith("50<", UI.tx_NeedCoin.text);
			// Four level-ups of the first gun cost 5, 10, 15 and 30 coins.
			for (int i = 0; i < 4; i++)
			{
				host.Click("TitleUIScript.OnChooseWeaponButton", "0");
				host.Click("TitleUIScript.OnOKLevelUpButton");
			}
			Assert.False(UI.go_LevelUpSign.activeSelf);
			Assert.Equal(5000 - 5 - 10 - 15 - 30, GameManager.instance.TotalCoins);
			// After four level-ups the first gun is at its top level, shown as "---". The second
			// gun becomes buyable, the same state that Gun_1_Level=5 gives in the previous test.
			host.Click("TitleUIScript.OnChooseWeaponButton", "0");
			Assert.Equal("---", UI.tx_NeedCoin.text);
			Assert.False(UI.button_OKLevelUp.interactable);
			host.Click("TitleUIScript.OnChooseWeaponButton", "1");
			Assert.True(UI.button_OKLevelUp.interactable);
		}

		[Fact]
		public void Settings_AreSavedAndShownAgainAfterARestart()
		{
			Saved("isClearTutorial=2");
			host.Click("TitleUIScript.ShowSettingWindow");
			host.Wait(0.2f);
			Assert.True(UI.anim_SettingScreen.bools["Left"]);
			// Each of the four settings is toggled once from its default.
			foreach (var m in new[] { "MuteSetting", "LowBatterySetting", "GraphicQualitySetting", "ChangeButtonPos" }) host.Click("TitleUIScript." + m);
			var a = AudioManager.instance;
			Assert.True(a.source_BGM.mute && a.source_SE.mute && a.source_Rail.mute && a.source_Charge.mute);
			// A fresh start of Title must read all four settings back from PlayerPrefs.
			Start("Title");
			Assert.True(UI.im_MuteButton.enabled && UI.im_LowBatteryButton.enabled && AudioManager.instance.source_SE.mute);
			Assert.Equal("ふつう みぎ", UI.tx_GraphicQualityText.text + " " + UI.tx_ButtonPosText.text);
			host.Click("TitleUIScript.ShowSettingWindow");
			host.Wait(0.2f);
			host.Click("TitleUIScript.MuteSetting");
			Assert.False(UI.im_MuteButton.enabled || AudioManager.instance.source_BGM.mute);
			// Back to good quality: the native resolution returns.
			host.Click("TitleUIScript.GraphicQualitySetting");
			// The good quality setting restores a height of 1280 from 1024.
			Assert.Equal(1280, Screen.height);
		}

		[Fact]
		public void Windows_TutorialGivesThePresentOnce_BookPages_Credits()
		{
			// No saved prefs, so the tutorial opens on its own.
			Start("Title");
			Assert.True(UI.go_Tutorial.activeSelf);
			// After four steps the last page shows: the button reads "OK!" and the tutorial image
			// is hidden. One step back restores the "next" label and the fourth text.
			for (int i = 0; i < 4; i++) host.Click("TitleUIScript.NextTutorial");
			Assert.Equal("OK!", UI.tx_NextTutorialButton.text);
			Assert.False(UI.go_TutorialImage.activeSelf);
			host.Click("TitleUIScript.BackTutorial");
			Assert.Equal("つぎへ", UI.tx_NextTutorialButton.text);
			Assert.True(UI.array_TutorialText[3].enabled && !UI.array_TutorialText[4].enabled);
			// The first step returns to the last page and the second closes the tutorial. On a
			// first clear this gives the book present with confetti and saves isClearTutorial as
			// 2.
			host.Click("TitleUIScript.NextTutorial");
			host.Click("TitleUIScript.NextTutorial");
			Assert.False(UI.go_Tutorial.activeSelf);
			Assert.True(UI.go_Present_Book.activeSelf && UI.prtcl_Confetti.isPlaying && Pref("isClearTutorial") == 2);
			host.Tap(100, 100);
			host.Wait(0.2f);
			Assert.False(UI.go_PresentWindow.activeSelf);

			// Reopening the tutorial restarts at the first image. Finishing it a second time gives
			// no present.
			host.Click("TitleUIScript.ShowTutorial");
			Assert.Equal(new[] { true, false, false }, UI.array_TutorialImage.Select(i => i.enabled));
			for (int i = 0; i < 5; i++) host.Click("TitleUIScript.NextTutorial");
			Assert.False(UI.go_Tutorial.activeSelf || UI.go_PresentWindow.activeSelf);

			host.Click("TitleUIScript.OnShowIllustratedBook");
			// Three steps reach the last page, where the next button hides. Every page turn, back
			// or forward, plays TurnPage, so four turns give four sounds.
			for (int i = 0; i < 3; i++) host.Click("TitleUIScript.OnNextPageButton");
			Assert.True(UI.array_BookPages[3].activeSelf && !UI.go_NextPageButton.activeSelf);
			host.Click("TitleUIScript.OnPrePageButton");
			Assert.True(UI.array_BookPages[2].activeSelf && !UI.array_BookPages[3].activeSelf && UI.go_NextPageButton.activeSelf);
			Assert.Equal(new[] { "TurnPage", "TurnPage", "TurnPage", "TurnPage" }, AudioManager.instance.source_SE.oneShots);
			host.Click("TitleUIScript.HideIllustratedBook");
			host.Click("TitleUIScript.ShowSettingWindow");
			host.Wait(0.2f);
			host.Click("TitleUIScript.OnCreditButton");
			Assert.True(UI.go_CreditWindow.activeSelf);
			host.Click("TitleUIScript.HideCreditWindow");
			// Hiding the credit window is expected to leave the book window closed as well.
			Assert.False(UI.go_CreditWindow.activeSelf || UI.go_IllustratedBookWindow.activeSelf);
		}

		[Fact]
		public void AdOffer_AfterARun_GivesCoinsWhenTheAdEnds()
		{
			Saved("isClearTutorial=2 TotalScore=500 TitleAdsCount=5 TotalCoins=10");
			var ads = Shell.Find<TitleUnityAdsScript>();
			// A finished run (TotalScore 500) and a count of 5 open the ad offer at startup.
			Assert.True(ads.go_TitleAdsWindow.activeSelf);
			host.Click("TitleUnityAdsScript.OnGetCoinButton");
			// Once the ad has finished, within 4.2 s, 100 coins are added to the 10 saved, the
			// coin present shows and the count is reset to 0.
			host.Wait(4.2f);
			Assert.Equal(110, GameManager.instance.TotalCoins);
			Assert.True(UI.go_Present_Coin.activeSelf && UI.tx_PresentCoin.text == "100 Coin!" && Pref("TitleAdsCount") == 0);
			host.Tap(100, 100);
			Assert.False(UI.go_PresentWindow.activeSelf);
		}

		[Fact]
		public void AdOffer_Declined_TheCharacterInfoShowsAgain()
		{
			Saved("isClearTutorial=2 TotalScore=500 TitleAdsCount=5");
			host.Click("TitleUnityAdsScript.OnCancelCoinButton");
			// Declining the offer lets a centre touch open the character info again.
			host.Run("touch 0 0 0.5");
			Assert.True(Shell.Find<CharacterSpotsScript>().im_FadePanel.gameObject.activeSelf);
		}

		[Theory]
		[InlineData("TotalScore=0 TitleAdsCount=5", false, 5)]
		[InlineData("TotalScore=500", false, 1)]
		[InlineData("TotalScore=500 TitleAdsCount=9", true, 10)]
		public void AdOffer_NeedsAFinishedRunAndASecondVisit_StartingARunDeclinesIt(string prefs, bool offered, int count)
		{
			Saved("isClearTutorial=2 " + prefs);
			Assert.Equal(offered, Shell.Find<TitleUnityAdsScript>().go_TitleAdsWindow.activeSelf);
			Assert.Equal(count, Pref("TitleAdsCount"));
			// The start button declines an open offer, which starts the count again.
			host.Click("TitleUIScript.OnStartButton");
			Assert.Equal(offered ? 0 : count, Pref("TitleAdsCount"));
			Assert.False(Shell.Find<TitleUnityAdsScript>().go_TitleAdsWindow.activeSelf);
		}

		[Fact]
		public void Purchase_UnpaidUnlocksNothing_TitleStaysUsable()
		{
			Saved("isClearTutorial=2");
			// Two steps right reach character 2, which is sold in the store and has not been
			// bought.
			host.Run(Right);
			host.Run(Right);
			Assert.True(UI.go_BuyCharacterButton.activeSelf);
			// Nothing typed gets past the store: the hidden start button, the manager's unlock.
			host.Click("TitleUIScript.OnStartButton");
			host.Click("CharacterManager.SetEnableCharacter", "2");
			Assert.Equal(new[] { "cannot press StartButton", "no button calls CharacterManager.SetEnableCharacter" }, host.log.TakeLast(2));
			host.Click("TitleUIScript.OnShowBuyCharacterWindow");
			host.Click("TitleUIScript.OnBuyNewCharacterButton");
			Assert.Contains("[store] purchase hidden_character: not paid", host.log);
			// An unpaid purchase unlocks nothing and leaves the buy window and button as they
			// were.
			Assert.False(CharacterManager.instance.CheckEnableCharacter(2));
			Assert.True(UI.go_BuyCharacterWindow.activeSelf && UI.go_BuyCharacterButton.activeSelf);
			host.Click("TitleUIScript.OnCloseBuyCharacterWindow");
			// Back at the first character the normal start button returns.
			host.Run(Left);
			host.Run(Left);
			Assert.True(UI.go_StartButton.activeSelf && !UI.go_BuyCharacterButton.activeSelf);
		}

		[Fact]
		public void Purchase_PaidUnlocksTheHiddenCharacters()
		{
			Saved("isClearTutorial=2");
			host.Run(Right);
			host.Run(Right);
			host.Click("TitleUIScript.OnShowBuyCharacterWindow");
			// Store answers are shared static state, so they are reset in finally and the next
			// test sees an unpaid store with no purchases.
			Store.answerPaid = true;
			try { host.Click("TitleUIScript.OnBuyNewCharacterButton"); }
			finally { Store.answerPaid = false; Store.purchased.Clear(); }
			// Characters 2 to 5 unlock together. Character 1 stays locked because it unlocks
			// through score.
			Assert.True(Enumerable.Range(2, 4).All(CharacterManager.instance.CheckEnableCharacter));
			Assert.False(CharacterManager.instance.CheckEnableCharacter(1));
			Assert.True(UI.go_StartButton.activeSelf && !UI.go_BuyCharacterButton.activeSelf);
			// The character on show when it was bought is saved as the one in use.
			Assert.Equal(2, Pref("UsingCharacterNumber"));
		}

		[Fact]
		public void StartButton_SendsTheCharacterOff_FadesAndLoadsMain()
		{
			Saved("isClearTutorial=2");
			var manager = GameManager.instance;
			host.Click("TitleUIScript.OnStartButton");
			// At 0.5 s the character has moved forward in z, the music is fading below 0.9, the
			// fade panel is on and the babble is hidden.
			host.Wait(0.5f);
			Assert.True(Chara(0).position.z > 0.5f);
			Assert.True(AudioManager.instance.source_BGM.volume < 0.9f);
			Assert.True(Shell.Find<TitleScript>().go_FadePanel.activeSelf && !UI.tx_Babble.transform.parent.gameObject.activeSelf);
			host.Wait(1.2f);
			Assert.Equal("Main", Application.loadedLevelName);
			// GameManager carries into Main as the same object, with no second WeaponLevelManager
			// created.
			Assert.Same(manager, GameManager.instance);
			Assert.Equal(1, Count<WeaponLevelManager>());
			Assert.True(AudioManager.instance.source_BGM.isPlaying && AudioManager.instance.source_BGM.clip.name == "MainBGM");
		}

		[Fact]
		public void BackKey_AsksBeforeQuitting()
		{
			Saved("isClearTutorial=2");
			host.Run("key escape");
			host.Run("answer no");
			Assert.False(host.Quit);
			host.Run("key escape");
			// The second back key opens a new dialog, so two dialog lines are logged.
			Assert.Equal(2, host.log.Count(l => l.StartsWith("[dialog]")));
			host.Run("answer yes");
			Assert.True(host.Quit);
		}
	}
}
