// Part of a plain stand-in for the Unity engine: cameras, renderers, lights, animators, particles,
// sound and the UI. There is no renderer, mixer or animation player: each keeps what the scripts set
// on it, so that the start program can print it.
using System.Collections.Generic;

namespace UnityEngine
{
	/// The sounds are blank placeholders: each counts as lasting one second.
	public class AudioClip : Object { public float length { get; internal set; } = 1f; }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool mute, loop;
		bool playing, paused;
		float oneShotEnd = -1f;
		/// The clips played as one-shots, newest last, and the volume each played at.
		[System.NonSerialized] public readonly List<string> oneShots = new List<string>();
		[System.NonSerialized] public readonly List<float> oneShotVolumes = new List<float>();
		/// True while the clip plays, and while a one-shot still sounds.
		public bool isPlaying => playing || Time.time < oneShotEnd;
		public void Play() { playing = true; paused = false; }
		public void Stop() { playing = false; paused = false; oneShotEnd = -1f; }
		public void Pause() { if (playing) { playing = false; paused = true; } }
		public void UnPause() { if (paused) { playing = true; paused = false; } }
		public void PlayOneShot(AudioClip c) => PlayOneShot(c, 1f);
		public void PlayOneShot(AudioClip c, float volumeScale)
		{
			oneShots.Add(c?.name);
			oneShotVolumes.Add(volume * volumeScale);
			if (c != null) oneShotEnd = Mathf.Max(oneShotEnd, Time.time + c.length);
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>();

		public Ray ScreenPointToRay(Vector3 p) => new Ray(transform.position, ScreenToWorldPoint(new Vector3(p.x, p.y, 1f)) - transform.position);

		/// A plain perspective camera: z is the distance in front of the camera.
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float h = System.MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * 2f, w = h * Screen.width / Screen.height;
			var local = new Vector3((p.x / Screen.width - 0.5f) * w * p.z, (p.y / Screen.height - 0.5f) * h * p.z, p.z);
			return transform.position + transform.rotation * local;
		}

		/// Where a world point shows on the screen: what a finger taps to touch it.
		public Vector3 WorldToScreenPoint(Vector3 world)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
			float h = System.MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * 2f, w = h * Screen.width / Screen.height;
			return new Vector3((local.x / (local.z * w) + 0.5f) * Screen.width, (local.y / (local.z * h) + 0.5f) * Screen.height, local.z);
		}
	}

	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
	public class Canvas : Behaviour { public RenderMode renderMode; }
	public class RectTransform : Transform { }

	public class Material : Object
	{
		public Color color = Color.white;
		public Material(Material source) { if (source != null) { color = source.color; name = source.name; } }
		public Material(string name) { this.name = name; }
	}

	public class Renderer : Component
	{
		bool _enabled = true;
		Material _material;
		[System.NonSerialized] bool ownMaterial;
		public bool enabled { get => _enabled; set => _enabled = value; }
		public string sortingLayerName = "Default";
		public int sortingOrder;
		public Material sharedMaterial { get => _material; set { _material = value; ownMaterial = false; } }
		public Material material
		{
			get
			{
				if (!ownMaterial) { _material = new Material(_material); ownMaterial = true; }
				return _material;
			}
			set { _material = value; ownMaterial = false; }
		}
	}
	public class MeshRenderer : Renderer { }
	public class SpriteRenderer : Renderer { }
	public class TrailRenderer : Renderer { public float time; }

	public class TextMesh : Component { public string text = ""; }

	public enum LightShadows { None, Hard, Soft }
	public class Light : Behaviour
	{
		public float intensity = 1f;
		public LightShadows shadows;
	}

	public static class RenderSettings
	{
		public static bool fog;
		public static Color fogColor;
		public static float fogStartDistance, fogEndDistance;
	}

	public class Animator : Behaviour
	{
		/// The triggers set since the last Rebind, oldest first, and the bools.
		[System.NonSerialized] public readonly List<string> triggers = new List<string>();
		[System.NonSerialized] public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		/// Animation events of the clips: setting the trigger sends the method to this object's
		/// scripts after the delay (scaled time), as an event on the clip's timeline does.
		public readonly List<(string trigger, string method, float delay)> events = new List<(string, string, float)>();
		public void SetTrigger(string name)
		{
			triggers.Add(name);
			foreach (var e in events)
				if (e.trigger == name)
					foreach (var b in GetComponents<MonoBehaviour>())
						if (Engine.Method(b.GetType(), e.method) != null) Engine.invokes.Add((b, e.method, Time.time + e.delay));
			var parts = motions.FindAll(x => x.trigger == name);
			var owner = GetComponent<MonoBehaviour>();
			if (parts.Count == 0 || owner == null) return;
			StopMotion();
			Engine.StartCoroutine(owner, Motion(parts), "(Animator)");
		}
		/// Root motion of the clips: setting the trigger moves the object by `move` (in its own axes)
		/// over `time` seconds, then sends `method` (if any) with its float, as an event at the clip's end;
		/// a clip of several parts plays them in turn.
		public readonly List<(string trigger, Vector3 move, float time, string method, float arg)> motions = new List<(string, Vector3, float, string, float)>();
		System.Collections.IEnumerator Motion(List<(string trigger, Vector3 move, float time, string method, float arg)> parts)
		{
			foreach (var (_, move, time, method, arg) in parts)
			{
				for (float t = 0f; t < time; )
				{
					yield return null;
					float dt = Mathf.Min(Time.deltaTime, time - t);
					t += dt;
					transform.Translate(move * (dt / time));
				}
				if (method != null) gameObject.SendMessage(method, arg);
			}
		}
		void StopMotion() => Engine.coroutines.RemoveAll(c => c.method == "(Animator)" && c.owner.gameObject == gameObject);
		public void SetBool(string name, bool value) => bools[name] = value;
		public void Rebind() { triggers.Clear(); bools.Clear(); StopMotion(); }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public float startLifetime = 1f;
		/// How many particles were emitted in all: there is no particle to draw.
		public int emitted;
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
		public void Clear() { }
		public void Emit(int count) => emitted += count;
	}

	public class Texture : Object { }
	public enum TextureFormat { RGB24, RGBA32 }
	public class Texture2D : Texture
	{
		public int width, height;
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; }
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour { public Color color = Color.white; }
	public class Text : Graphic { public string text = ""; }
	public class Image : Graphic { public float fillAmount = 1f; }
	public class RawImage : Graphic { public Texture texture; }
	public class Shadow : Behaviour { public Color effectColor; }
	public class Outline : Shadow { }
	public class Selectable : Behaviour { public bool interactable = true; }
	public class Button : Selectable { }
	public class Slider : Selectable { public float value; }
	public class Scrollbar : Selectable { public float size; }
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : Behaviour
	{
		static EventSystem instance;
		/// Set by the start program when a tap lands on a button.
		public static bool pointerOverUI;
		public static EventSystem current => instance ??= new EventSystem();
		public bool IsPointerOverGameObject() => pointerOverUI;
		public bool IsPointerOverGameObject(int pointerId) => pointerOverUI;
	}
}
