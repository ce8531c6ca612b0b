// HUD needs (from MainScene.cs): railGenerator, bulletGenerator, carts, mapGenerator, sun and
// the camera tagged MainCamera. Hud() runs after World() and links both ways in Link(): the world's
// carts' sc_ScoreScript and sc_LifeScript, sc_BulletCounterScript, the aim marker,
// sc_RailCounterScript and sc_UIScript; it adds BlurOptimized to the camera (Bloom is World's).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

namespace Host
{
	/// The Main scene's HUD: the Canvas (tagged Canvas) with UIScript, its texts, windows and buttons,
	/// and the counters that follow the camera (score, life, coins, rails, bullets).
	static partial class MainScene
	{
		internal static UIScript ui;
		internal static ScoreScript score;
		internal static LifeScript life;
		internal static CoinCounterScript coinCounter;
		internal static RailCounterScript railCounter;
		internal static BulletCounterScript bulletCounter;

		static void Hud()
		{
			// Counters must run before the UIScript set-up below, since that reads score and
			// coinCounter; run the other way round, UIScript would be given nulls.
			Counters();
			B.Obj("EventSystem").Add<EventSystem>();
			var c = B.Obj("Canvas", tag: "Canvas");
			c.Add<Canvas>();
			var result = c.Child("ResultScreen");
			var shot = c.Child("ScreenShot");
			// The windows, timer and stage name start inactive; UIScript is handed them below and
			// is the one that shows them.
			var present = c.Child("PresentWindow", active: false);
			var pause = c.Child("PauseWindow", active: false);
			var book = c.Child("IllustratedBookWindow", active: false);
			var bonus = c.Child("GameClearBonusWindow", active: false);
			var adsCount = c.Child("AdsCountDownWindow", active: false);
			var timer = c.Child("Timer", active: false);
			var stage = c.Child("StageName", active: false);
			stage.Add<Text>(); stage.Add<Outline>(); stage.Add<StageNameScript>();
			// The stage name's Animator gets one event entry: the trigger Show_t, the method
			// HideText and 2 seconds, in that tuple order.
			stage.Add<Animator>().events.Add(("Show_t", "HideText", 2f));
			result.Add<Animator>().events.Add(("ShowGO", "SetResultCharacter", 1f));
			// Six character slots, Chara_0 to Chara_5, all hidden, listed in index order so a
			// slot's index is its place in list_Chara.
			result.Add<ResultScreenScript>(r => r.list_Chara = Enumerable.Range(0, 6).Select(i => result.Child("Chara_" + i, active: false)).ToList());
			// The set action runs right after the component is added, so every reference below is
			// in place before Link reads ui; inside it, the static ui is not yet this new script.
			ui = c.Add<UIScript>(u =>
			{
				u.sc_ScoreScript = score;
				u.sc_CoinCounterScript = coinCounter;
				u.sc_UnityAdsScript = c.Add<UnityAdsScript>();
				// The timer's back reference to UIScript can't be set here, because ui is only
				// assigned once Add returns; it is set just after this block.
				u.sc_UITimerScript = timer.Add<UITimerScript>(t =>
				{
					t.im_TimerImage = timer.Child("Fill").Add<Image>();
					t.tx_TimerCount = timer.Text("Count");
				});
				u.go_FadePanel = c.Child("FadePanel", active: false);
				u.go_FadePanel.Add<Image>();
				u.go_RailModeButton_L = Button(c, "RailModeButton_L");
				u.go_ShootModeButton_L = Button(c, "ShootModeButton_L");
				u.go_RailModeButton_R = Button(c, "RailModeButton_R");
				u.go_ShootModeButton_R = Button(c, "ShootModeButton_R");
				u.go_PauseButton_L = Button(c, "PauseButton_L");
				u.go_PauseButton_R = Button(c, "PauseButton_R");
				u.go_StageName = stage;
				u.go_GameClearBonusWindow = bonus;
				u.tx_GameClearBonusCoin = bonus.Text("BonusCoin");
				u.go_IllustratedBookWindow = book;
				// Nine pages, Page_0 to Page_8, each hidden until the book shows one.
				u.array_IllustratedPages = Enumerable.Range(0, 9).Select(i => book.Child("Page_" + i, active: false)).ToArray();
				u.go_PauseScreen = pause;
				u.im_MuteButton = pause.Child("MuteCheck").Add<Image>();
				u.im_LowBatteryButton = pause.Child("LowBatteryCheck").Add<Image>();
				u.tx_GraphicQualityText = pause.Text("GraphicQuality");
				u.tx_ButtonPosText = pause.Text("ButtonPos");
				// This reuses the Animator added to the result screen above, the one carrying the
				// SetResultCharacter event, rather than making a second one.
				u.anim_GameOverWindow = result.GetComponent<Animator>();
				u.tx_NowScore = result.Text("NowScore");
				u.tx_TotalScore = result.Text("TotalScore");
				u.tx_AddingScore = result.Text("AddingScore");
				u.tx_TargetScore = result.Text("TargetScore");
				u.tx_NowCoin = result.Text("NowCoin");
				u.tx_TotalCoin = result.Text("TotalCoin");
				u.go_TwitterButton = Button(result, "TwitterButton");
				u.go_FaceBookButton = Button(result, "FaceBookButton");
				u.go_SocialShareButton = Button(result, "SocialShareButton");
				u.go_BackTitleButton = Button(result, "BackTitleButton");
				u.go_PlayAgainButton = Button(result, "PlayAgainButton");
				u.anim_ScreenShot = shot.Add<Animator>();
				u.rim_ScreenShot = shot.Add<RawImage>();
				u.go_PresentWindow = present;
				u.tx_PresentName = present.Text("PresentName");
				u.prtcl_Confetti = c.Particle("Confetti");
				u.go_CoinAdsWindow = c.Child("CoinAdsWindow", active: false);
				u.go_AdsCountDownWindow = adsCount;
				u.bar_AdsCountDownBar = adsCount.Child("Bar").Add<Scrollbar>();
				u.color_PresentNameColor = new[] { Color.yellow };
				// Seven stage colours; the outline array is given the same count, seven blacks, so
				// both arrays have an entry for each of the seven text colours.
				u.color_StageNames_Text = new[] { Color.green, Color.yellow, Color.white, new Color(0.5f, 0.4f, 0.6f), Color.red, Color.blue, Color.yellow };
				u.color_StageNames_Outline = Enumerable.Repeat(Color.black, 7).ToArray();
			});
			timer.GetComponent<UITimerScript>().sc_UIScript = ui;

			// What each button's press calls, as the scene's onClick lists; the buttons of no field sit in their window.
			foreach (var b in new[] { ui.go_RailModeButton_L, ui.go_ShootModeButton_L, ui.go_RailModeButton_R, ui.go_ShootModeButton_R })
				b.OnClick(B.Call(ui, "SwitchMode"));
			// ContinueButton is made by this very Child call, so the pause window's continue and
			// both pause buttons all call OnPauseButton.
			foreach (var b in new[] { ui.go_PauseButton_L, ui.go_PauseButton_R, pause.Child("ContinueButton") })
				b.OnClick(B.Call(ui, "OnPauseButton"));
			B.SettingButtons(ui, ui.im_MuteButton, ui.im_LowBatteryButton, ui.tx_GraphicQualityText, ui.tx_ButtonPosText);
			pause.Child("RestartButton").OnClick(B.Call(ui, "RestartGame"));
			pause.Child("TitleButton").OnClick(B.Call(ui, "BackTitle"));
			// The ints 0, 1 and 2 are stored as the strings "0", "1" and "2", converted with the
			// invariant culture, and choose which share button was pressed.
			ui.go_TwitterButton.OnClick(B.Call(ui, "OnSocialButton", 0));
			ui.go_FaceBookButton.OnClick(B.Call(ui, "OnSocialButton", 1));
			ui.go_SocialShareButton.OnClick(B.Call(ui, "OnSocialButton", 2));
			ui.go_BackTitleButton.OnClick(B.Call(ui, "OnBackTitleButton"));
			ui.go_PlayAgainButton.OnClick(B.Call(ui, "OnPlayAgainButton"));
			// The screenshot image is itself pressable: OnClick gives it a Button, since it has
			// none.
			shot.OnClick(B.Call(ui, "HideScreenShot"));
			book.Child("CloseButton").OnClick(B.Call(ui, "HideIllustratedBook"));
			ui.go_CoinAdsWindow.Child("PlayButton").OnClick(B.Call(ui, "PlayCoinAds"));
			ui.go_CoinAdsWindow.Child("CloseButton").OnClick(B.Call(ui, "HideCoinAdsWindow"));
			adsCount.Child("DeleteAdsButton").OnClick(B.Call(ui, "OnDeleteAdsButton"));
			// Link comes last, after every HUD field is set; it also needs the world objects that
			// World() made earlier.
			Link();
		}

