using System;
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
	}
}
