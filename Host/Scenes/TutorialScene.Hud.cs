using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// The tutorial's generators and TutorialManager (with its arrows), the Canvas with TutorialUIScript,
	/// the talk babbles, pause screen and timer, and the score, life and rail counters that follow the camera.
	static partial class TutorialScene
	{
		/// The first babble of each lesson, shown when it starts (SetTutorial's talkBabbleCounter).
		static readonly int[] FirstBabble = { 0, 5, 8, 9, 10, 11, 13, 14 };

		static RailGenerator_Tutorial railGenerator;
		static BulletGenerator_Tutorial bulletGenerator;
		static TutorialManager manager;

		static void Manager(int lesson)
		{
			tutorialManager = B.Obj("TutorialManager");
			manager = tutorialManager.Add<TutorialManager>(m => m.tutorialNumber = lesson);

			var railPrefab = B.Prefab("Rail_Tutorial", "Rail");
			Rail(railPrefab, 1);
			railGenerator = B.Obj("RailGenerator").Add<RailGenerator_Tutorial>(r =>
			{
				r.pf_RailSt = railPrefab;
				r.pf_RailCr = railPrefab;
				r.list_RailSt = new List<RailScript_Tutorial>();
				r.list_RailCr = new List<RailScript_Tutorial>();
				r.railRayHitLayer = 1 << LayerMask.NameToLayer("Ground");
				r.sc_TutorialManager = manager;
			});

			var bullet = B.Prefab("TutorialBullet", "Bullet", "Bullet").Sphere(0.1f).Body();
			bullet.Add<MeshRenderer>();
			bullet.Add<TutorialBulletScript>();
			bulletGenerator = B.Obj("BulletGenerator").Add<BulletGenerator_Tutorial>(b =>
			{
				b.pf_TutorialBullet = bullet;
				b.list_TutorialBulletScript = new List<TutorialBulletScript>();
			});

			// arrow 0 walks along the rails to lay (lesson 0 starts with it on the first cell); 1..3 stand over
			// lesson 0's props, 4 over the rabbit
			var arrowAt = new[] { new Vector3(0, 0.7f, 1), new Vector3(2, 1.2f, 7), new Vector3(1, 1.2f, 8), new Vector3(-1, 1.2f, 7), new Vector3(-1, 1.2f, 29) };
			var arrows = arrowAt.Select((p, i) => B.Obj("Arrow_" + i, at: p, active: i == 0 && lesson == 0)).ToArray();
			foreach (var a in arrows) a.Add<IconArrowScript>();
			manager.array_Arrows = arrows;
			manager.assistRails_2 = B.Obj("AssistRails_2", active: false);
			manager.sc_RailGenerator = railGenerator;
			manager.sc_BulletGenerator_Tutorial = bulletGenerator;
		}

		static void Hud()
		{
			var canvas = B.Obj("Canvas", null, "Canvas");
			canvas.Add<Canvas>();
			var fade = canvas.Child("FadePanel");
			fade.Add<Image>();
			GameObject Button(string name) => canvas.Child(name, active: false);

			var pause = canvas.Child("PausePanel", active: false);
			var timer = canvas.Child("UITimer", active: false);
			var ui = canvas.Add<TutorialUIScript>(u =>
			{
				u.dLight = sun;
				u.sc_RailGenerator = railGenerator;
				u.sc_BulletGenerator_Tutorial = bulletGenerator;
				u.go_FadePanel = fade;
				u.go_RailModeButton_L = Button("RailModeButton_L");
				u.go_ShootModeButton_L = Button("ShootModeButton_L");
				u.go_PauseButton_L = Button("PauseButton_L");
				u.go_RailModeButton_R = Button("RailModeButton_R");
				u.go_ShootModeButton_R = Button("ShootModeButton_R");
				u.go_PauseButton_R = Button("PauseButton_R");
				u.go_PauseScreen = pause;
				u.im_MuteButton = pause.Child("MuteIcon").Add<Image>();
				u.im_LowBatteryButton = pause.Child("LowBatteryIcon").Add<Image>();
				u.tx_GraphicQualityText = pause.Text("GraphicQuality");
				u.tx_ButtonPosText = pause.Text("ButtonPosition");
			});
			ui.sc_UITimerScript = timer.Add<UITimerScript>(t =>
			{
				t.im_TimerImage = timer.Child("TimerImage").Add<Image>();
				t.tx_TimerCount = timer.Text("TimerCount");
				t.sc_TutorialUIScript = ui;
			});

			// the talk babble: the lesson's first text is the one on when StartTutorial shows it
			var babble = canvas.Child("TalkBabble", active: false);
			int lesson = manager.tutorialNumber;
			manager.array_TalkBabbleTexts = Enumerable.Range(0, 18)
				.Select(i => babble.Child("Talk_" + i, active: i == FirstBabble[lesson]).Add<Text>(t => t.text = "talk " + i).gameObject).ToArray();
			manager.go_BackBabbleButton = babble.Child("BackButton", active: false);
			manager.go_NextBabbleButton = babble.Child("NextButton");
			// lessons 2, 3, 4 and 6 open on a one-page talk, whose button reads OK as ManageTalkBabbles labels it
			manager.tx_NextBabbleButton = manager.go_NextBabbleButton.Text("Text", new[] { 2, 3, 4, 6 }.Contains(lesson) ? "OK!" : "つぎへ");
			manager.go_TalkBabbble = babble;
			manager.go_ShowTalkBabbleButton = canvas.Child("ShowTalkBabbleButton", active: false);
			manager.go_FadePanel = fade;

			// What each button's press calls, as the scene's lists; a mode button holds while pressed (pointer down, then up).
			foreach (var (b, m) in new[] { (ui.go_RailModeButton_L, "RailModeSwitch"), (ui.go_RailModeButton_R, "RailModeSwitch"), (ui.go_ShootModeButton_L, "ShootModeSwitch"), (ui.go_ShootModeButton_R, "ShootModeSwitch") })
				b.OnClick(B.Call(ui, m, true)).OnClick(B.Call(ui, m, false));
			foreach (var b in new[] { ui.go_PauseButton_L, ui.go_PauseButton_R, pause.Child("ContinueButton") })
				b.OnClick(B.Call(ui, "OnPauseButton"));
			B.SettingButtons(ui, ui.im_MuteButton, ui.im_LowBatteryButton, ui.tx_GraphicQualityText, ui.tx_ButtonPosText);
			manager.go_NextBabbleButton.OnClick(B.Call(manager, "OnNextBabbleButton"));
			manager.go_BackBabbleButton.OnClick(B.Call(manager, "OnBackBabbleButton"));
			manager.go_ShowTalkBabbleButton.OnClick(B.Call(manager, "OnShowTalkBabbleButton"));
			// the last talk, at the finish: its next button plays the lesson again, this one ends the tutorial
			manager.array_TalkBabbleTexts[17].Child("FinishButton").OnClick(B.Call(manager, "FinishTutorial"));

			// the 3D counters that follow the camera: one object per digit value (and per heart state)
			B.Obj("Score", null, "Score").Add<ScoreScript>(s =>
			{
				s.list_One = Digits(s.gameObject, "One"); s.list_Ten = Digits(s.gameObject, "Ten");
				s.list_Hundred = Digits(s.gameObject, "Hundred"); s.list_Thousand = Digits(s.gameObject, "Thousand");
			});
			railGenerator.sc_RailCounterScript = B.Obj("RailCounter").Add<RailCounterScript>(r =>
			{
				r.list_One = Digits(r.gameObject, "One"); r.list_Ten = Digits(r.gameObject, "Ten"); r.list_Hundred = Digits(r.gameObject, "Hundred");
				r.mat_number = new Material("Number");
				r.color_Orange = new Color(1f, 0.5f, 0f);
			});
			B.Obj("LifeGage").Add<LifeScript>(l =>
			{
				l.list_Life_1 = Digits(l.gameObject, "Life_1", 3); l.list_Life_2 = Digits(l.gameObject, "Life_2", 3); l.list_Life_3 = Digits(l.gameObject, "Life_3", 3);
			});
		}

		/// Index 0 starts shown (the scripts hide the zero digits and show full hearts), the others hidden.
		static List<GameObject> Digits(GameObject parent, string name, int count = 10) =>
			Enumerable.Range(0, count).Select(i => parent.Child(name + "_" + i, active: i == 0)).ToList();
	}
}
