using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// A compact way for the scene builders to make objects: names, tags, layers, children,
	/// components with their Inspector values, colliders and prefabs. Art is left blank.
	static class B
	{
		public static GameObject Obj(string name, GameObject parent = null, string tag = null, string layer = null, Vector3? at = null, bool active = true)
		{
			var g = new GameObject(name);
			if (parent != null) g.transform.SetParent(parent.transform, false);
			if (tag != null) g.tag = tag;
			if (layer != null) g.layer = LayerMask.NameToLayer(layer);
			if (at != null) g.transform.localPosition = at.Value;
			if (!active) g.SetActive(false);
			return g;
		}

		public static GameObject Prefab(string name, string tag = null, string layer = null)
		{
			var g = Engine.Prefab(name);
			if (tag != null) g.tag = tag;
			if (layer != null) g.layer = LayerMask.NameToLayer(layer);
			return g;
		}

		public static GameObject Child(this GameObject g, string name, string tag = null, string layer = null, Vector3? at = null, bool active = true)
			=> Obj(name, g, tag, layer, at, active);

		public static T Add<T>(this GameObject g, Action<T> set = null) where T : Component
		{
			var c = g.AddComponent<T>();
			set?.Invoke(c);
			return c;
		}

		public static GameObject Box(this GameObject g, float x = 1f, float y = 1f, float z = 1f, bool trigger = false)
		{
			g.Add<BoxCollider>(c => { c.size = new Vector3(x, y, z); c.isTrigger = trigger; });
			return g;
		}

		public static GameObject Sphere(this GameObject g, float radius = 0.5f, bool trigger = false)
		{
			g.Add<SphereCollider>(c => { c.radius = radius; c.isTrigger = trigger; });
			return g;
		}

		public static GameObject Body(this GameObject g, bool gravity = false, bool kinematic = false)
		{
			g.Add<Rigidbody>(r => { r.useGravity = gravity; r.isKinematic = kinematic; });
			return g;
		}

		/// A child holding a particle system, found by name by the scripts.
		public static ParticleSystem Particle(this GameObject g, string name) => g.Child(name).Add<ParticleSystem>();

		/// A UI child with a Text.
		public static Text Text(this GameObject g, string name, string text = "") => g.Child(name).Add<Text>(t => t.text = text);

		/// Gives a button one more list of calls that a press makes: its onClick, or an event trigger's
		/// pointer down or up. Adds the Button when it has none.
		public static GameObject OnClick(this GameObject g, params Call[] calls)
		{
			if (g.GetComponent<Button>() == null) g.Add<Button>();
			g.Add<Press>().calls.AddRange(calls);
			return g;
		}

		/// The settings buttons of the title's and the pause screens, each calling the method of its setting.
		public static void SettingButtons(Component ui, Image mute, Image lowBattery, Text quality, Text buttonPos)
		{
			mute.gameObject.OnClick(Call(ui, "MuteSetting"));
			lowBattery.gameObject.OnClick(Call(ui, "LowBatterySetting"));
			quality.gameObject.OnClick(Call(ui, "GraphicQualitySetting"));
			buttonPos.gameObject.OnClick(Call(ui, "ChangeButtonPos"));
		}

		/// A call to a public method of that script; the typed arguments as `click` takes them.
		public static Call Call(Component target, string method, params object[] args) => new Call(target.GetType(), target, method, Args(args));
		/// A call to the script of that type that is in the scene when the button is pressed (a manager kept across scenes).
		public static Call Call<T>(string method, params object[] args) where T : Component => new Call(typeof(T), null, method, Args(args));
		static string[] Args(object[] args) => args.Select(a => Convert.ToString(a, CultureInfo.InvariantCulture)).ToArray();
	}

	record Call(Type Script, Component Target, string Method, string[] Args);

	/// One list of calls of a button, as a scene file holds it; a button may hold several (pointer down and up).
	class Press : MonoBehaviour
	{
		public readonly List<Call> calls = new List<Call>();
	}
}
