using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// The boss battle in the Main scene (issue 10). The boss is started by the call MapGenerator makes
	/// on the sky stage (BossController.Init), with the cart held where it stands
	/// (CartController.TutorialMovement) so that no rails are needed while it fights.
	public class BossTests : Session
	{
		BossController boss;
		CartController cart;

		void Battle(params string[] prefs)
		{
			Directory.CreateDirectory(dataDir);
			File.WriteAllLines(Path.Combine(dataDir, "playerprefs.txt"), prefs);
			Start("Main");
			host.Run("click CartController.TutorialMovement true");
			host.Run("click BossController.Init");
			boss = Shell.Find<BossController>();
			cart = Shell.Find<CartController>();
		}

		/// The boss's next action now, its dice rolled (Random reseeded) to give the one named.
		void Act(string action)
		{
			int k = Array.IndexOf(new[] { "attack", "missile", "summon", "pillar", "special" }, action), seed = 0;
			do UnityEngine.Random.InitState(++seed); while (UnityEngine.Random.Range(0, 5) != k);
			UnityEngine.Random.InitState(seed);
			typeof(BossController).GetMethod("SetNextAction", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(boss, null);
		}

		static T[] Live<T>() where T : Component =>
			Engine.All().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).Where(c => c != null).ToArray();
		static HPbarScript Bar(string name) => Live<HPbarScript>().SingleOrDefault(b => b.name == name);
		float BossBar => Bar("HPbar_Boss").nowHP;
		int Life => cart.CheckPlayerLife();
		static int Booms => AudioManager.instance.source_SE.oneShots.Count(se => se == "Destroyed");

		[Fact]
		public void Battle_MusicApproachAttacksAndDamageFromBulletsAndBombs()
		{
			// Character 3 adds a bomb level: level 2 deals 35 and blasts wide enough to reach the charge.
			Battle("Character_3=1", "UsingCharacterNumber=3");
			var music = AudioManager.instance.source_BGM;
			Assert.True(boss.gameObject.activeSelf);
			Assert.False(boss.GetComponent<Collider>().enabled);
			Assert.Equal(cart.transform.position.z - 8f, boss.transform.position.z, 1);
			Assert.True(music.volume < 0.9f);
			host.Wait(4);
			Assert.Equal(("BossBalloon", true), (music.clip.name, music.isPlaying));
			host.Wait(7.1f);
			// 11 s on: the main music is back, the boss can be hit and shows its bar.
			Assert.Equal(("MainBGM", true, 0.9f), (music.clip.name, music.isPlaying, music.volume));
			Assert.True(boss.GetComponent<Collider>().enabled);
			Assert.Equal(1000f, BossBar);

			// The charge brings it close when the bomb goes off.
			Act("attack");
			Shell.Find<BombScript>().SetPlayerBomb();
			host.Wait(1.1f);
			Assert.Equal(965f, BossBar);

			Act("pillar");
			var pillar = Live<PropScript>().Single(p => p.name.StartsWith("pf_StonePillar"));
			host.Wait(1);
			Vector3 at = pillar.transform.position;
			Assert.Equal(0.046f, at.y, 3);
			Assert.Equal(2, Shell.Find<MapGenerator>().GetMapListNum(Mathf.RoundToInt(at.z), Mathf.RoundToInt(at.x)));

			// Both missiles are shot down before they reach the cart; the shots behind them hit the boss.
			int life = Life, downed = Booms;
			Act("missile");
			host.Run("click UIScript.SwitchMode");
			host.Hold(360, 1100, 2.5f);
			Assert.Empty(Live<BossBulletScript>());
			Assert.Equal(downed + 2, Booms);
			Assert.Equal(life, Life);
			Assert.True(BossBar < 965f);

			// The charged shot grows for 3 s, then flies at the cart.
			Act("special");
			var shot = Live<BossSpecialWeaponScript>().Single();
			host.Wait(2.9f);
			Assert.False(shot.GetComponent<Collider>().enabled);
			host.Wait(2);
			Assert.True(shot.transform.position.z < cart.transform.position.z + 1f);
			Assert.Equal(life - 1, Life);
		}

		/// With the bomb at its last level, character 3's extra level keeps the last level's 80.
		[Fact]
		public void Battle_BombAtItsLastLevel_WithCharacter3_DealsTheMostDamage()
		{
			// The weapon levels are read on the title, so the run starts there.
			Directory.CreateDirectory(dataDir);
			File.WriteAllLines(Path.Combine(dataDir, "playerprefs.txt"), new[] { "Character_3=1", "UsingCharacterNumber=3", "Item_Bomb_Level=5" });
			Start("Title");
			host.Run("click TitleUIScript.OnStartButton");
			host.Wait(2);
			host.Run("click CartController.TutorialMovement true");
			host.Run("click BossController.Init");
			boss = Shell.Find<BossController>();
			host.Wait(11.1f);
			Act("attack");
			Shell.Find<BombScript>().SetPlayerBomb();
			host.Wait(1.1f);
			Assert.Equal(920f, BossBar);
		}

		[Fact]
		public void Win_BossDiesMovesOffAndTheClearWindowShows()
		{
			Battle();
			host.Wait(11.1f);
			// The cart moves on again until the boss dies.
			host.Run("click CartController.TutorialMovement false");
			host.Wait(0.5f);
			host.Run("click BossController.Damaged 1000");
			float z = cart.transform.position.z;
			Assert.Equal(0f, BossBar);
			Assert.Equal(LayerMask.NameToLayer("Dead"), cart.gameObject.layer);
			Assert.True(boss.prtcl_BossExplosion.isPlaying);
			Assert.False(Shell.Find<UIScript>().go_ShootModeButton_L.activeSelf);
			// 2.2 s of blasts, then the 10 s death move to 15 ahead of the cart, which has not moved since.
			float killed = Time.time;
			for (int i = 0; i < 150 && cart.enabled; i++) host.Wait(0.1f);
			Assert.InRange(Time.time - killed, 12.2f, 13.5f);
			Assert.Equal(z, cart.transform.position.z);
			Assert.Equal(z + 15f, boss.transform.position.z, 1);
			Assert.False(cart.enabled);
			var stage = GameObject.Find("StageName").GetComponent<Text>();
			Assert.Equal("Clear!", stage.text);
			Assert.Equal("TitleBGM", AudioManager.instance.source_BGM.clip.name);
			host.Wait(2);
			Assert.True(Shell.Find<UIScript>().go_GameClearBonusWindow.activeSelf);
			Assert.EndsWith("はついにボスを倒した！！", Field<string>(Shell.Find<UIScript>(), "deathReason"));
		}

		[Fact]
		public void Death_InTheBattle_IsABossDeathAndSavesTheBossLife()
		{
			Battle();
			host.Wait(11.1f);
			Act("attack");
			host.Run("click UIScript.SwitchMode");
			host.Hold(360, 1100, 1);
			Assert.True(BossBar < 1000f);
			// At one life point the next hit finishes the cart; missiles are on their way.
			host.Run("click UIScript.SwitchMode");
			host.Run("click CartController.UpdatePlayerLife -5");
			Act("missile");
			for (int i = 0; i < 50 && cart.enabled; i++) host.Wait(0.1f);
			Assert.False(cart.enabled);
			Assert.Equal(BossBar, GameManager.instance.BossHp);
			Assert.EndsWith("はボスにやられてしまった！", Field<string>(Shell.Find<UIScript>(), "deathReason"));
		}

		/// MapGenerator starts the boss on the sky stage, the sixth, and on no stage before it: each
		/// stage is the bridge the map lays when the cart nears the stage's end, then the gate's
		/// GenerateNextStage.
		[Fact]
		public void Stages_StartTheBossOnTheSkyStageOnly()
		{
			Start("Main");
			var map = Shell.Find<MapGenerator>();
			boss = Shell.Find<BossController>();
			var bridge = typeof(MapGenerator).GetMethod("CreateBridge", BindingFlags.NonPublic | BindingFlags.Instance);
			for (int i = 0; i < 15; i++)
			{
				Assert.False(boss.gameObject.activeSelf);
				bridge.Invoke(map, null);
				map.GenerateNextStage();
			}
			Assert.Equal("Sky", Field<string>(map, "stageName"));
			Assert.True(boss.gameObject.activeSelf);
			Assert.Equal(10, boss.list_Pillar.Count);
		}

		static T Field<T>(object o, string name) =>
			(T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
	}
}
