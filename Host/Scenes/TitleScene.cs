/*
 * Builds the title scene in code: the camera, six character stands with their guns, the scripts
 * that drive choosing a character, the spots, the rail strip and the scenery, then the Canvas with
 * TitleUIScript and its windows. Components that others refer to are created first:
 * TitleCharacterScript, CharacterSpotsScript and TitleScript come before TitleUIScript, and
 * TitleUnityAdsScript comes after it. Links that run both ways are set once every object exists.
 * Button presses are bound last. Several children are found again with transform.Find, so the
 * names given at creation must match the names looked up.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// The Title scene (build index 0): the six characters in a row with their guns, spots and cart
	/// dust, the arrow areas and balloons, the endless rail strip, the scenery, the camera, and the
	/// Canvas (tagged Canvas) with TitleUIScript, its windows, the level-up screen with the WeaponList
	/// and the gun list, the settings screen and the ad offer.
	static class TitleScene
	{
		/// WeaponLevelManager's weapon names: the WeaponList holds a Button of each name.
		static readonly string[] Weapons = { "Gun_1", "Gun_2", "Gun_3", "Gun_4", "Gun_5", "Gun_Power", "Gun_Speed", "Gun_Laser", "Item_Barrier", "Item_Invisible", "Item_Bomb" };

		public static void Build()
		{
			Common.Loader();
			B.Obj("Main Camera", tag: "MainCamera", at: new Vector3(0f, 1f, -6f)).Add<Camera>();

			// The characters stand 1.8 apart on x; the holder slides to centre the chosen one.
			var holder = B.Obj("Characters");
			// The six stands land at x 0, 1.8, 3.6, 5.4, 7.2 and 9.0, all at height 0.5 on z 0.
			var charas = Enumerable.Range(0, 6).Select(i =>
			{
				var c = holder.Child("Chara_" + i, tag: "Player", at: new Vector3(1.8f * i, 0.5f, 0f)).Box();
				c.Add<MeshRenderer>();
				c.Child("Character").Add<MeshRenderer>();
				c.Child("Spot", at: new Vector3(0f, -0.5f, 0f));
				c.Particle("CartDust");
				// Every stand gets five gun children, Gun_0 to Gun_4, all hidden; the Guns
				// function below finds them by these names.
				for (int g = 0; g < 5; g++) c.Child("Gun_" + g, active: false);
				return c;
			}).ToList();
			// Takes a character index from 0 to 5 and returns that stand's five guns in order; it
			// is called once per character because TitleCharacterScript keeps a separate list
			// field for each one.
			List<GameObject> Guns(int i) => Enumerable.Range(0, 5).Select(g => charas[i].transform.Find("Gun_" + g).gameObject).ToList();
			// The touch areas sit at x ±1.4 on z -1, between the characters on z 0 and the camera
			// on z -6.
			GameObject Area(string name, float x) => B.Obj(name, at: new Vector3(x, 0.5f, -1f)).Box(0.8f, 1f, 0.2f);
			GameObject Balloon(string name, float x)
			{
				var a = B.Obj(name, at: new Vector3(x, 1.6f, -1f));
				a.Add<MeshRenderer>();
				a.Add<ArrowBalloonScript>(s => s.list_BalloonColors = new List<Material> { new Material("Pink"), new Material("Blue"), new Material("Yellow") });
				return a;
			}
			var tcs = holder.Add<TitleCharacterScript>(t =>
			{
				t.go_touchArea_R = Area("TouchArea_R", 1.4f);
				t.go_touchArea_L = Area("TouchArea_L", -1.4f);
				t.go_ArrowRight = Balloon("ArrowRight", 1.4f);
				t.go_ArrowLeft = Balloon("ArrowLeft", -1.4f);
				t.list_Chara = charas;
				t.list_Chara_0_Gun = Guns(0); t.list_Chara_1_Gun = Guns(1); t.list_Chara_2_Gun = Guns(2);
				t.list_Chara_3_Gun = Guns(3); t.list_Chara_4_Gun = Guns(4); t.list_Chara_5_Gun = Guns(5);
				// Finds each stand's CartDust child by name; if the child were named differently,
				// Find would return null and this line would throw.
				t.list_CartDust = charas.Select(c => c.transform.Find("CartDust").GetComponent<ParticleSystem>()).ToList();
				// Index 0 holds the Locked material and index 1 the Unlocked one.
				t.mat_Characters = new[] { new Material("Locked"), new Material("Unlocked") };
			});
			var spots = B.Obj("CharacterSpots").Add<CharacterSpotsScript>(s =>
			{
				s.list_Spot = charas.Select(c => c.transform.Find("Spot").gameObject).ToList();
				// All six info characters share one point in front of the camera and start hidden.
				s.list_Chara = Enumerable.Range(0, 6).Select(i => B.Obj("InfoChara_" + i, at: new Vector3(0f, 1f, -4f), active: false)).ToList();
			});
			// The rail strip: each piece one unit left of the one before it in the list.
			var title = B.Obj("TitleScript").Add<TitleScript>(t =>
			{
				var rails = B.Obj("Rails");
				// With x = 2.5 - i, the eight pieces run from 2.5 for Rail_0 down to -4.5 for
				// Rail_7.
				t.list_Rail = Enumerable.Range(0, 8).Select(i => rails.Child("Rail_" + i, at: new Vector3(2.5f - i, 0f, 0f))).ToList();
			});

			// Scenery: objects pushed across far behind (one spawns at most every 0.5 s and shows 5 s, so
			// a pool of 12 always has a free one), the colour panel, a turning and a sliding object.
			B.Obj("BGSpawner", at: new Vector3(-12f, 0f, 15f)).Add<TitleBGObjects>(s =>
				s.list_BGObjects = Enumerable.Range(0, 12).Select(i => B.Obj("BGObject_" + i, active: false).Sphere().Body()).ToList());
			// The colour panel stands at z 30, behind the spawner and scenery at z 12 to 15.
			var panel = B.Obj("BGColor", at: new Vector3(0f, 0f, 30f));
			panel.Add<SpriteRenderer>();
			panel.Add<TitleColorPanelScript>();
			B.Obj("Windmill", at: new Vector3(4f, 2f, 12f)).Add<RotateObject>();
			B.Obj("Cloud", at: new Vector3(0f, 5f, 14f)).Add<TranslateObject>();

			var canvas = B.Obj("Canvas", tag: "Canvas");
			canvas.Add<Canvas>();
			var c = canvas;
			var levelUp = c.Child("LevelUpScreen");
			var setting = c.Child("SettingScreen");
			// The detail window starts hidden under the level-up screen, and its OK button is its
			// child, so the button hides along with it.
			var detail = levelUp.Child("DetailLevelUpWindow", active: false);
			var ok = Button(detail, "OKButton");
			var tutorial = c.Child("TutorialWindow", active: false);
			var tutorialImage = tutorial.Child("TutorialImage");
			var present = c.Child("PresentWindow", active: false);
			var book = c.Child("IllustratedBookWindow", active: false);
			var unlock = c.Child("UnlockDetailWindow", active: false);
			var coin = present.Child("Coin", active: false);

			// Each weapon button takes its Weapons entry as its name. This keeps the Weapons order
			// tied to the icon array below and to the index the press handler receives.
			var weaponList = levelUp.Child("WeaponList", tag: "WeaponList");
			foreach (string w in Weapons)
			{
				var b = Button(weaponList, w);
				b.Add<Image>();
				b.Child("Icon").Add<Image>();
				b.Text("LevelText");
				b.Text("CoinText");
			}
			var gunList = levelUp.Child("GunList");
			// Eight gun buttons, each with SelectGun; the array keeps their Button components, and
			// the click bindings read them back through gameObject.
			var guns = gunList.Add<GunListScript>(g => g.array_GunButton = Enumerable.Range(0, 8).Select(i =>
			{
				var b = Button(gunList, "GunButton_" + i);
				b.Add<SelectGun>();
				return b.GetComponent<Button>();
			}).ToArray());

			var ui = canvas.Add<TitleUIScript>(u =>
			{
				// These three buttons are created inside the initializer because only
				// TitleUIScript needs to hold them.
				GameObject start = Button(c, "StartButton"), lvl = Button(c, "LevelUpButton"), set = Button(c, "SettingButton");
				u.go_StartButton = start;
				u.button_Start = start.GetComponent<Button>(); u.anim_StartButton = start.Add<Animator>();
				u.button_LevelUp = lvl.GetComponent<Button>(); u.anim__LevelUpButton = lvl.Add<Animator>();
				u.button_Setting = set.GetComponent<Button>(); u.anim__SettingButton = set.Add<Animator>();
				u.go_LevelUpSign = lvl.Child("LevelUpSign", active: false);
				// The screens slide in with these bools, false at first.
				u.anim_LevelUpScreen = levelUp.Add<Animator>(a => a.bools["Right"] = false);
				u.anim_SettingScreen = setting.Add<Animator>(a => a.bools["Left"] = false);
				u.go_Filter = c.Child("FilterPanel", active: false);
				u.tx_Babble = c.Child("Babble").Text("Text");
				u.tx_TotalCoin = c.Text("TotalCoin");

				u.im_MuteButton = setting.Child("MuteCheck").Add<Image>();
				u.im_LowBatteryButton = setting.Child("LowBatteryCheck").Add<Image>();
				u.tx_GraphicQualityText = setting.Text("GraphicQuality");
				u.tx_ButtonPosText = setting.Text("ButtonPos");
				u.go_RestoreButton = Button(setting, "RestoreButton");
				u.go_CreditWindow = c.Child("CreditWindow", active: false);

				u.go_DetailLevelUpWindow = detail;
				u.tx_WeaponDetailName = detail.Text("WeaponName");
				// One icon per Weapons entry, eleven in all, in the same order and all disabled at
				// first.
				u.im_WeaponDetailIconArrray = Weapons.Select(w => detail.Child("Icon_" + w).Add<Image>(i => i.enabled = false)).ToArray();
				u.tx_NextLevel = detail.Text("NextLevel");
				u.tx_NeedCoin = detail.Text("NeedCoin");
				u.tx_Requirement = detail.Text("Requirement");
				u.button_OKLevelUp = ok.GetComponent<Button>();
				u.im_OKLevelUp_BG = ok.Add<Image>();
				u.im_OKLevelUpButton = ok.Child("Icon").Add<Image>();
				u.tx_OKLevelUp = ok.Text("Text", "OK");

				u.go_DetailButton = Button(c, "DetailButton", false);
				// The unlock detail array holds just the one window built above.
				u.array_UnlockDetailWindow = new[] { unlock };
				u.tx_RestCoinToNewCharacter = unlock.Text("RestScore");
				u.go_BuyCharacterButton = Button(c, "BuyCharacterButton", false);
				u.go_BuyCharacterWindow = c.Child("BuyCharacterWindow", active: false);

				// Three picture pages and five text pages: the last two pages are text only.
				u.go_Tutorial = tutorial;
				u.go_TutorialImage = tutorialImage;
				// Only image 0 and text 0 start enabled, so the tutorial opens on its first page.
				u.array_TutorialImage = Enumerable.Range(0, 3).Select(i => tutorialImage.Child("Image_" + i).Add<Image>(x => x.enabled = i == 0)).ToArray();
				u.array_TutorialText = Enumerable.Range(0, 5).Select(i => tutorial.Child("Text_" + i).Add<Text>(x => { x.text = "(tutorial page " + (i + 1) + ")"; x.enabled = i == 0; })).ToArray();
				u.tx_NextTutorialButton = Button(tutorial, "NextButton").Text("Text", "つぎへ");
				// The back button starts hidden, because the tutorial opens on its first page.
				u.go_BackTutorialButton = Button(tutorial, "BackButton", false);

				u.go_PresentWindow = present;
				u.go_Present_Book = present.Child("Book", active: false);
				u.go_Present_Coin = coin;
				u.tx_PresentCoin = coin.Text("Text");
				u.prtcl_Confetti = c.Particle("Confetti");
				u.prtcl_PresentLight = c.Particle("PresentLight");

				u.go_IllustratedBookWindow = book;
				u.go_PrePageButton = Button(book, "PrePageButton");
				u.go_NextPageButton = Button(book, "NextPageButton");
				// Four book pages, each a placeholder Text, all hidden; the array keeps their
				// GameObjects.
				u.array_BookPages = Enumerable.Range(0, 4).Select(i => book.Child("Page_" + i, active: false).Add<Text>(x => x.text = "(book page " + (i + 1) + ")").gameObject).ToArray();

				u.sc_TitleScript = title;
				u.sc_TitleCharacterScript = tcs;
				u.sc_CharacterSpotsScript = spots;
				u.sc_GunListScript = guns;
			});
			// The ads script is added after TitleUIScript because it keeps a reference to it.
			var ads = canvas.Add<TitleUnityAdsScript>(a =>
			{
				a.go_TitleAdsWindow = c.Child("TitleAdsWindow", active: false);
				a.sc_TitleUIScript = ui;
				a.sc_CharacterSpotsScript = spots;
			});

			// The character info opened by a tap on the chosen character, and the start fade.
			var info = c.Child("CharaInfo");
			info.Add<Animator>();
			// CharacterSpotsScript already exists, so its image fields are filled in here, once
			// the Canvas children exist.
			spots.im_CharaInfo = info.Add<Image>();
			spots.im_FadePanel = c.Child("InfoFadePanel", active: false).Add<Image>();
			title.go_FadePanel = c.Child("FadePanel", active: false);
			title.go_FadePanel.Add<Image>();
			// The chained assignment gives TitleScript and TitleCharacterScript the same
			// CharacterSpotsScript.
			title.sc_CharacterSpotsScript = tcs.sc_CharacterSpotsScript = spots;
			title.sc_TitleCharacterScript = tcs;
			tcs.sc_TitleUIScript = ui;

			// What each button's press calls, as the scene's onClick lists; the buttons of no field sit in their window.
			ui.go_StartButton.OnClick(B.Call(ui, "OnStartButton"), B.Call(ads, "StartGame"));
			ui.button_LevelUp.gameObject.OnClick(B.Call(ui, "ShowLevelUpWindow"));
			ui.button_Setting.gameObject.OnClick(B.Call(ui, "ShowSettingWindow"));
			levelUp.Child("BackButton").OnClick(B.Call(ui, "HideLevelUpWindow"));
			// The index i passed to OnChooseWeaponButton is the Weapons index, so button
			// Weapons[i] reports i.
			for (int i = 0; i < Weapons.Length; i++) weaponList.transform.Find(Weapons[i]).gameObject.OnClick(B.Call(ui, "OnChooseWeaponButton", i));
			ok.OnClick(B.Call(ui, "OnOKLevelUpButton"));
			detail.Child("CancelButton").OnClick(B.Call(ui, "OnCancelLevelUpButton"));
			// Each gun button i makes two calls in order, both with i: set_UsingGunNumer on
			// WeaponLevelManager, then SetSelectedGun on TitleCharacterScript.
			for (int i = 0; i < guns.array_GunButton.Length; i++)
				guns.array_GunButton[i].gameObject.OnClick(B.Call<WeaponLevelManager>("set_UsingGunNumer", i), B.Call(tcs, "SetSelectedGun", i));
			// The mute, low-battery, graphic-quality and button-position controls are bound by the
			// same helper the tutorial's pause screen uses.
			B.SettingButtons(ui, ui.im_MuteButton, ui.im_LowBatteryButton, ui.tx_GraphicQualityText, ui.tx_ButtonPosText);
			ui.go_RestoreButton.OnClick(B.Call(ui, "OnRestoreButton"));
			setting.Child("CreditButton").OnClick(B.Call(ui, "OnCreditButton"));
			setting.Child("BackButton").OnClick(B.Call(ui, "HideSettingWindow"));
			ui.go_CreditWindow.Child("CloseButton").OnClick(B.Call(ui, "HideCreditWindow"));
			c.Child("TutorialButton").OnClick(B.Call(ui, "ShowTutorial"));
			// Only the next button's Text was kept, so the press is bound on its parent, the
			// NextButton object.
			ui.tx_NextTutorialButton.transform.parent.gameObject.OnClick(B.Call(ui, "NextTutorial"));
			ui.go_BackTutorialButton.OnClick(B.Call(ui, "BackTutorial"));
			c.Child("IllustratedBookButton").OnClick(B.Call(ui, "OnShowIllustratedBook"));
			ui.go_NextPageButton.OnClick(B.Call(ui, "OnNextPageButton"));
			ui.go_PrePageButton.OnClick(B.Call(ui, "OnPrePageButton"));
			book.Child("CloseButton").OnClick(B.Call(ui, "HideIllustratedBook"));
			ui.go_DetailButton.OnClick(B.Call(ui, "OnShowUnlockDetailButton"));
			unlock.Child("CloseButton").OnClick(B.Call(ui, "OnCloseUnlockDetailWindow"));
			ui.go_BuyCharacterButton.OnClick(B.Call(ui, "OnShowBuyCharacterWindow"));
			ui.go_BuyCharacterWindow.Child("BuyButton").OnClick(B.Call(ui, "OnBuyNewCharacterButton"));
			ui.go_BuyCharacterWindow.Child("CloseButton").OnClick(B.Call(ui, "OnCloseBuyCharacterWindow"));
			ads.go_TitleAdsWindow.Child("GetCoinButton").OnClick(B.Call(ads, "OnGetCoinButton"));
			ads.go_TitleAdsWindow.Child("CancelButton").OnClick(B.Call(ads, "OnCancelCoinButton"));
		}

		/// <summary>
		/// Creates a named child with a Button component; passing false creates it hidden, as with
		/// the detail and buy-character buttons.
		/// </summary>
		static GameObject Button(GameObject parent, string name, bool active = true)
		{
			var g = parent.Child(name, active: active);
			g.Add<Button>();
			return g;
		}
	}
}
