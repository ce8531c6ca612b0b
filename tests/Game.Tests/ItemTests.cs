using System;
using System.Linq;
using System.Threading.Tasks;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// Props, chests, mushrooms, loot and the items the cart picks up in the Main scene (issue 9). The
	/// cart starts at z -4 on the start tiles; what it meets is placed on cells 0 and 1 ahead of it.
	public class ItemTests : MainSession
	{
		static readonly string[] AllSeen = Enumerable.Range(0, 9).Select(i => $"FirstGetItem_{i}=1").ToArray();

		static MapGenerator Map => Shell.Find<MapGenerator>();
		static ParticleSystem Particle(string name) => GameObject.Find(name).GetComponent<ParticleSystem>();
		static HPbarScript Bar(string name) => Live<HPbarScript>().FirstOrDefault(b => b.name == name)?.GetComponent<HPbarScript>();
		static int Gun => Cart.list_Gun.FindIndex(g => g.activeSelf);

		/// Plays until done holds, at most the given seconds of game time.
		void Until(Func<bool> done, float seconds = 5f)
		{
			for (int i = 0; i < seconds / 0.02f && !done(); i++) host.Wait(0.02f);
			Assert.True(done());
		}

		/// Fires straight ahead in shoot mode until done holds.
		void Shoot(Func<bool> done)
		{
			host.Run("click UIScript.SwitchMode");
			for (int i = 0; i < 150 && !done(); i++) host.Hold(360, 700, 0.02f);
			host.Run("click UIScript.SwitchMode");
			Assert.True(done());
		}

		[Fact]
		public void Obstacles_ShotDown_BreakWithParticles_FreeTheirCells_AndTheChestPaysCoins()
		{
			Main();
			host.Run("click PropGenerator.Spawn Stone 0,0.05,0 2");
			host.Run("click ChestScript.Init Normal 0,0,1");
			Shell.Find<MapGenerator>().SetMapListNum(0, 0, 2);
			Shell.Find<MapGenerator>().SetMapListNum(1, 0, 2);
			var chest = Live<ChestScript>().Single(c => At(c, 0, 1));
			float? firstBar = null;
			Shoot(() => { firstBar ??= Bar("HPbar_Obj")?.nowHP; return !chest.GetComponent<Collider>().enabled; });
			// The stone (2 HP) breaks at the first hit; the chest (8 HP) shows its bar from the first.
			Assert.Equal(20, Particle("Prtcl_Stone").emitted);
			Assert.Equal(6, firstBar);
			Assert.Null(Bar("HPbar_Obj"));
			Assert.Contains("Open_t", chest.transform.Find("Normal").GetComponent<Animator>().triggers);
			Assert.Equal(50, Particle("Prtcl_ChestDestroyed").emitted);
			int coins = Shell.Find<CoinCounterScript>().NowCoin;
			Assert.InRange(coins, 3, 7);
			Assert.True(Shell.Find<CoinCounterScript>().list_One[coins].activeSelf);
			Assert.Equal(coins, Particle("Prtcl_Coin").emitted);
			Assert.Equal((1, 1), (Map.GetMapListNum(0, 0), Map.GetMapListNum(1, 0)));
			host.Wait(1.1f);
			Assert.False(chest.activeSelf);
		}

		[Fact]
		public void Props_AFullPool_RefusesTheNextOne()
		{
			Main();
			var props = Shell.Find<PropGenerator>();
			bool Spawn(string name)
			{
				var spawn = Task.Run(() => (bool)host.Click("PropGenerator.Spawn", name, "0,0.046,30", "6"));
				Assert.True(spawn.Wait(5000), name + " spawn hangs");
				return spawn.Result;
			}
			// Nine parasols, ten plain barrels and nine colored ones; the spawns past them report none.
			for (int i = 0; i < 9; i++) Assert.True(Spawn("Parasol"));
			Assert.False(Spawn("Parasol"));
			for (int i = 0; i < 40; i++) Spawn("Barrel");
			Assert.All(props.list_Barrel_Colored.Concat(props.list_Barrel_Normal), b => Assert.True(b.activeSelf));
			Assert.False(Spawn("Barrel"));
		}

		[Fact]
		public void Mushrooms_TheRedOneSpreadsWhenShot_ThePurpleOnePoisonsTheCart()
		{
			Main();
			host.Run("click PropGenerator.SpawnMush RedMush 0,0,0 false");
			Shell.Find<MapGenerator>().SetMapListNum(0, 0, 2);
			host.Run("click PropGenerator.SpawnMush PurpleMush 1.5,0,-2 false");
			Assert.True(Particle("Prtcl_PurpleMushSpore").isPlaying);
			var red = Shell.Find<PropGenerator>().list_RedMush;
			bool bar = false;
			Shoot(() => { bar |= Bar("HPbar_Obj") != null; return Particle("Prtcl_RedMushSpore").isPlaying; });
			Assert.True(bar);
			// Its spores grow a new one on the free field cell ahead (the cells beside have no field).
			var sprout = red.Single(m => m.gameObject.activeSelf).gameObject;
			Assert.True(At(sprout, 0, 1));
			Assert.Equal((1, 2), (Map.GetMapListNum(0, 0), Map.GetMapListNum(1, 0)));
			Assert.Equal("Mushroom", sprout.tag);
			// The poison area around the purple one took one life point when the cart ran into it.
			Assert.Equal(5, Cart.CheckPlayerLife());
			// It grows up in 2 s, and only then stops bullets and the cart.
			host.Wait(2.1f);
			Assert.Equal("Props", sprout.tag);
		}

		[Fact]
		public void Loot_RailPieceAddsRails_OrbDropsAnItem_CoinBagPaysForHitsAndHides()
		{
			Main();
			host.Run("touch 0 1");
			int rails = Shell.Find<RailCounterScript>().RailCount;
			host.Run("click ItemGenerator.SpawnRail 0,0,-0.5");
			host.Run("click ItemOrbScript.Init 0,0,0.5 Grass");
			host.Run("click BonusCoinBagScript.Init 0,0,3 1");
			var piece = Live<ItemRailScript>().Single(r => At(r, 0, 0)).GetComponent<ItemRailScript>();
			var bag = Shell.Find<BonusCoinBagScript>();
			int count = int.Parse(piece.GetComponentInChildren<TextMesh>().text);
			Until(() => !piece.gameObject.activeSelf);
			Assert.Equal(rails + count, Shell.Find<RailCounterScript>().RailCount);
			// The cart breaks the orb; the item it drops is picked up at once, and explained the first time.
			Until(() => Time.timeScale == 0);
			Assert.Equal(50, Particle("Prtcl_Orb").emitted);
			Assert.False(Shell.Find<ItemOrbScript>().gameObject.activeSelf);
			Assert.Single(PlayerPrefs.All, p => p.Key.StartsWith("FirstGetItem_"));
			host.Run("click UIScript.HideIllustratedBook");
			// The bag rises out of the ground as the cart comes near, and pays a coin for every 2 damage.
			Until(() => bag.transform.position.y > 0f);
			Shoot(() => Shell.Find<CoinCounterScript>().NowCoin >= 2);
			Assert.Contains(host.log, l => l == "Coins1");
			Until(() => !bag.gameObject.activeSelf, 6f);
			Assert.Equal(new[] { "ShowCoinBag", "HideCoinBag" }, AudioManager.instance.source_SE.oneShots.Where(s => s.Contains("CoinBag")));
		}

		[Fact]
		public void CoinBag_BrokenOpen_PaysOnce_ThoughHitWhileItSinks()
		{
			Main();
			host.Run("click BonusCoinBagScript.Init 0,0,3 1");
			host.Run("click BonusCoinBagScript.Damaged 41");
			Assert.Equal(5, Shell.Find<CoinCounterScript>().NowCoin);   // HP -1: 0 + 5 coins
			host.Run("click BonusCoinBagScript.Damaged 2");
			Assert.Equal(5, Shell.Find<CoinCounterScript>().NowCoin);
		}

		[Fact]
		public void Chest_BrokenJustBeforeCharacter2ComesNear_PaysOnce()
		{
			// Character 2 breaks a chest it comes within 3 of; this one takes its 8 damage from shots just before.
			Main("UsingCharacterNumber=2");
			host.Run("click ChestScript.Init Normal 0,0,1");
			var chest = Live<ChestScript>().Single(c => At(c, 0, 1)).GetComponent<ChestScript>();
			Until(() => Vector3.Distance(Cart.transform.position, chest.transform.position) < 3.5f);
			chest.Damaged(8f);
			int coins = Shell.Find<CoinCounterScript>().NowCoin;
			host.Wait(1.1f);
			Assert.True(Vector3.Distance(Cart.transform.position, chest.transform.position) < 3f);
			Assert.Equal(coins, Shell.Find<CoinCounterScript>().NowCoin);
			Assert.Equal(50, Particle("Prtcl_ChestDestroyed").emitted);
		}

		[Fact]
		public void Items_PickedUpByTheCart_TakeEffect()
		{
			Main(AllSeen);
			host.Run("touch 0 1");
			host.Run("click CartController.Damaged 3");
			host.Run("click PropGenerator.Spawn Stone 1.2,0.05,0.25 2");
			Shell.Find<MapGenerator>().SetMapListNum(1, 0, 3);
			var bomb = Shell.Find<PlayerBombScript>();
			var checks = new (string item, Func<bool> done)[]
			{
				("Bomb", () => bomb.enabled),
				("Heal", () => Cart.CheckPlayerLife() == 5),
				("PowerGun", () => Gun == 5),
				("SpeedGun", () => Gun == 6),
				("LaserGun", () => Gun == 7 && Shell.Find<BulletGenerator>().specialBullet),
				("SpeedUp", () => Math.Abs(Field<float>(Cart, "speed") - 1.3f) < 0.01f),
				("SpeedDown", () => Math.Abs(Field<float>(Cart, "speed") - 0.9f) < 0.01f),
				("Barrier", () => Cart.transform.Find("Barrier").gameObject.activeSelf && Bar("HPbar_Barrier") != null),
				("Invisible", () => Bar("HPbar_Invisible") != null),
			};
			for (int i = 0; i < checks.Length; i++)
				host.Run($"click ItemGenerator.SpawnImmediately {checks[i].item} 0,0,{-0.5f + i * 0.25f}");
			foreach (var (item, done) in checks)
				Until(done);
			// The bomb went off where the cart was a second after it was picked up, and broke the stone beside.
			Assert.Equal(20, Particle("Prtcl_Stone").emitted);
			Assert.False(bomb.enabled);
			Assert.Empty(Live<ItemScript>());
			Assert.Equal(1, Map.GetMapListNum(1, 0));
			// The barrier's bar drains a second a second, the invincibility's counts down its blinks.
			float barrier = Bar("HPbar_Barrier").nowHP, invisible = Bar("HPbar_Invisible").nowHP;
			host.Wait(1f);
			Assert.Equal(barrier - 1f, Bar("HPbar_Barrier").nowHP, 1);
			Assert.True(Bar("HPbar_Invisible").nowHP < invisible);
		}

		[Fact]
		public void Invisible_DerailingWhileUntouchable_EndsTheItemWithTheRun()
		{
			Main(AllSeen);
			host.Run("click ItemGenerator.SpawnImmediately Invisible 0,0,-0.5");
			Until(() => Bar("HPbar_Invisible") != null);
			Until(() => Cart.CheckPlayerLife() == 0);
			Assert.Contains("脱線", DeathReason);
			host.Wait(0.2f);
			Assert.Null(Bar("HPbar_Invisible"));
		}

		[Fact]
		public void Barrier_CoversTheCartsOwnCell_PassingBesideAnObstacleIsSafe_RidingIntoOneEndsTheRun()
		{
			Main();
			host.Run("click PropGenerator.Spawn Stone 1,0.05,-2 20");
			host.Run("click PropGenerator.Spawn Stone 0,0.05,-1 20");
			host.Run("click CartController.EnableBarrier");
			Until(() => Cart.transform.position.z > -2.1f);   // beside the first stone
			Assert.Equal(6, Cart.CheckPlayerLife());
			Until(() => Cart.CheckPlayerLife() == 0, 2f);
		}

		[Fact]
		public void FirstPickupOfAKind_IsExplainedOnce()
		{
			Main();
			// Spawn lets an item rise for a second before it can be taken.
			host.Run("click ItemGenerator.Spawn Heal 0,0,-0.5");
			host.Run("click ItemGenerator.Spawn Heal 0,0,0");
			Until(() => Time.timeScale == 0);
			var ui = Shell.Find<UIScript>();
			Assert.True(ui.go_IllustratedBookWindow.activeSelf);
			Assert.True(ui.array_IllustratedPages[3].activeSelf);
			Assert.Equal(1, PlayerPrefs.GetInt("FirstGetItem_3"));
			host.Run("click UIScript.HideIllustratedBook");
			Assert.Equal(1f, Time.timeScale);
			Until(() => Live<ItemScript>().Count == 0);
			host.Wait(0.1f);
			Assert.False(ui.go_IllustratedBookWindow.activeSelf);
			Assert.Equal(1f, Time.timeScale);
		}
	}
}
