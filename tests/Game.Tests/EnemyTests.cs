using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// The enemies in the Main scene: the stage's spawns and the pool, each kind's attack, damage and
	/// death (issue 8).
	public class EnemyTests : MainSession
	{
		/// Main with the cart held where the first rails end (z -0.4), alive with its 6 lives.
		Shell Halted()
		{
			Main();
			host.Wait(2.9f);
			host.Run("click CartController.TutorialMovement true");
			return host;
		}
		/// Main with the cart ridden on past z 9 and held there, the stage's enemies gone.
		Shell RiddenOn()
		{
			Main();
			new Driver(host).Ride(30, () => Cart.transform.position.z > 9f);
			host.Run("click CartController.TutorialMovement true");
			host.Click("EnemyGenerator.DestroyAllEnemies");
			return host;
		}
		/// Lays out a lane of open cells (1) on the map, with the cells around it closed (0).
		static void Lane(params (int x, int z)[] open)
		{
			var map = Shell.Find<MapGenerator>();
			foreach (var (x, z) in open)
				for (int dx = -1; dx <= 1; dx++)
					for (int dz = -1; dz <= 1; dz++)
						if (!open.Contains((x + dx, z + dz))) map.SetMapListNum(z + dz, x + dx, 0);
			foreach (var (x, z) in open) map.SetMapListNum(z, x, 1);
		}
		static int[] Cells(params (int x, int z)[] cells) => cells.Select(c => Shell.Find<MapGenerator>().GetMapListNum(c.z, c.x)).ToArray();
		void Spawn(string kind, string at) => host.Run($"click EnemyGenerator.Spawn {kind} {at}");
		static bool Shown(Type t) => Engine.All().Any(g => g.activeInHierarchy && g.GetComponent(t) != null);
		static ParticleSystem Particle(string name) => GameObject.Find(name).GetComponent<ParticleSystem>();
		static List<string> Triggers<T>() where T : Component => Shell.Find<T>().GetComponent<Animator>().triggers;

		[Fact]
		public void Stage_SpawnsItsKinds_PoolRevivesUpToThreeOfAKind_DestroyAllHidesThem()
		{
			Main();
			// The first rows of the grass stage bring a rabbit; its timer brings a ghost 12 ahead.
			Assert.Single(Live<Enemy_RabbitScript>());
			while (Live<Enemy_GoastScript>().Count == 0 && Time.time < 12f) host.Frames(1);
			var ghost = Assert.Single(Live<Enemy_GoastScript>());
			Assert.Equal(Cart.transform.position.z + 12f, ghost.transform.position.z, 1);
			Assert.InRange(ghost.transform.position.x, -2.5f, 2.5f);

			for (int i = 0; i < 3; i++) Spawn("Ghost", "0,0,6");
			Spawn("Goast", "0,0,6");
			Assert.Equal(3, Live<Enemy_GoastScript>().Count);
			host.Click("EnemyGenerator.DestroyAllEnemies");
			Assert.Empty(Live<Enemy_GoastScript>().Concat(Live<Enemy_RabbitScript>()));
			Spawn("Snowman", "1,0,3");
			Assert.Equal("Enemy_Snowman(Clone)", Assert.Single(Live<Enemy_RabbitScript>()).name);
		}

		[Fact]
		public void EachKind_ReachesItsAttack_AndTheShotsHurtTheCart()
		{
			Halted();
			Spawn("Ghost", "0,0,4");
			Spawn("Cannon", "1,0,3");
			Spawn("FlameDragon", "-3,0,-0.4");
			Spawn("Priest", "-1,0,5");
			Spawn("Rafflesia", "-2,0,4");
			Spawn("Bombman", "1,0,1");
			Spawn("Shellfish", "2,0,2");
			var shots = new[] { typeof(EnemyBulletScript), typeof(CannonBulletScript), typeof(FireballScript), typeof(LightBallScript), typeof(RafflesiaPoisonScript) };
			var seen = new HashSet<Type>();
			bool blast = false;
			float ghostShotZ = 9f;
			for (int i = 0; i < 300; i++)
			{
				host.Frames(1);
				seen.UnionWith(shots.Where(Shown));
				blast |= Particle("Prtcl_EnemyBomb").isPlaying;
				foreach (var b in Live<EnemyBulletScript>().Where(b => b.GetComponent<EnemyBulletScript>().shoot))
					ghostShotZ = Mathf.Min(ghostShotZ, b.transform.position.z);
			}
			Assert.Equal(shots.Length, seen.Count);
			// The ghost stops 3 ahead of the cart (z 2.6); its fired shot flies at the cart (or past it
			// while the cart blinks after another hit).
			Assert.True(ghostShotZ < 0f);
			Assert.True(blast);
			Assert.Equal("Defend_t", Triggers<Enemy_ShellfishScript>()[0]);
			Assert.InRange(Cart.CheckPlayerLife(), 1, 5);
			Assert.True(Particle("Prtcl_DamagePlayer").emitted >= 20);
		}

		[Theory]
		[InlineData(null, 5)]
		[InlineData("EnableInvisible", 6)]
		[InlineData("EnableBarrier", 6)]
		public void Scarecrow_ItsAttackSwingsIntoTheCartRidingBy_CostsALifeUnlessInvisibleOrShielded(string guard, int life)
		{
			Main();
			if (guard != null) host.Run("click CartController." + guard);
			Spawn("Scarecrow", "1,0,-1.5");
			host.Wait(1.6f);
			Assert.Equal("Attack_t", Assert.Single(Triggers<Enemy_ScarecrowScript>()));
			Assert.Equal(life, Cart.CheckPlayerLife());
		}

		/// A cannon shot that hit a stone drops away; shot again from the pool, it flies level.
		[Fact]
		public void CannonShot_FallenAfterAProp_FliesLevelWhenShotAgain()
		{
			Halted();
			host.Run("click PropGenerator.Spawn Stone -2,0.05,3 2");
			var from = new Vector3(-2f, 0.4f, 5f);
			var shots = Shell.Find<EnemyBulletGenerator>();
			shots.SpawnCannonBullet(from, Quaternion.Euler(0f, 180f, 0f));
			var shot = Assert.Single(Live<CannonBulletScript>());
			host.Wait(1f);
			Assert.True(shot.transform.position.y < 0f);
			host.Wait(4.1f);
			Assert.Empty(Live<CannonBulletScript>());
			shots.SpawnCannonBullet(from, Quaternion.Euler(0f, 180f, 0f));
			Assert.Same(shot, Assert.Single(Live<CannonBulletScript>()));
			host.Wait(0.2f);
			Assert.Equal((0.4f, 4.2f), (MathF.Round(shot.transform.position.y, 3), MathF.Round(shot.transform.position.z, 3)));
		}

		[Fact]
		public void Shots_ShowTheHpBar_AKillPlaysTheDeath_AnEnemyReachingTheCartTakesALife()
		{
			Halted();
			Spawn("Ghost", "0,0,5");
			host.Click("UIScript.SwitchMode");
			HPbarScript bar = null;
			for (int i = 0; i < 10 && Live<Enemy_GoastScript>().Count > 0; i++)
			{
				host.Run("touch 0 5 0.6");
				host.Wait(0.5f);
				if (bar != null) continue;
				bar = Live<HPbarScript>().FirstOrDefault(g => g.name == "HPbar_Enemy")?.GetComponent<HPbarScript>();
				if (bar == null) continue;
				// The first hit shows the ghost's bar over it: 7 lives, less what the shot took.
				Assert.Equal(7f, bar.maxHP);
				Assert.InRange(bar.nowHP, 1f, 6f);
				Assert.Equal(Shell.Find<Enemy_GoastScript>().transform.position + new Vector3(0, 0.5f, 0), bar.transform.position);
			}
			Assert.Empty(Live<Enemy_GoastScript>());
			Assert.False(bar);
			Assert.Equal(new[] { 40, 30 }, new[] { Particle("Prtcl_Death").emitted, Particle("Prtcl_Death_Main").emitted });
			Assert.Contains("Destroyed", AudioManager.instance.source_SE.oneShots);
			Assert.Equal(6, Cart.CheckPlayerLife());

			Spawn("Penguin", "1,0,3");
			host.Wait(3.5f);
			Assert.Equal(5, Cart.CheckPlayerLife());
			Assert.Equal(20, Particle("Prtcl_DamagePlayer").emitted);
			Assert.Equal(0.1f, Field<float>(Camera.main.GetComponent<CameraController>(), "shakeWidth"));
		}

		[Fact]
		public void Walkers_StepACellAndKeepTheMap_OneShotKillShowsNoBar_DefenceAddsALife_PassedOnesGo()
		{
			Halted();
			var map = Shell.Find<MapGenerator>();
			host.Click("EnemyGenerator.DestroyAllEnemies");
			Spawn("Rabbit", "1,0,3");
			host.Wait(1f);
			// Below is no path (the row before the map's first), left neither: it hops right.
			Assert.True(At(Assert.Single(Live<Enemy_RabbitScript>()), 2, 3));
			Assert.Equal(new[] { 1, 3 }, new[] { map.GetMapListNum(3, 1), map.GetMapListNum(3, 2) });
			Shell.Find<Enemy_RabbitScript>().Damaged(99);
			Assert.Empty(Live<Enemy_RabbitScript>().Concat(Live<HPbarScript>()));
			Assert.Equal(40, Particle("Prtcl_Death").emitted);
			Assert.Equal(1, map.GetMapListNum(3, 2));

			Spawn("Shellfish", "2,0,2");
			host.Wait(0.6f);
			Shell.Find<Enemy_ShellfishScript>().Damaged(5);
			Assert.Equal(new[] { 15f, 20f }, new[] { Shell.Find<HPbarScript>().nowHP, Shell.Find<HPbarScript>().maxHP });

			Spawn("Seagull", "0,0,-3");
			host.Wait(3.1f);
			Assert.Empty(Live<Enemy_SeagullScript>());
			Assert.Equal(40, Particle("Prtcl_Death").emitted);
		}

		/// A walker that takes a step frees the cell it took when it goes: killed in the middle of its
		/// step, killed as its next check comes, or gone off with its blast.
		[Fact]
		public void Walkers_GoneInTheMiddleOfAStepOrByTheirBlast_LeaveTheirCellsOpen()
		{
			Halted();
			host.Click("EnemyGenerator.DestroyAllEnemies");
			// Shut in between two cells, a shellfish far from the cart crawls down one; killed as the
			// step begins, it frees the cell it took.
			Lane((-2, 8), (-2, 7));
			Spawn("Shellfish", "-2,0,8");
			host.Wait(0.3f);
			Shell.Find<Enemy_ShellfishScript>().Damaged(99);
			Assert.Equal(new[] { 1, 1 }, Cells((-2, 8), (-2, 7)));
			host.Wait(1.2f);
			Assert.Empty(Live<Enemy_ShellfishScript>());

			Lane((2, 8), (2, 7));
			Spawn("Shellfish", "2,0,8");
			host.Wait(1.5f);
			Shell.Find<Enemy_ShellfishScript>().Damaged(99);
			// Its check 2 s after the first comes while it sinks away: it makes no step.
			host.Wait(1.2f);
			Assert.Empty(Live<Enemy_ShellfishScript>());
			Assert.Equal(new[] { 1, 1 }, Cells((2, 8), (2, 7)));

			// A bombman steps down its lane to the cart and blows up in its last cell.
			int x = Mathf.RoundToInt(Cart.transform.position.x);
			Lane((x, 4), (x, 3), (x, 2));
			Spawn("Bombman", $"{x},0,4");
			host.Wait(3.5f);
			Assert.Empty(Live<Enemy_BombmanScript>());
			Assert.True(Particle("Prtcl_EnemyBomb").isPlaying);
			Assert.Equal(new[] { 1, 1, 1 }, Cells((x, 4), (x, 3), (x, 2)));
		}

		/// An enemy the cart has left behind goes, and takes no step on its way: its lane stays open.
		[Theory]
		[InlineData("Rafflesia")]
		[InlineData("Scarecrow")]
		public void Walkers_LeftBehind_GoWithoutTakingACell(string kind)
		{
			RiddenOn();
			int x = Mathf.RoundToInt(Cart.transform.position.x), z = Mathf.FloorToInt(Cart.transform.position.z) - (kind == "Rafflesia" ? 3 : 4);
			var lane = new[] { (x, z - 1), (x, z), (x, z + 1) };
			Lane(lane);
			Spawn(kind, $"{x},0,{z}");
			// The rafflesia, 3.3 behind the held cart, goes at its first check; the scarecrow, stepping
			// up and down its lane after the cart, as the cart rides on.
			if (kind == "Rafflesia") host.Wait(2.1f);
			else
			{
				host.Run("click CartController.TutorialMovement false");
				new Driver(host).Ride(10, () => Live<Enemy_ScarecrowScript>().Count == 0);
			}
			Assert.Empty(Live<Enemy_RafflesiaScript>().Concat(Live<Enemy_ScarecrowScript>()));
			Assert.Equal(new[] { 1, 1, 1 }, Cells(lane));
		}

		[Fact]
		public void RollingStone_RollsOnInItsDeadEnd_AndALeftBehindOneRollsNoMore()
		{
			RiddenOn();
			int x = Mathf.RoundToInt(Cart.transform.position.x), z = Mathf.FloorToInt(Cart.transform.position.z) + 3;
			// Up and down its lane twice, then at the top, its dead end, the only way is down again.
			Lane((x, z), (x, z + 1), (x, z + 2));
			Spawn("RollingStone", $"{x},0,{z}");
			var stone = Shell.Find<Enemy_RollingStoneScript>().transform;
			float top = 0f;
			for (int i = 0; i < 355; i++) { host.Frames(1); top = Mathf.Max(top, stone.position.z); }
			Assert.Equal(z + 2f, top, 1);
			Assert.InRange(stone.position.z, z + 0.5f, z + 1.5f);

			// Another, rolling down its lane away from the cart, is left 5 behind at the end: it goes.
			z -= 6;
			Lane((x, z), (x, z - 1), (x, z - 2), (x, z - 3));
			Spawn("RollingStone", $"{x},0,{z}");
			var left = Live<Enemy_RollingStoneScript>().Single(g => g != stone.gameObject);
			host.Wait(3.1f);
			Assert.False(left.activeSelf);
			// Brought back in a closed cell, it stays there.
			Lane((x - 1, z + 4));
			Spawn("RollingStone", $"{x - 1},0,{z + 4}");
			Assert.True(left.activeSelf);
			host.Wait(1f);
			Assert.True(At(left, x - 1, z + 4));
		}
	}
}
