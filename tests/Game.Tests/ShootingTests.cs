using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// Shooting in the Main scene (issue 7): taps fire the chosen gun, the guns and item guns, the hits.
	public class ShootingTests : MainSession
	{
		static readonly Vector2 Ahead = new Vector2(360, 900);
		static BulletCounterScript Counter => Shell.Find<BulletCounterScript>();
		static float Power(BulletScript b) => Field<float>(b, "bulletPower");
		static float Hp(Component c) => Field<float>(c, c is BonusCoinBagScript ? "coinBagHP" : "lifePoint");
		static HashSet<BulletScript> Flying() => Live<BulletScript>().Select(g => g.GetComponent<BulletScript>()).ToHashSet();

		/// Keeps the cart where it is (as the tutorial does) and switches to shoot mode.
		void Ready()
		{
			host.Run("click CartController.TutorialMovement true");
			host.Run("click UIScript.SwitchMode");
		}

		/// Starts Main through the title, which loads the saved gun levels.
		void FromTitle(params string[] prefs)
		{
			Directory.CreateDirectory(dataDir);
			File.WriteAllLines(Path.Combine(dataDir, "playerprefs.txt"), prefs.Append("isClearTutorial=2"));
			Start("Title");
			host.Click("TitleUIScript.OnStartButton");
			host.Wait(2f);
			Assert.Equal("Main", Application.loadedLevelName);
			host.Wait(1.1f);   // the opening fade, then the mode buttons show
			Ready();
		}

		/// Holds a finger there for that long (0: a tap) and gives each bullet fired with its time.
		List<(BulletScript b, float t)> Fire(Vector2 at, float seconds)
		{
			var shots = new List<(BulletScript, float)>();
			var was = Flying();
			void Step()
			{
				host.Frames(1);
				var now = Flying();
				shots.AddRange(now.Where(b => !was.Contains(b)).Select(b => (b, Time.time)));
				was = now;
			}
			float end = Time.time + seconds;
			Input.Press(at);
			do Step(); while (Time.time < end - 0.001f);
			Input.Release();
			Step();
			return shots;
		}

		[Fact]
		public void Tap_InShootMode_FiresTowardThePoint_BulletFallsAndReturnsToThePool_ButtonTapFiresNothing_MouseClickFires()
		{
			Main();
			host.Run("click CartController.TutorialMovement true");
			host.Tap(600, 900);
			Assert.Empty(Flying());
			host.Run("click UIScript.SwitchMode");
			host.Tap(600, 900, ui: true);
			Assert.Empty(Flying());

			var b = Assert.Single(Fire(new Vector2(600, 900), 0)).b;
			Transform chara = GameObject.FindWithTag("Character").transform;
			Vector3 aim = Camera.main.ScreenToWorldPoint(new Vector3(600, 990, 8)) - chara.position;
			aim.y = 0;
			Assert.True(aim.x > 1f && Vector3.Dot(aim.normalized, b.transform.forward) > Mathf.Cos(7.5f * Mathf.Deg2Rad));
			Assert.Same(b, Shell.Find<BulletGenerator>().list_Bullet.First());
			Assert.True(Counter.list_Gun[0].activeSelf && Counter.number_Infinity.activeSelf);
			// Past its range (4.9 at Gun_1's level 5) it drops on the UsedBullet layer, and a second later is pooled.
			host.Wait(0.8f);
			Assert.Equal(LayerMask.NameToLayer("UsedBullet"), b.gameObject.layer);
			Assert.True(b.gameObject.activeSelf);
			host.Wait(1.1f);
			Assert.False(b.gameObject.activeSelf);
			// A mouse click on a device without touch fires as a tap does.
			host.Tap(600, 900, mouse: true);
			Assert.Single(Flying());
		}

		[Theory]
		[InlineData(0, 3, 1.7f, 4.7f, 0.19f)]
		[InlineData(1, 2, 4f, 5.65f, 0.48f)]
		[InlineData(2, 4, 2.05f, 4.7f, 0.355f)]
		[InlineData(3, 2, 2.35f, 5.15f, 0.285f)]
		public void Guns_FireThePowerRangeIntervalAndCountOfTheirLevel(int gun, int level, float power, float range, float interval)
		{
			FromTitle($"Gun_{gun + 1}_Level={level}", $"UsingGunNumber={gun}");
			Assert.True(Cart.list_Gun[gun].activeSelf && Counter.list_Gun[gun].activeSelf);
			var shots = Fire(Ahead, interval + 0.1f);
			var first = shots.Where(s => s.t == shots[0].t).Select(s => s.b).OrderBy(Power).ToList();
			Assert.InRange(shots.First(s => s.t > shots[0].t).t - shots[0].t, interval - 0.001f, interval + 0.021f);
			// Gun_3 fires three pellets (two at 0.9 times the power, one at 1.25 times); Gun_4 throws a
			// die on power and range.
			Assert.Equal(gun == 2 ? new[] { 0.9f * power, 0.9f * power } : new float[0], first.SkipLast(1).Select(Power), new FloatEq());
			var b = first.Last();
			float life = Field<float>(b, "lifeTime");
			var dice = gun == 3 ? new[] { (0.95f, 1 / 1.5f), (0.9f, 0.5f), (1.2f, 1.2f), (1f, 1f) } : new[] { (gun == 2 ? 1.25f : 1f, 1f) };
			Assert.Contains(dice, d => Mathf.Abs(d.Item1 * power - Power(b)) < 1e-3f && Mathf.Abs(d.Item2 * range - life) < 1e-3f);
			// Its range is the flat distance from the nozzle at which it drops.
			Vector2 from = Field<Vector2>(b, "firePos");
			while (b.gameObject.layer == LayerMask.NameToLayer("Bullet")) host.Frames(1);
			Assert.InRange(Vector2.Distance(from, new Vector2(b.transform.position.x, b.transform.position.z)), life, life + 0.25f);
		}

		[Fact]
		public void ChargedGun_HoldingCharges_OnlyAFullChargeGetsTheBonus()
		{
			// Gun_5 at level 3: power 2.8 plus 6.084 a second of charge, full after 1.25 s, bonus 1.15.
			FromTitle("Gun_5_Level=3", "UsingGunNumber=4");
			var gen = Shell.Find<BulletGenerator>();
			var se = AudioManager.instance;
			Input.Press(Ahead);
			host.Wait(0.5f);
			Assert.Empty(Flying());
			Assert.Equal(60, gen.prtcl_Gun5_Charging.emitted);
			Assert.Equal("Charge", se.source_Charge.oneShots.Single());
			Assert.Equal(2.66f / 1.25f, se.source_Charge.pitch, 3);
			var shot = Release();
			Assert.Equal(2.8f + 0.5f * 6.084f, Power(shot), 2);
			Assert.False(se.source_Charge.isPlaying);
			Assert.DoesNotContain("Charged", se.source_SE.oneShots);

			host.Wait(0.4f);
			Input.Press(Ahead);
			host.Wait(1.5f);
			Assert.True(gen.prtcl_Gun5_Charged.isPlaying);
			Assert.Contains("Charged", se.source_SE.oneShots);
			shot = Release();
			Assert.Equal((2.8f + 1.25f * 6.084f) * 1.15f, Power(shot), 2);
			Assert.Equal(0.15f * 3.5f, shot.transform.localScale.z, 3);
			Assert.False(gen.prtcl_Gun5_Charged.isPlaying);

			BulletScript Release()
			{
				var was = Flying();
				Input.Release();
				host.Frames(1);
				return Assert.Single(Flying().Except(was));
			}
		}

		[Fact]
		public void ItemGuns_LaserPassesThrough_SpeedTrails_PowerExplodes_ThenTheDefaultGunReturns()
		{
			Main();
			Ready();
			// Two trees in a line ahead and one beside the first.
			foreach (var at in new[] { "0,0,0", "0,0,1.5", "1,0,0" }) host.Run($"click PropGenerator.Spawn Tree {at} 30");
			var trees = Live<PropScript>().Where(g => g.transform.position.z < 2).Select(g => g.GetComponent<PropScript>()).OrderBy(p => p.transform.position.x).ThenBy(p => p.transform.position.z).ToArray();
			var damage = GameObject.FindWithTag("Prtcl_Damage").GetComponent<ParticleSystem>();
			// As an item pickup (ItemScript) does: the cart shows the item gun, the bullets are its kind.
			void Item(string name, int gun, int count)
			{
				host.Run("click CartController.ChangeGun " + name);
				host.Run("click BulletGenerator.ChangeBullet " + name);
				Assert.True(Cart.list_Gun[gun].activeSelf && !Cart.list_Gun[0].activeSelf);
				Assert.True(Counter.list_Gun[gun].activeSelf && !Counter.number_Infinity.activeSelf && Counter.list_One[count % 10].activeSelf);
			}

			Item("Laser", 7, 20);
			var laser = Assert.Single(Fire(Ahead, 0)).b;
			host.Wait(0.7f);
			Assert.True(laser.gameObject.activeSelf);
			Assert.Equal(new[] { 30f - 2.6f, 30f - 2.6f, 30f }, trees.Select(Hp), new FloatEq());
			Assert.Equal(20, damage.emitted);
			Assert.True(Counter.list_One[9].activeSelf && Counter.list_Ten[1].activeSelf);

			Item("Speed", 6, 40);
			var speed = Assert.Single(Fire(Ahead, 0)).b;
			Assert.Equal(0.3f, speed.GetComponent<TrailRenderer>().time);
			host.Wait(0.5f);
			Assert.Equal(30f - 2.6f - 1.4f, Hp(trees[0]), 3);
			Assert.Equal(0f, speed.GetComponent<TrailRenderer>().time);

			Item("Power", 5, 8);
			var power = Fire(Ahead, 0.1f);
			host.Wait(0.5f);
			// It blows up on the first tree and its blast reaches the one beside it.
			Assert.Equal(new[] { 30f - 2.6f - 1.4f - 8f, 30f - 2.6f, 30f - 8f }, trees.Select(Hp), new FloatEq());
			Assert.True(Counter.list_One[7].activeSelf);
			power.AddRange(Fire(Ahead, 3f));
			Assert.Equal(8, power.Count(s => s.b.name.StartsWith("pf_Bullet_Power")));
			Assert.True(Cart.list_Gun[0].activeSelf && !Cart.list_Gun[5].activeSelf);
			Assert.True(Counter.list_Gun[0].activeSelf && !Counter.list_Gun[5].activeSelf && Counter.number_Infinity.activeSelf);
		}

		[Fact]
		public void PowerShot_OnAnUntaggedObject_BlowsUpThereOnce()
		{
			Main();
			Ready();
			host.Run("click ItemOrbScript.Init 0,0,-1 Grass");
			host.Run("click CartController.ChangeGun Power");
			host.Run("click BulletGenerator.ChangeBullet Power");
			var orb = Shell.Find<ItemOrbScript>();
			var shot = Assert.Single(Fire(Driver.Aim(orb.transform.position), 0)).b;
			host.Wait(0.5f);
			Assert.False(orb.gameObject.activeSelf);
			Assert.False(shot.gameObject.activeSelf);
			host.Wait(1f);
			Assert.Single(AudioManager.instance.source_SE.oneShots, s => s == "Destroyed");
		}

		[Fact]
		public void Hits_EachTargetTakesTheBulletsPower_AndTheBulletIsUsedUp()
		{
			Main();
			Ready();
			host.Run("click BossController.Init");
			// Chest and coin bag a row nearer than the tree and the mushroom, so no target covers another.
			host.Run("click BonusCoinBagScript.Init 2,0,-1 0");
			host.Run("click ChestScript.Init Normal -2,0,-1");
			host.Run("click PropGenerator.Spawn Tree -1,0,0 10");
			host.Run("click PropGenerator.SpawnMush DirtMush 1,0,0 false");
			T At<T>(int x, int z) where T : Component => Live<T>().Single(g => MainSession.At(g, x, z)).GetComponent<T>();
			void Hit(Component target)
			{
				float hp = Hp(target);
				var shot = Assert.Single(Fire(Driver.Aim(target.transform.position), 0)).b;
				for (int i = 0; i < 50 && shot.gameObject.activeSelf; i++) host.Frames(1);
				Assert.Equal(hp - 2f, Hp(target), 3);
				Assert.False(shot.gameObject.activeSelf);
			}
			Hit(At<ChestScript>(-2, -1));
			Hit(At<PropScript>(-1, 0));
			Hit(At<MushroomScript>(1, 0));
			Shell.Find<BossBulletScript>().Init(new Vector3(0, 0, -1), 2, 0.5f);
			host.Wait(1f);
			Hit(Shell.Find<BossBulletScript>());
			// The coin bag rises 2 s after it is laid, for 2 s.
			var bag = Shell.Find<BonusCoinBagScript>();
			for (int i = 0; i < 50 && bag.transform.position.y < 0.04f; i++) host.Wait(0.1f);
			Hit(bag);
			host.Run("click EnemyGenerator.Spawn Ghost -1,0,-1");
			Hit(At<Enemy_GoastScript>(-1, -1));
			// The boss fights after its 11 s approach; the gun reaches it once it is 5.75 ahead of the cart.
			var boss = Shell.Find<BossController>();
			for (int i = 0; i < 60 && !(boss.GetComponent<Collider>().enabled && boss.transform.position.z - Cart.transform.position.z < 5.75f); i++)
				host.Wait(0.2f);
			Hit(boss);
		}

		class FloatEq : IEqualityComparer<float>
		{
			public bool Equals(float a, float b) => Mathf.Abs(a - b) < 1e-3f;
			public int GetHashCode(float f) => 0;
		}
	}
}
