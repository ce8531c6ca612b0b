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
	}
}
