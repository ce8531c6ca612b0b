using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
	/// Does the engine's part for the game: loads scenes through their builders, runs frames at a
	/// fixed step and turns typed commands into input, button clicks and prints.
	public class Shell
	{
		public readonly List<string> log = new List<string>();
		public bool Quit => Engine.quitRequested;
		string lastScene;
		int lastLoad;
		/// How many one-shots of each sound effect source the last `show` printed.
		readonly Dictionary<AudioSource, int> heard = new Dictionary<AudioSource, int>();

		public Shell(string dataDir = null)
		{
			Engine.Reset();
			Application.persistentDataPath = dataDir ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "railcart");
			Debug.sink = Print;
			UnityEngine.Random.InitState(1);
			Scenes.Register();
		}

		public void Print(string line)
		{
			log.Add(line);
			Console.WriteLine(line);
		}

		public void Start(string scene)
		{
			Engine.LoadScene(scene);
			Frames(1);
		}

		public void Frames(int n)
		{
			for (int i = 0; i < n && !Quit; i++)
			{
				Engine.Frame();
				if (Application.loadedLevelName != lastScene || Engine.loads != lastLoad)
				{
					lastScene = Application.loadedLevelName;
					lastLoad = Engine.loads;
					Print("[scene] " + lastScene + " loaded");
				}
			}
		}

		public void Wait(float seconds) => Frames(Mathf.Max(1, Mathf.RoundToInt(seconds / Engine.frameStep)));

		/// A finger down for one frame and up the next; ui tells that it lands on a button, mouse that it is
		/// a mouse button on a device with no touch.
		public void Tap(float x, float y, bool ui = false, bool mouse = false) => Hold(x, y, 0f, ui, mouse);

		public void Hold(float x, float y, float seconds, bool ui = false, bool mouse = false)
		{
			EventSystem.pointerOverUI = ui;
			Input.Press(new Vector2(x, y), mouse);
			Wait(seconds);
			Input.Release();
			Frames(1);
			EventSystem.pointerOverUI = false;
		}

		public void Drag(Vector3 from, Vector3 to, float seconds)
		{
			int n = Mathf.Max(2, Mathf.RoundToInt(seconds / Engine.frameStep));
			Input.Press(from);
			for (int i = 1; i <= n; i++)
			{
				Frames(1);
				Input.Move(Vector3.Lerp(from, to, (float)i / n));
			}
			Input.Release();
			Frames(1);
		}

		/// Where a finger would touch to point at a world position through the main camera.
		public Vector2 ScreenOf(Vector3 world) => Camera.main.WorldToScreenPoint(world);

		/// The play field's scripts whose calls the README's shortcuts make without a button.
		static readonly HashSet<string> Open = new HashSet<string> { "EnemyGenerator", "PropGenerator", "ItemGenerator", "ChestScript", "ItemOrbScript",
			"BonusCoinBagScript", "CartController", "BulletGenerator", "BossController", "StageManager", "CameraController", "AudioManager" };

		/// Presses the button of the scene that makes this call, and so runs that button's whole list of calls;
		/// only a button that is on screen and interactable can be pressed. A call that no button makes is
		/// open only for the play field's scripts and for getters.
		public object Click(string target, params string[] args)
		{
			string[] parts = target.Split('.');
			var type = typeof(Loader).Assembly.GetType(parts[0]) ?? throw new ArgumentException("No script " + parts[0]);
			bool Makes(Call c, bool withArgs) => c.Script == type && c.Method == parts[1] && (!withArgs || c.Args.SequenceEqual(args, StringComparer.OrdinalIgnoreCase));
			var presses = Engine.All().SelectMany(g => g.GetComponents<Press>()).Where(p => p.calls.Any(c => Makes(c, false))).ToList();
			object result = null;
			if (presses.Count > 0)
			{
				var exact = presses.Where(p => p.calls.Any(c => Makes(c, true))).ToList();
				var press = exact.FirstOrDefault(p => p.gameObject.activeInHierarchy && !SlidOut(p.gameObject) && p.GetComponent<Button>().interactable);
				if (press == null)
				{
					Print(exact.Count == 0 ? "no button calls " + string.Join(" ", args.Prepend(target)) : "cannot press " + exact[0].name);
					return null;
				}
				foreach (var c in press.calls) Invoke(c.Script, c.Target, c.Method, c.Args);
			}
			else if (parts[1].StartsWith("get_") || Open.Contains(parts[0])) result = Invoke(type, null, parts[1], args);
			else
			{
				Print("no button calls " + target);
				return null;
			}
			Frames(1);
			return result;
		}

		static object Invoke(Type type, Component target, string method, string[] args)
		{
			var obj = target ?? Find(type) ?? throw new ArgumentException("No " + type.Name + " in the scene");
			var m = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
				.First(x => x.Name == method && x.GetParameters().Length == args.Length);
			var values = m.GetParameters().Select((p, i) => Parse(args[i], p.ParameterType)).ToArray();
			return m.Invoke(m.IsStatic ? null : obj, values);
		}

		public static Component Find(Type type)
		{
			var all = Engine.All().SelectMany(g => g.GetComponents<Component>()).Where(type.IsInstanceOfType).ToList();
			return all.FirstOrDefault(c => c.gameObject.activeInHierarchy) ?? all.FirstOrDefault();
		}
		public static T Find<T>() where T : Component => (T)Find(typeof(T));

		static object Parse(string s, Type t)
		{
			if (t == typeof(Vector3))
			{
				var v = s.Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
				return new Vector3(v[0], v[1], v[2]);
			}
			if (t.IsEnum) return Enum.Parse(t, s);
			return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
		}

		static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

		public void Run(string line)
		{
			string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			try
			{
				bool mouse = w[0] != "click" && w.Contains("mouse");
				w = mouse ? w.Where(x => x != "mouse").ToArray() : w;
				switch (w[0])
				{
					case "wait": Wait(F(w[1])); break;
					case "tap": Tap(F(w[1]), F(w[2]), w.Length > 3 && w[3] == "ui", mouse); break;
					case "hold": Hold(F(w[1]), F(w[2]), F(w[3]), false, mouse); break;
					case "touch":
						Vector2 p = ScreenOf(new Vector3(F(w[1]), w.Length > 3 ? F(w[3]) : 0f, F(w[2])));
						Hold(p.x, p.y, w.Length > 4 ? F(w[4]) : 0.1f, false, mouse);
						break;
					case "swipe":
						var c = new Vector3(Screen.width / 2f, Screen.height / 2f);
						var d = w[1] == "left" ? new Vector3(-300, 0) : w[1] == "right" ? new Vector3(300, 0) : w[1] == "up" ? new Vector3(0, 300) : new Vector3(0, -300);
						Drag(c, c + d, 0.2f);
						break;
					case "click":
						object r = Click(w[1], w.Skip(2).ToArray());
						if (r != null) Print("= " + r);
						break;
					case "key":
						Input.KeyUp((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
						Frames(1);
						break;
					case "answer":
						if (!MobileNativeDialog.Answer(w[1] == "yes")) Print("no dialog is open");
						Frames(1);
						break;
					case "show": Show(); break;
					case "list": List(w[1]); break;
					case "quit": Engine.quitRequested = true; break;
					default: Print("unknown command: " + w[0]); break;
				}
			}
			catch (Exception e) when (!(e is OutOfMemoryException))
			{
				Print("error: " + (e is TargetInvocationException t ? t.InnerException : e).Message);
			}
		}

		/// What the game shows: the scene, the texts and windows on screen, the music, the saved values.
		public void Show()
		{
			Print($"scene: {Application.loadedLevelName}  time: {Time.time:0.00}s  timeScale: {Time.timeScale}");
			var live = Engine.All().Where(g => g.activeInHierarchy && !SlidOut(g)).ToList();
			foreach (var g in live)
			{
				var ui = g.GetComponent<Text>();
				string text = ui != null ? (ui.enabled ? ui.text : null) : g.GetComponent<TextMesh>()?.text;
				if (!string.IsNullOrEmpty(text)) Print($"  text {PathOf(g)}: {Regex.Replace(text, "<[^>]+>", "").Replace("\n", " / ")}");
			}
			foreach (var g in live.Where(g => g.name.Contains("Window") || g.name.Contains("Panel")))
				Print($"  shown {PathOf(g)}");
			// Screens that an animator slides in (its bools), and the buttons that cannot be pressed.
			foreach (var a in live.Select(g => g.GetComponent<Animator>()).Where(a => a != null && a.bools.Any(b => b.Value)))
				Print($"  shown {PathOf(a.gameObject)} ({string.Join(", ", a.bools.Where(b => b.Value).Select(b => b.Key))})");
			var off = live.Where(g => g.GetComponent<Button>() is Button b && !b.interactable).Select(g => g.name).ToList();
			if (off.Count > 0) Print("  cannot press: " + string.Join(", ", off));
			if (AudioManager.instance)
			{
				var bgm = AudioManager.instance.source_BGM;
				Print($"  music: {bgm.clip?.name ?? "-"} {(bgm.isPlaying ? "playing" : "stopped")} volume {bgm.volume:0.00}{(bgm.mute ? " muted" : "")}");
				var played = new List<string>();
				foreach (var se in new[] { AudioManager.instance.source_SE, AudioManager.instance.source_Rail, AudioManager.instance.source_Charge })
				{
					for (int i = heard.GetValueOrDefault(se); i < se.oneShots.Count; i++) played.Add($"{se.oneShots[i]} {se.oneShotVolumes[i]:0.00}");
					heard[se] = se.oneShots.Count;
				}
				Print($"  sound effects{(AudioManager.instance.source_SE.mute ? " (muted)" : "")}: {(played.Count > 0 ? string.Join(", ", played) : "-")}");
			}
			var hud = new List<string>();
			if (Find<LifeScript>() is LifeScript life) hud.Add("life " + life.CurrentLifePoint());
			if (Find<ScoreScript>() is ScoreScript score) hud.Add("score " + score.GetNowScore());
			if (Find<CoinCounterScript>() is CoinCounterScript coins) hud.Add("coins " + coins.NowCoin);
			if (Find<RailCounterScript>() is RailCounterScript rails) hud.Add("rails " + rails.RailCount);
			if (hud.Count > 0) Print("  player: " + string.Join("  ", hud));
			if (GameManager.instance && GameManager.instance.BossHp != 0f) Print($"  boss hp kept: {GameManager.instance.BossHp:0.#}");
			Print("  saved: " + string.Join(", ", PlayerPrefs.All.OrderBy(p => p.Key).Select(p => p.Key + "=" + p.Value)));
		}

		/// Where the active objects holding that script (or engine component) are, e.g. `list Enemy_GoastScript`.
		public void List(string type)
		{
			var t = typeof(Loader).Assembly.GetType(type) ?? typeof(GameObject).Assembly.GetType("UnityEngine." + type) ?? typeof(GameObject).Assembly.GetType("UnityEngine.UI." + type) ?? throw new ArgumentException("No script " + type);
			foreach (var c in Engine.All().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Component>()).Where(t.IsInstanceOfType))
				Print($"  {PathOf(c.gameObject)} at {c.transform.position}" + c switch
				{
					HPbarScript h => $" hp {h.nowHP:0.#}/{h.maxHP:0.#}",
					ParticleSystem p => $" emitted {p.emitted}{(p.isPlaying ? " playing" : "")}",
					Animator a => " triggers " + string.Join(",", a.triggers),
					Graphic g => $" alpha {g.color.a:0.###}",
					_ => "",
				});
		}

		/// Off screen: under a screen that an animator slides in with a bool, while all its bools are false.
		static bool SlidOut(GameObject g)
		{
			for (Transform t = g.transform; t != null; t = t.parent)
				if (t.GetComponent<Animator>() is Animator a && a.bools.Count > 0 && !a.bools.Values.Any(v => v)) return true;
			return false;
		}

		public static string PathOf(GameObject g) => g.transform.parent == null ? g.name : PathOf(g.transform.parent.gameObject) + "/" + g.name;
	}
}