		/// A UI button, hidden until the script shows it.
		static GameObject Button(GameObject parent, string name)
		{
			// Made inactive, so each button stays hidden until UIScript turns it on.
			var g = parent.Child(name, active: false);
			g.Add<Button>();
			return g;
		}

		/// Digit objects 0..9 of one place; the zero starts shown where the script hides it in Awake.
		static List<GameObject> Digits(GameObject counter, string place, bool zeroShown = true) =>
			Enumerable.Range(0, 10).Select(i => counter.Child(place + "_" + i, active: zeroShown && i == 0)).ToList();

		/// The counters drawn in the world that keep their place in front of the camera.
		static void Counters()
		{
			// Score gets four places and the coin counter three. For example, Digits(s, "One")
			// makes One_0 to One_9, with only One_0 active at the start.
			var s = B.Obj("Score", tag: "Score");
			score = s.Add<ScoreScript>(x => { x.list_One = Digits(s, "One"); x.list_Ten = Digits(s, "Ten"); x.list_Hundred = Digits(s, "Hundred"); x.list_Thousand = Digits(s, "Thousand"); });
			var co = B.Obj("CoinCounter", tag: "CoinCounter");
			coinCounter = co.Add<CoinCounterScript>(x => { x.list_One = Digits(co, "One"); x.list_Ten = Digits(co, "Ten"); x.list_Hundred = Digits(co, "Hundred"); });
			var r = B.Obj("RailCounter", tag: "RailCounter");
			railCounter = r.Add<RailCounterScript>(x =>
			{
				x.list_One = Digits(r, "One"); x.list_Ten = Digits(r, "Ten"); x.list_Hundred = Digits(r, "Hundred");
				x.mat_number = new Material("Number");
				x.color_Orange = new Color(1f, 0.5f, 0f);
			});
			var l = B.Obj("LifeGage");
			// Each heart has three looks, Full, Half and Empty, and only Full starts active (i ==
			// 0). Heart(2) gives Life_2_Full, Life_2_Half and Life_2_Empty.
			List<GameObject> Heart(int n) => new[] { "Full", "Half", "Empty" }.Select((st, i) => l.Child("Life_" + n + "_" + st, active: i == 0)).ToList();
			life = l.Add<LifeScript>(x => { x.list_Life_1 = Heart(1); x.list_Life_2 = Heart(2); x.list_Life_3 = Heart(3); });
			var b = B.Obj("BulletCounter");
			bulletCounter = b.Add<BulletCounterScript>(x =>
			{
				// Eight gun icons, all hidden. list_GunColor also has eight entries, five whites
				// then red, blue and yellow, one per icon.
				x.list_Gun = Enumerable.Range(0, 8).Select(i => b.Child("Gun_" + i, active: false)).ToList();
				// With false, all ten digits of each place start hidden, even the zero.
				x.list_One = Digits(b, "One", false); x.list_Ten = Digits(b, "Ten", false);
				x.number_Infinity = b.Child("Infinity");
				x.list_GunColor = Enumerable.Repeat(Color.white, 5).Concat(new[] { Color.red, Color.blue, Color.yellow }).ToList();
				x.mat_BulletCounter = new Material("BulletCounter");
			});
		}

		/// The references between the HUD and the world, both ways.
		static void Link()
		{
			// This finds the camera that World() tagged MainCamera; the blur is added switched
			// off.
			var cam = GameObject.FindWithTag("MainCamera");
			cam.Add<BlurOptimized>(x => x.enabled = false);
			ui.dLight = sun;
			// A chained assignment: UIScript and the rail counter share the same RailGenerator.
			ui.sc_RailGenerator = railCounter.sc_RailGenerator = railGenerator;
			ui.sc_BulletGenerator = bulletGenerator;
			bulletGenerator.sc_BulletCounterScript = bulletCounter;
			railGenerator.sc_RailCounterScript = railCounter;
			// Every cart reports to the one score and the one life gauge.
			foreach (var c in carts) { c.sc_ScoreScript = score; c.sc_LifeScript = life; }
			mapGenerator.sc_UIScript = ui;
			// The aim marker on the Canvas that BulletGenerator moves.
			var marker = new GameObject("ShootingMarker", typeof(RectTransform));
			marker.transform.SetParent(ui.transform, false);
			marker.SetActive(false);
			bulletGenerator.transf_ShootingMarker = (RectTransform)marker.transform;
		}
	}
}
