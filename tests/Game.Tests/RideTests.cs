using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// A start of the Main scene, and what its tests read of it.
	public abstract class MainSession : Session
	{
		/// Starts Main with saved values, as the title leaves them (the choice of character and gun).
		protected Shell Main(params string[] prefs)
		{
			Directory.CreateDirectory(dataDir);
			File.WriteAllLines(Path.Combine(dataDir, "playerprefs.txt"), prefs);
			Start("Main");
			host.Wait(1.1f);
			return host;
		}

		internal static T Field<T>(object o, string name) =>
			(T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		internal static List<GameObject> Live<T>() where T : Component =>
			Engine.All().Where(g => g.activeInHierarchy && g.GetComponent<T>() != null).ToList();
		internal static bool At(GameObject g, int x, int z) =>
			Mathf.RoundToInt(g.transform.position.x) == x && Mathf.RoundToInt(g.transform.position.z) == z;
		internal static CartController Cart => Shell.Find<CartController>();
		internal static string DeathReason => Field<string>(Shell.Find<UIScript>(), "deathReason");
	}

	/// The Main scene's world, the rails laid by touch and the ride (issue 6).
	public class RideTests : MainSession
	{

		[Fact]
		public void Map_LaysTheFirstFieldsWithTheirPropsAndKeepsTheGrid()
		{
			Main();
			var map = Shell.Find<MapGenerator>();
			var tiles = Live<FieldScript>();
			for (int z = -4; z <= 15; z++)
				for (int x = -2; x <= 2; x++)
				{
					var tile = tiles.FirstOrDefault(t => At(t, x, z));
					if (z > 0) Assert.Equal(tile != null, map.GetMapListNum(z, x) != 0);
					if (tile != null) Assert.Equal(z <= 0 ? "Ground_Occupied" : "Ground_Nothing", tile.tag);
				}
			Assert.All(tiles, t => Assert.Equal(-2.2205f, t.transform.position.y, 3));
			var obstacles = Live<PropScript>().Concat(Live<MushroomScript>()).Concat(Live<ChestScript>()).ToList();
			Assert.NotEmpty(obstacles);
			Assert.All(obstacles, o => Assert.Equal(2, map.GetMapListNum(Mathf.RoundToInt(o.transform.position.z), Mathf.RoundToInt(o.transform.position.x))));
			Assert.All(Live<ItemRailScript>(), r => Assert.Equal(3, map.GetMapListNum(Mathf.RoundToInt(r.transform.position.z), Mathf.RoundToInt(r.transform.position.x))));
			Assert.NotEmpty(Live<DecorationScript>());
			Assert.Equal("そうげん1", GameObject.Find("StageName").GetComponent<UnityEngine.UI.Text>().text);
		}

		[Fact]
		public void Ride_ThroughTheGate_BuildsTheNextStage()
		{
			Main("Character_1=1", "UsingCharacterNumber=1");
			var gate = Shell.Find<GateScript>();
			var stage = GameObject.Find("StageName").GetComponent<UnityEngine.UI.Text>();
			new Driver(host).Ride(40, () => stage.text == "そうげん2" && stage.gameObject.activeSelf);
			Assert.Equal("そうげん2", stage.text);
			Assert.True(Cart.enabled);
			// Five bridge rows before the gate, five more past it with rails laid, then the new fields.
			float gz = gate.transform.position.z;
			Assert.Equal(34.5f, gz);
			Assert.Equal(gate.color_Grass, gate.GetComponent<Renderer>().material.color);
			var bridges = Shell.Find<MapGenerator>().list_Bridge.Where(b => b.gameObject.activeSelf).ToList();
			Assert.Equal(10, bridges.Count);
			Assert.All(bridges.Where(b => b.transform.position.z > gz), b =>
			{
				Assert.Equal("Ground_Occupied", b.tag);
				Assert.Contains(Live<RailScript>(), r => At(r, (int)b.transform.position.x, (int)b.transform.position.z));
			});
			Assert.Contains(Live<FieldScript>(), t => t.transform.position.z > gz + 5);
			// Level 2 of the grass stage: its fog, and its water half a stage length on.
			var sm = Shell.Find<StageManager>();
			Assert.Equal(sm.color_GrassFog, RenderSettings.fogColor);
			Assert.True(sm.wave_Water.activeSelf);
			Assert.Equal(23f, sm.wave_Water.transform.position.z);
		}

		[Fact]
		public void Touch_LaysARailOnAFreeCellNextToTheLast()
		{
			Main();
			var rails = Shell.Find<RailCounterScript>();
			var se = AudioManager.instance.source_Rail.oneShots;
			Assert.Equal(30, rails.RailCount);
			host.Run("touch 0 2");
			Assert.DoesNotContain(Live<RailScript>(), r => At(r, 0, 2));
			host.Run("touch 0 1");
			var first = Live<RailScript>().Single(r => At(r, 0, 1));
			Assert.Equal(1, first.GetComponent<RailScript>().railType);
			Assert.Equal("Ground_Occupied", Live<FieldScript>().Single(t => At(t, 0, 1)).tag);
			Assert.Equal(29, rails.RailCount);
			Assert.Equal("LayRail", se.Last());
			// A step aside turns the last straight rail into a corner.
			host.Run("touch 1 1");
			Assert.False(first.activeSelf);
			Assert.Equal(4, Live<RailScript>().Single(r => At(r, 0, 1)).GetComponent<RailScript>().railType);
			Assert.Equal(2, Live<RailScript>().Single(r => At(r, 1, 1)).GetComponent<RailScript>().railType);
			Assert.Equal(28, rails.RailCount);
			// The falling rail lands on the ground within 0.4 s.
			host.Wait(0.5f);
			Assert.Equal(0.1f, Live<RailScript>().Single(r => At(r, 1, 1)).transform.position.y, 3);
			// In shoot mode a touch lays nothing.
			host.Run("click UIScript.SwitchMode");
			host.Run("touch 2 1");
			Assert.DoesNotContain(Live<RailScript>(), r => At(r, 2, 1));
		}

		[Fact]
		public void Rail_OnAnObstacle_ShowsItUntilTheObstacleIsShot()
		{
			Main("Character_1=1", "UsingCharacterNumber=1");
			var driver = new Driver(host);
			var map = Shell.Find<MapGenerator>();
			driver.Ride(30, () => driver.Next is { } n && map.GetMapListNum(n.z, n.x) == 2);
			var cell = driver.Next.Value;
			driver.Lay(cell);
			var rail = Live<RailScript>().Single(r => At(r, cell.x, cell.z)).GetComponent<RailScript>();
			Assert.Equal("RailObstacle", rail.GetComponent<Renderer>().material.name);
			driver.Shoot(cell);
			Assert.Equal(1, map.GetMapListNum(cell.z, cell.x));
			host.Wait(0.3f);
			Assert.Equal("Rail", rail.GetComponent<Renderer>().material.name);
		}

		[Fact]
		public void Ride_FollowsTheRails_TurnsAndScores()
		{
			Main();
			new Driver(host).Ride(10);
			var cart = Cart;
			var passed = Live<RailScript>().Select(r => r.GetComponent<RailScript>()).Where(r => r.isPassed).ToList();
			Assert.True(cart.enabled);
			Assert.True(passed.Count > 8);
			Assert.Equal(passed.Count, Shell.Find<ScoreScript>().GetNowScore());
			Assert.Contains(passed, r => r.railType > 2);
			Assert.Equal(0f, cart.transform.position.y, 3);
			Assert.Equal("Cart_0", cart.name);
			Assert.True(cart.list_Gun[0].activeSelf);
			Assert.All(cart.list_Gun.Skip(1), g => Assert.False(g.activeSelf));
		}

		[Fact]
		public void Cart_OffTheRails_DerailsOnGroundAndFallsIntoWater()
		{
			// No rail: the cart runs onto the free ground of the first row.
			Main();
			host.Wait(5);
			Assert.False(Cart.enabled);
			Assert.EndsWith("は脱線してしまった！", DeathReason);
			Assert.Equal(5, PlayerPrefs.GetInt("TotalScore"));
			Assert.Contains("PlayerDeath", AudioManager.instance.source_SE.oneShots);
			Dispose();
			// One rail more, with water past it.
			Main();
			Assert.Equal(0, Shell.Find<MapGenerator>().GetMapListNum(2, 0));
			host.Run("touch 0 1");
			host.Wait(7);
			Assert.False(Cart.enabled);
			Assert.True(Cart.transform.position.y < -5f);
			Assert.EndsWith("は落っこちてしまった！", DeathReason);
			Assert.Equal(6, PlayerPrefs.GetInt("TotalScore"));
		}

		[Fact]
		public void Cart_HitsAnObstacle_DiesUnlessInvincible()
		{
			foreach (bool invincible in new[] { false, true })
			{
				Main("Character_1=1", "UsingCharacterNumber=1");
				var driver = new Driver(host);
				var map = Shell.Find<MapGenerator>();
				driver.Ride(30, () => driver.Next is { } n && map.GetMapListNum(n.z, n.x) == 2);
				var cell = driver.Next.Value;
				var prop = Live<PropScript>().Concat(Live<MushroomScript>()).Concat(Live<ChestScript>()).Single(p => At(p, cell.x, cell.z));
				driver.Lay(cell);
				if (invincible) host.Run("click CartController.EnableInvisible");
				for (int i = 0; i < 80 && Cart.enabled && prop.activeSelf; i++) host.Wait(0.1f);
				Assert.Equal(invincible, Cart.enabled);
				Assert.Equal(invincible, !prop.activeSelf);
				if (!invincible) Assert.EndsWith("は障害物にぶつかってしまった！", DeathReason);
				Dispose();
			}
		}

		[Fact]
		public void TwoRuns_CharacterAndGun_SetSpeedGunAndInvincibility()
		{
			// Each run starts on the title, which loads the saved levels, and its start button.
			(float speed, string cart, int gun, float invisible) Run(params string[] prefs)
			{
				Directory.CreateDirectory(dataDir);
				File.WriteAllLines(Path.Combine(dataDir, "playerprefs.txt"), prefs.Append("isClearTutorial=1"));
				Start("Title");
				host.Run("click TitleUIScript.OnStartButton");
				while (Application.loadedLevelName != "Main") host.Wait(0.1f);
				host.Wait(1.1f);
				var cart = Cart;
				float z = cart.transform.position.z;
				host.Wait(1f);
				float speed = cart.transform.position.z - z;
				host.Run("click CartController.EnableInvisible");
				float bar = Live<HPbarScript>().Single(b => b.name == "HPbar_Invisible").GetComponent<HPbarScript>().maxHP;
				return (speed, cart.name, cart.list_Gun.FindIndex(g => g.activeSelf), bar);
			}
			var first = Run();
			Assert.Equal(0.9f, first.speed, 2);
			Assert.Equal(("Cart_0", 0, 4.8f), (first.cart, first.gun, (float)Math.Round(first.invisible, 2)));
			var second = Run("Character_3=1", "UsingCharacterNumber=3", "UsingGunNumber=1", "Gun_2_Level=1", "Item_Invisible_Level=2");
			Assert.Equal(1.4f, second.speed, 2);
			// Character 3's passive adds 8 blinks of 0.15 s to the 42 of level 2.
			Assert.Equal(("Cart_3", 1, 7.5f), (second.cart, second.gun, (float)Math.Round(second.invisible, 2)));
		}
	}

	/// Plays the rail part of the ride through the Host's input: lays rails by touch ahead of the cart
	/// along the ground the map reports, and shoots the obstacles on the way in shoot mode.
	class Driver
	{
		readonly Shell host;
		readonly HashSet<(int x, int z)> laid = new HashSet<(int, int)>();
		(int x, int z) last = (0, 0);
		public Driver(Shell host) { this.host = host; }

		/// The next cell of the way, up to five rows ahead of the cart.
		public (int x, int z)? Next => Plan(Shell.Find<MapGenerator>(), Mathf.FloorToInt(MainSession.Cart.transform.position.z) + 5);

		public void Ride(float seconds, Func<bool> until = null)
		{
			var map = Shell.Find<MapGenerator>();
			float end = Time.time + seconds;
			for (int guard = 0; Time.time < end && guard < 5000 && MainSession.Cart.enabled && !(until?.Invoke() ?? false); guard++)
			{
				if (Time.timeScale == 0) { host.Run("click UIScript.HideIllustratedBook"); continue; }
				var next = Next;
				if (next == null || map.GetMapListNum(next.Value.z, next.Value.x) == 2 && next.Value.z - MainSession.Cart.transform.position.z > 4f) host.Wait(0.2f);
				else if (map.GetMapListNum(next.Value.z, next.Value.x) == 2) Shoot(next.Value);
				else Lay(next.Value);
			}
		}

		public void Lay((int x, int z) c)
		{
			host.Run($"touch {c.x} {c.z}");
			if (MainSession.Live<FieldScript>().Any(t => MainSession.At(t, c.x, c.z) && t.tag == "Ground_Occupied")) { laid.Add(c); last = c; }
		}

		// The first cell of the cheapest way to the farthest row up to limit, by +z or sideways on
		// ground; an obstacle costs more.
		(int x, int z)? Plan(MapGenerator map, int limit)
		{
			var cost = new Dictionary<(int, int), int> { [last] = 0 };
			var from = new Dictionary<(int, int), (int, int)>();
			var open = new List<(int x, int z)> { last };
			var best = last;
			while (open.Count > 0)
			{
				var c = open.OrderBy(o => cost[o]).First();
				open.Remove(c);
				if (c.z > best.z || c.z == best.z && cost[c] < cost[best]) best = c;
				if (c.z >= limit) continue;
				foreach (var n in new[] { (c.x, c.z + 1), (c.x - 1, c.z), (c.x + 1, c.z) })
				{
					int v = n.Item1 < -2 || n.Item1 > 2 || n.Item2 < 1 || laid.Contains(n) ? 0 : map.GetMapListNum(n.Item2, n.Item1);
					int cn = cost[c] + (v == 2 ? 20 : 1);
					if (v == 0 || v == 4 || cost.TryGetValue(n, out int old) && old <= cn) continue;
					cost[n] = cn; from[n] = c;
					if (!open.Contains(n)) open.Add(n);
				}
			}
			if (best == last) return null;
			while (from[best] != last) best = from[best];
			return best;
		}

		/// Switches to shoot mode, fires at the cell until its obstacle is gone, and switches back.
		public void Shoot((int x, int z) c)
		{
			var map = Shell.Find<MapGenerator>();
			host.Run("click UIScript.SwitchMode");
			for (int i = 0; i < 30 && map.GetMapListNum(c.z, c.x) == 2 && MainSession.Cart.enabled; i++)
			{
				Vector2 s = Aim(new Vector3(c.x, 0.4f, c.z));
				host.Hold(s.x, s.y, 0.1f);
			}
			host.Run("click UIScript.SwitchMode");
		}

		// Where a finger makes the gun fire at the target: BulletGenerator aims at the point 8 units
		// deep under the finger held 90 px lower.
		internal static Vector2 Aim(Vector3 target)
		{
			Transform cam = Camera.main.transform;
			Vector3 chara = GameObject.FindWithTag("Character").transform.position, d = target - chara;
			d.y = 0;
			d = d.normalized;
			var p = new Vector3(chara.x, 0.6f, chara.z);
			p += d * ((8f - Vector3.Dot(p - cam.position, cam.forward)) / Vector3.Dot(d, cam.forward));
			Vector3 s = Camera.main.WorldToScreenPoint(p);
			return new Vector2(s.x, s.y - 90f);
		}
	}
}
