// Part of a plain stand-in for the Unity engine: the frame loop, coroutines, Invoke, messages by
// name, scene loading, time, input, screen, saved settings, resources and the log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// The engine's part that the start program drives: scenes, frames and what went wrong.
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
		static readonly List<(Object obj, float at)> toDestroy = new List<(Object, float)>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<string> buildOrder = new List<string>();
		static bool loading;
		static string pendingScene;
		static float fixedTime;
		internal static int frame;

		/// Errors thrown by the scripts: logged and kept, and the frame goes on as in the engine.
		public static readonly List<Exception> errors = new List<Exception>();
		public static bool quitRequested;
		public static float frameStep = 0.02f;
		/// How many scenes were loaded, so that a reload of the same scene can be told.
		public static int loads;

		public static void RegisterScene(string name, Action build)
		{
			scenes[name] = build;
			buildOrder.Add(name);
		}

		/// Clears everything, as a fresh start of the program.
		public static void Reset()
		{
			foreach (var g in objects.ToList()) DestroyNow(g);
			objects.Clear(); coroutines.Clear(); invokes.Clear(); toDestroy.Clear(); errors.Clear();
			scenes.Clear(); buildOrder.Clear();
			pendingScene = null; quitRequested = false; loading = false;
			Time.timeScale = 1f; Time.time = 0f; Time.deltaTime = 0f; fixedTime = 0f; frame = 0;
			Input.Clear();
			Physics.Clear();
			PlayerPrefs.Unload();
			Screen.SetResolution(720, 1280, true);
		}

		/// Every object of the loaded scene and the kept ones, active or not.
		public static List<GameObject> All() => objects.Where(g => g.inWorld).ToList();

		/// Loads a scene as the player's first one; a load that the game asks for also sends
		/// OnLevelWasLoaded, as the engine does.
		public static void LoadScene(string name) => LoadScene(name, false);
		static void LoadScene(string name, bool sendLoaded)
		{
			if (!scenes.ContainsKey(name)) throw new ArgumentException("No scene named " + name);
			foreach (var g in objects.ToList())
				if (g.transform.parent == null && !g.keep && !g.isPrefab) DestroyNow(g);
			objects.RemoveAll(g => g.destroyed || g.isPrefab || g.transform.root.gameObject.isPrefab && !g.transform.root.gameObject.keep);
			Application.loadedLevelName = name;
			loads++;
			Application.loadedLevel = buildOrder.IndexOf(name);
			loading = true;
			try { scenes[name](); }
			finally { loading = false; }
			foreach (var g in All().Where(g => g.activeInHierarchy)) Awaken(g);
			foreach (var g in All().Where(g => g.activeInHierarchy && sendLoaded))
				foreach (var b in g.components.OfType<MonoBehaviour>().ToArray())
					Call(b, "OnLevelWasLoaded", new object[] { Application.loadedLevel });
		}

		internal static void RequestLoad(string name) => pendingScene = name;

		/// A prefab: copied by Instantiate, never run, found or shown itself.
		public static GameObject Prefab(string name)
		{
			var g = new GameObject(name);
			g.isPrefab = true;
			return g;
		}
		internal static string SceneName(int index) => buildOrder[index];

		/// Runs one frame: fixed steps with physics, Start, Update, coroutines, Invoke, LateUpdate,
		/// end of frame, then the destroys and a scene load that the frame asked for.
		public static void Frame()
		{
			frame++;
			Time.unscaledDeltaTime = frameStep;
			Time.deltaTime = frameStep * Time.timeScale;
			Time.time += Time.deltaTime;
			fixedTime += Time.deltaTime;
			// Start comes before a script's first FixedUpdate, as in the engine.
			foreach (var b in Running())
				if (!b.started) { b.started = true; Call(b, "Start", null); }
			while (fixedTime >= Time.fixedDeltaTime && Time.timeScale > 0f)
			{
				fixedTime -= Time.fixedDeltaTime;
				float dt = Time.deltaTime;
				// Time.time keeps the frame's value inside FixedUpdate, while Unity gives the
				// fixed-step time there.
				Time.deltaTime = Time.fixedDeltaTime;
				foreach (var b in Running()) Call(b, "FixedUpdate", null);
				Physics.Step(Time.fixedDeltaTime);
				Time.deltaTime = dt;
			}
			foreach (var b in Running())
				if (!b.started) { b.started = true; Call(b, "Start", null); }
			foreach (var b in Running()) Call(b, "Update", null);
			foreach (var c in coroutines.ToList())
				if (!(c.waitingFor is WaitForEndOfFrame)) Step(c);
			foreach (var inv in invokes.ToList())
				if (Time.time >= inv.at)
				{
					invokes.Remove(inv);
					if (inv.owner) Call(inv.owner, inv.method, null);
				}
			foreach (var b in Running()) Call(b, "LateUpdate", null);
			foreach (var c in coroutines.ToList())
				if (c.waitingFor is WaitForEndOfFrame) Step(c);
			foreach (var d in toDestroy.ToList())
				if (Time.time >= d.at) { toDestroy.Remove(d); DestroyNow(d.obj); }
			objects.RemoveAll(g => g.destroyed);
			Input.EndFrame();
			if (pendingScene != null)
			{
				string s = pendingScene;
				pendingScene = null;
				LoadScene(s, true);
			}
		}

		static List<MonoBehaviour> Running() => All().Where(g => g.activeInHierarchy)
			.SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.enabled && !b.destroyed).ToList();

		internal static void Added(Component c)
		{
			if (!loading && c is MonoBehaviour b && c.gameObject.inWorld && c.gameObject.activeInHierarchy) AwakeOne(b);
		}
		internal static void Activated(GameObject g)
		{
			if (!loading && g.inWorld) Awaken(g);
		}
		internal static void Deactivated(GameObject g)
		{
			var gone = new HashSet<MonoBehaviour>(g.GetComponentsInChildren<MonoBehaviour>(true));
			coroutines.RemoveAll(c => gone.Contains(c.owner));
		}
		static void Awaken(GameObject g)
		{
			foreach (var b in g.GetComponentsInChildren<MonoBehaviour>()) AwakeOne(b);
		}
		static void AwakeOne(MonoBehaviour b)
		{
			if (b.awoken || b.destroyed) return;
			b.awoken = true;
			Call(b, "Awake", null);
		}

		internal static MethodInfo Method(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			return methods[(type, name)] = m;
		}

		/// Calls a method by name, as the engine sends its messages; a returned IEnumerator runs as a coroutine.
		internal static void Call(MonoBehaviour b, string name, object[] args)
		{
			var m = Method(b.GetType(), name);
			if (m == null) return;
			int n = m.GetParameters().Length;
			object[] a = n == 0 ? null : Enumerable.Range(0, n).Select(i => args != null && i < args.Length ? args[i] : null).ToArray();
			try
			{
				if (m.Invoke(b, a) is IEnumerator routine) StartCoroutine(b, routine, name);
			}
			catch (TargetInvocationException e) { Fail(e.InnerException); }
		}

		static void Fail(Exception e)
		{
			errors.Add(e);
			Debug.LogError(e.GetType().Name + ": " + e.Message + " " + string.Join(" ", (e.StackTrace ?? "").Split('\n').Select(l => l.Trim()).Where(l => !l.StartsWith("at System.")).Take(3)));
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			var c = new Coroutine { owner = owner, routine = routine, method = method };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			if (!coroutines.Contains(c)) return;
			if (!c.owner || !c.owner.gameObject.activeInHierarchy) { coroutines.Remove(c); c.done = true; return; }
			if (c.steppedFrame == frame && c.moved) return;
			switch (c.waitingFor)
			{
				case WaitForSeconds w when Time.time < c.resumeAt: return;
				case Coroutine inner when !inner.done: return;
			}
			c.steppedFrame = frame;
			c.moved = true;
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Fail(e); more = false; }
			if (!more) { coroutines.Remove(c); c.done = true; return; }
			c.waitingFor = c.routine.Current;
			if (c.waitingFor is WaitForSeconds ws) c.resumeAt = Time.time + ws.seconds;
		}

		internal static void Destroy(Object obj, float t)
		{
			if (!ReferenceEquals(obj, null)) toDestroy.Add((obj, Time.time + t));
		}

		static void DestroyNow(Object obj)
		{
			// No OnDisable or OnDestroy is sent here, while Unity sends both to the scripts of
			// what it destroys.
			if (obj.destroyed) return;
			if (obj is GameObject g)
			{
				foreach (Transform child in g.transform) DestroyNow(child.gameObject);
				foreach (var c in g.components) c.destroyed = true;
				g.destroyed = true;
				g.transform.parent?.children.Remove(g.transform);
				coroutines.RemoveAll(c => c.owner.gameObject == (object)g);
			}
			else if (obj is Component c)
			{
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				coroutines.RemoveAll(x => x.owner == (object)c);
			}
			else obj.destroyed = true;
		}
	}

	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string method;
		internal object waitingFor;
		internal float resumeAt;
		internal int steppedFrame;
		internal bool moved, done;
	}
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
	}

	public class SerializeField : Attribute { }
	public class ExecuteInEditMode : Attribute { }
	public class PropertyAttribute : Attribute { }
	/// <summary>
	/// The type is not stored, so nothing can read it, while Unity adds the named component when
	/// the script is added.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute { public RequireComponent(Type type) { } }

	public static class Debug
	{
		/// Where the log goes; the start program prints it.
		public static Action<string> sink = Console.WriteLine;
		public static void Log(object message) => sink(message?.ToString() ?? "Null");
		public static void LogError(object message) => sink("ERROR: " + message);
	}

	public enum RuntimePlatform { WindowsEditor, Android, IPhonePlayer }

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		public static int loadedLevel { get; internal set; }
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "railcart");
		public static void LoadLevel(string name) => Engine.RequestLoad(name);
		public static void LoadLevel(int index) => Engine.RequestLoad(Engine.SceneName(index));
		/// The engine writes the saved settings when the application quits.
		public static void Quit()
		{
			PlayerPrefs.Save();
			Engine.quitRequested = true;
			Debug.Log("[application] quit");
		}
		/// Writes a blank image file: there is no renderer to capture.
		public static void CaptureScreenshot(string fileName)
		{
			string path = Path.IsPathRooted(fileName) ? fileName : Path.Combine(persistentDataPath, fileName);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			// The file has zero bytes, so it is not the PNG that Unity's capture writes.
			File.WriteAllBytes(path, new byte[0]);
		}
	}

	/// Saved settings, kept in a file under persistentDataPath.
	public static class PlayerPrefs
	{
		/// <summary>
		/// Only ints are kept, while Unity's PlayerPrefs also stores floats and strings.
		/// </summary>
		static Dictionary<string, int> values;
		static string loadedFrom;
		static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");
		static Dictionary<string, int> Values
		{
			get
			{
				if (values == null || loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					values = File.Exists(FilePath)
						? File.ReadAllLines(FilePath).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
						: new Dictionary<string, int>();
				}
				return values;
			}
		}
		public static IReadOnlyDictionary<string, int> All => Values;
		/// Forgets what was not saved, as a fresh start of the program does.
		internal static void Unload() => values = null;
		public static int GetInt(string key) => GetInt(key, 0);
		public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out int v) ? v : defaultValue;
		public static void SetInt(string key, int value) => Values[key] = value;
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(FilePath, Values.Select(p => p.Key + "=" + p.Value));
		}
	}

	public static class Resources
	{
		/// The folder that holds the game's Resources; the start program sets it.
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		public static Object[] LoadAll(string path)
		{
			string dir = Path.Combine(root, path);
			if (!Directory.Exists(dir)) return new Object[0];
			return Directory.GetFiles(dir).OrderBy(f => f).Select(f =>
			{
				if (!loaded.TryGetValue(f, out var o))
					loaded[f] = o = new AudioClip { name = Path.GetFileNameWithoutExtension(f) };
				return o;
			}).ToArray();
		}
	}

	public struct Resolution
	{
		public int width, height, refreshRate;
		public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
	}

	public static class Screen
	{
		public static int width { get; private set; } = 720;
		public static int height { get; private set; } = 1280;
		/// <summary>
		/// The dpi is fixed at 320 whatever the resolution, unlike Unity, which reports the
		/// device's value.
		/// </summary>
		public static float dpi => 320f;
		public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
		public static void SetResolution(int w, int h, bool fullscreen, int preferredRefreshRate = 0)
		{
			// fullscreen and preferredRefreshRate are ignored, and refreshRate is always reported
			// as 60.
			width = w; height = h;
		}
	}

	public enum KeyCode { None, Escape }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// Input that the start program sets each frame: one finger, which is also the mouse.
	public static class Input
	{
		static bool held, down, up, mouse;
		static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
		public static Vector3 mousePosition { get; private set; }
		public static int touchCount => !mouse && (held || up) ? 1 : 0;

		/// A finger goes down at pos; with mouse, the mouse button of a device that has no touch.
		public static void Press(Vector2 pos, bool mouse = false) { Input.mouse = mouse; mousePosition = pos; down = !held; held = true; }
		public static void Move(Vector2 pos) => mousePosition = pos;
		public static void Release() { if (held) up = true; held = false; }
		public static void KeyUp(KeyCode key) => keysUp.Add(key);
		internal static void EndFrame() { down = false; up = false; keysUp.Clear(); }
		internal static void Clear() { held = down = up = mouse = false; keysUp.Clear(); mousePosition = Vector3.zero; }

		public static bool GetMouseButton(int button) => button == 0 && held;
		public static bool GetMouseButtonDown(int button) => button == 0 && down;
		public static bool GetMouseButtonUp(int button) => button == 0 && up;
		public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);
		/// <summary>
		/// A held finger reports Moved every frame even when it stays still, where Unity reports
		/// Stationary.
		/// </summary>
		public static Touch GetTouch(int index) => index >= touchCount ? throw new ArgumentException("Index out of bounds.") : new Touch
		{
			fingerId = index,
			position = mousePosition,
			phase = down ? TouchPhase.Began : up ? TouchPhase.Ended : TouchPhase.Moved
		};
	}
}
