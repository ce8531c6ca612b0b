/*
 * Plays the tutorial lessons through host commands and checks the tutorial manager, the cart and
 * the rail and shot counters. Begin opens a lesson; Next steps through its babbles, which hold
 * time at 0 until they close. Lay and Shoot wrap the mode buttons around touches, and WaitFor
 * polls in 0.1 s steps so that the assertions run once an event has happened or its time is up.
 * One test replays a full playthrough from a script file and checks that it reaches Title with the
 * tutorial cleared.
 */
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// The tutorial lessons Tutorial_0..7, started by name as the player opens them.
	public class TutorialTests : Session
	{
		TutorialManager Manager => Shell.Find<TutorialManager>();
		CartController_Tutorial Cart => Shell.Find<CartController_Tutorial>();
		GameObject Arrow(int i) => Manager.array_Arrows[i];
		/// <summary>
		/// Checks activeInHierarchy, so a babble text counts as shown only while its babble is open
		/// too.
		/// </summary>
		bool Shown(int talk) => Manager.array_TalkBabbleTexts[talk].activeInHierarchy;

		/// Opens the lesson and waits out the 1 s fade, after which StartTutorial shows its first babble.
		void Begin(int lesson) { Start("Tutorial_" + lesson); host.Wait(1.1f); }
		void Next(int times = 1) { for (int i = 0; i < times; i++) host.Run("click TutorialManager.OnNextBabbleButton"); }

		/// Holds the rail mode button and touches each cell ("x,z x,z ...").
		void Lay(string cells)
		{
			// Each "x,z" cell becomes a "touch x z" command while rail mode is held. Rail mode is
			// released afterwards so that later input is not laid as rail.
			host.Run("click TutorialUIScript.RailModeSwitch true");
			foreach (var c in cells.Split(' ')) host.Run("touch " + c.Replace(',', ' '));
			host.Run("click TutorialUIScript.RailModeSwitch false");
		}

		/// Holds the shoot mode button and a finger on the target.
		void Shoot(float x, float z, float seconds = 1.5f)
		{
			host.Run("click TutorialUIScript.ShootModeSwitch true");
			// Rail mode is released afterwards. Shoot gets 0.5 s in its mode before the finger
			// goes down.
			host.Wait(0.5f);
			// The world point at height 0.5 is projected to the screen position that is held.
			var p = host.ScreenOf(new Vector3(x, 0.5f, z));
			host.Hold(p.x, p.y, seconds);
			host.Run("click TutorialUIScript.ShootModeSwitch false");
		}

		/// <summary>
		/// Returns quietly when time runs out, so the assertion that follows reports the failure.
		/// </summary>
		void WaitFor(System.Func<bool> done, float seconds) { for (float t = 0; t < seconds && !done(); t += 0.1f) host.Wait(0.1f); }

		[Fact]
		public void Lesson1_GuidedRailsStartTheCartAndLeadToTheNextCheckPoint()
		{
			Begin(1);
			// The opening babble holds time at 0 until it is closed.
			Assert.Equal(0f, Time.timeScale);
			Assert.True(Shown(5));
			Next();
			Assert.True(Shown(6) && Manager.go_BackBabbleButton.activeSelf);
			host.Run("click TutorialManager.OnBackBabbleButton");
			Assert.True(Shown(5) && !Manager.go_BackBabbleButton.activeSelf);
			Next(3);
			Assert.False(Manager.go_TalkBabbble.activeSelf);
			Assert.Equal(1f, Time.timeScale);

			// The two-argument Vector3 puts the arrow's x and z into x and y with z set to 0, so
			// only the ground position is compared.
			Assert.Equal(new Vector3(0, 5), new Vector3(Arrow(0).transform.position.x, Arrow(0).transform.position.z));
			// A finger on the rail mode button alone lays nothing.
			host.Run("click TutorialUIScript.RailModeSwitch true");
			var cell = host.ScreenOf(new Vector3(0, 0, 5));
			// A touch on UI with rail mode held must not lay rail, so the count stays at 10.
			host.Hold(cell.x, cell.y, 0.1f, ui: true);
			host.Run("click TutorialUIScript.RailModeSwitch false");
			Assert.Equal(10, Shell.Find<RailCounterScript>().RailCount);
			Lay("0,5 0,6 0,7 0,8 0,9 0,10 0,11");
			Assert.Equal(12f, Arrow(0).transform.position.z);   // the arrow walks ahead, lifted over the rail item
			Assert.InRange(Arrow(0).transform.position.y, 1.15f, 1.45f);
			Assert.Equal(1.5f, Cart.transform.position.x);   // still waiting at check point 1
			// The ten rails run from z 5 to 14: seven leave 3, and the last three bring the count
			// to 0.
			Lay("0,12 0,13 0,14");
			Assert.False(Arrow(0).activeSelf);
			Assert.Equal(0, Shell.Find<RailCounterScript>().RailCount);
			host.Wait(1f);
			Assert.True(Cart.transform.position.x < 1.2f);   // the last rail started the cart

			// The cart picks up more rails on the way, for 30 in all.
			WaitFor(() => Shell.Find<RailCounterScript>().RailCount > 0, 10);
			Assert.Equal(30, Shell.Find<RailCounterScript>().RailCount);
			Lay("0,15 1,15 1,16");
			WaitFor(() => Time.timeScale == 0, 5);
			Assert.True(Shown(8));
			Assert.True(Arrow(0).activeSelf);
			Assert.Equal(new Vector3(1, 18), new Vector3(Arrow(0).transform.position.x, Arrow(0).transform.position.z));
		}

		[Fact]
		public void Lesson0_ShootingTheThreePropsOpensCheckPoint2()
		{
			Begin(0);
			// In lesson 0 shooting is turned off until the props are reached.
			Assert.True(Shown(0) && Shell.Find<BulletGenerator_Tutorial>().SHOOT_MODE_CONTROLL);
			Next(2);
			Lay("0,1 -1,1 -2,1 -2,2 -2,3 -1,3 0,3 1,3 2,3 2,4 2,5 1,5");
			WaitFor(() => Time.timeScale == 0, 15);
			Assert.True(Shown(2));
			// At the stop, rail laying is turned off until the three props are shot.
			Assert.True(Shell.Find<RailGenerator_Tutorial>().RAIL_MODE_CONTROLL);
			Assert.Equal(10, Shell.Find<RailCounterScript>().RailCount);   // picked up on the way
			Assert.True(new[] { 1, 2, 3 }.All(i => Arrow(i).activeSelf));
			Next(3);
			Shoot(2, 7);
			Shoot(1, 8);
			Assert.False(Arrow(1).activeSelf || Arrow(2).activeSelf);
			Assert.False(Shown(5));
			// Only the third prop shot opens babble 5, the assist rails and the next arrow, and
			// stops time again.
			Shoot(-1, 7);
			Assert.True(Shown(5) && Manager.assistRails_2.activeSelf && Arrow(0).activeSelf);
			Assert.False(Shell.Find<RailGenerator_Tutorial>().RAIL_MODE_CONTROLL);
			Assert.Equal(0f, Time.timeScale);
		}

		[Fact]
		public void Lesson4_ShootingTheRabbitHidesItsArrow_RammingItCostsOneLife()
		{
			Begin(4);
			Assert.True(Arrow(4).activeSelf);
			Next();
			Lay("-1,26 -1,27 -1,28");
			// The rabbit at (-1, 29) is shot from the end of three rails.
			Shoot(-1, 29, 1.8f);
			Assert.False(Arrow(4).activeSelf);
			Assert.False(GameObject.FindWithTag("Enemy_Rabbit"));

			// The lesson starts again and is laid straight through the rabbit this time.
			Begin(4);
			Next();
			Lay("-1,26 -1,27 -1,28 -1,29 -1,30 -1,31");
			WaitFor(() => Cart.CheckPlayerLife() < 6, 8);
			Assert.Equal(5, Cart.CheckPlayerLife());
			// After the hit the cart blinks on the Dead layer, and after 2.2 s it is back on
			// Player.
			Assert.Equal(LayerMask.NameToLayer("Dead"), Cart.gameObject.layer);   // blinking
			host.Wait(2.2f);
			Assert.Equal(LayerMask.NameToLayer("Player"), Cart.gameObject.layer);
		}

		[Fact]
		public void Lesson5_TheOrbLeavesTheInvisibleItem_ThatMakesTheCartUntouchable()
		{
			Begin(5);
			Next(2);
			// The rails lead over the invisible item, which the arrow marks.
			Lay("0,35 0,36 0,37 0,38 0,39 0,40 1,40 2,40");
			WaitFor(() => !Arrow(0).activeSelf, 4);
			host.Wait(0.1f);
			Assert.Equal(LayerMask.NameToLayer("Dead"), Cart.gameObject.layer);
			Assert.True(GameObject.Find("Prtcl_Invisible").GetComponent<ParticleSystem>().isPlaying);
			Assert.NotNull(GameObject.Find("HPbar_Invisible"));
			host.Wait(5.6f);   // 34 blinks of 0.15 s, each a whole number of frames
			Assert.Equal(LayerMask.NameToLayer("Player"), Cart.gameObject.layer);
			// The end of the item is marked by the DisableItem sound.
			Assert.Contains("DisableItem", AudioManager.instance.source_SE.oneShots);

			// Running off the rails while untouchable ends the item with the death, so a revived cart can be hurt.
			Begin(5);
			Next(2);
			Lay("0,35 0,36");
			WaitFor(() => GameObject.Find("HPbar_Invisible"), 4);
			float picked = Time.time;
			WaitFor(() => Cart.CheckPlayerLife() == 0, 4);
			// The death happens before the item's time is up.
			Assert.InRange(Time.time - picked, 0f, 4f);   // within the item's 5.1 s
			host.Wait(0.2f);
			Assert.Null(GameObject.Find("HPbar_Invisible"));
			Cart.Revive();
			// Reads the cart's private onInvisible field, which Revive must clear.
			Assert.False(MainSession.Field<bool>(Cart, "onInvisible"));
		}

		[Fact]
		public void DeathAfterACheckPointReloadsTheLessonOfItsLoadPoint()
		{
			Begin(2);
			Next();
			Lay("1,17 1,18 1,19 0,19 -1,19 -2,19 -2,20 -2,21 -2,22");
			WaitFor(() => Time.timeScale == 0, 10);
			// The babble shown at the stop shows which check point was reached.
			Assert.True(Shown(9));   // check point 4: load point 3
			Next();
			WaitFor(() => Cart.CheckPlayerLife() == 0, 5);   // runs off the last rail
			Assert.True(Manager.go_FadePanel.activeSelf);
			host.Wait(1.6f);
			// After the 1.6 s fade the lesson of that check point's load point is loaded.
			Assert.Equal("Tutorial_3", Application.loadedLevelName);
		}

		[Fact]
		public void RammingAPropKills_AndTheLessonStartsAgain()
		{
			Begin(3);
			Next();
			Lay("-2,23 -2,24");
			WaitFor(() => Cart.CheckPlayerLife() == 0, 5);
			// The prop is still standing after the ram, so the collision kills the cart.
			Assert.True(GameObject.FindWithTag("Props"));   // the tree stands
			host.Wait(1.6f);
			// Skips the first log line, the lesson's own start, so a second load of Tutorial_3
			// must follow the death.
			Assert.Contains("[scene] Tutorial_3 loaded", host.log.Skip(1));
		}

		[Fact]
		public void TheWholeTutorial_HasRailsEnoughInOneGo_AndItsFinishSetsItClearedAndReturnsToTitle()
		{
			Start("Tutorial_0");
			// Blank lines and lines starting with # in the script are skipped.
			foreach (var line in File.ReadLines("TutorialPlaythrough.txt").Where(l => l.Length > 0 && !l.StartsWith("#")))
			{
				if (line == "click TutorialManager.FinishTutorial") Assert.True(Shown(17));
				host.Run(line);
			}
			// Only two scene loads, so the playthrough never died and reloaded a lesson.
			Assert.Equal(new[] { "[scene] Tutorial_0 loaded", "[scene] Title loaded" }, host.log.Where(l => l.StartsWith("[scene]")));
			Assert.DoesNotContain(host.log, l => l.StartsWith("cannot press"));
			// Finishing the tutorial directly sets isClearTutorial to 1.
			Assert.Equal(1, GameManager.instance.isClearTutorial);
		}

		[Fact]
		public void PauseStopsTimeUntilTheCountdownEnds_AndItsSettingsAreKept()
		{
			Begin(1);
			Next(3);
			host.Run("click TutorialUIScript.OnPauseButton");
			Assert.Equal(0f, Time.timeScale);
			Assert.True(GameObject.Find("PausePanel") && !GameObject.Find("RailModeButton_L"));
			// All four settings are toggled while the game is paused.
			foreach (var s in new[] { "MuteSetting", "LowBatterySetting", "GraphicQualitySetting", "ChangeButtonPos" })
				host.Run("click TutorialUIScript." + s);
			Assert.True(AudioManager.instance.source_BGM.mute && GameObject.Find("MuteIcon").GetComponent<Image>().enabled);
			Assert.Equal(LightShadows.None, GameObject.Find("Directional Light").GetComponent<Light>().shadows);
			Assert.Equal(1024, Screen.height);
			Assert.Equal("ふつう", GameObject.Find("GraphicQuality").GetComponent<Text>().text);
			Assert.Equal("みぎ", GameObject.Find("ButtonPosition").GetComponent<Text>().text);
			// Quality is switched back, so GraphicQuality is left out of the saved values checked
			// below.
			host.Run("click TutorialUIScript.GraphicQualitySetting");
			Assert.Equal(1280, Screen.height);

			host.Run("click TutorialUIScript.OnPauseButton");
			// Resuming runs a countdown of about 3 s: time is still 0 at 2.9 s and 1 at 3.1 s.
			host.Wait(2.9f);
			Assert.Equal(0f, Time.timeScale);
			host.Wait(0.2f);
			Assert.Equal(1f, Time.timeScale);
			Assert.True(GameObject.Find("RailModeButton_R") && !GameObject.Find("RailModeButton_L"));   // the side chosen while paused
			Assert.True(Manager.go_ShowTalkBabbleButton.activeSelf);
			Assert.Equal("MuteState=1 lowBatteryState=1 ButtonPosition=1",
				string.Join(" ", new[] { "MuteState", "lowBatteryState", "ButtonPosition" }.Select(k => k + "=" + PlayerPrefs.GetInt(k))));
		}

		[Fact]
		public void RailAndShootModeExcludeEachOther_AFingerOnAButtonFiresNothing()
		{
			Begin(1);
			Next(3);
			// With rail mode held, shoot mode cannot switch on.
			host.Run("click TutorialUIScript.RailModeSwitch true");
			host.Run("click TutorialUIScript.ShootModeSwitch true");
			Assert.False(Shell.Find<BulletGenerator_Tutorial>().SHOOT_MODE);
			host.Run("click TutorialUIScript.RailModeSwitch false");
			host.Run("click TutorialUIScript.ShootModeSwitch true");
			// A lone finger on a button fires nothing; a mouse click on a device without touch fires.
			host.Wait(0.5f);
			var pool = Shell.Find<BulletGenerator_Tutorial>().list_TutorialBulletScript;
			// A touch on UI fires nothing, while a mouse click at the same point takes one bullet
			// from the pool.
			host.Tap(360, 900, ui: true);
			Assert.DoesNotContain(pool, b => b.gameObject.activeSelf);
			host.Tap(360, 900, mouse: true);
			Assert.Single(pool, b => b.gameObject.activeSelf);
			host.Run("click TutorialUIScript.RailModeSwitch true");
			// With shoot mode on, rail mode cannot switch on, so the touch lays nothing and the
			// count stays at 10.
			Assert.False(Shell.Find<RailGenerator_Tutorial>().RAIL_MODE);
			host.Run("touch 0 5");
			Assert.Equal(10, Shell.Find<RailCounterScript>().RailCount);
		}
	}
}
