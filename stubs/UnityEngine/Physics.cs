// Part of a plain stand-in for the Unity engine: the least physics that lets the scripts run.
// Colliders are spheres and boxes with axis-aligned bounds; each fixed step moves the rigidbodies,
// then a new overlap sends OnCollisionEnter or OnTriggerEnter and a lasting one OnTriggerStay.
// There is no solver: nothing is pushed apart; only a body with gravity lands on what is under it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public struct Bounds
	{
		public Vector3 min, max;
		public bool Intersects(Bounds o) => min.x <= o.max.x && max.x >= o.min.x && min.y <= o.max.y && max.y >= o.min.y && min.z <= o.max.z && max.z >= o.min.z;
		public Vector3 center => (min + max) * 0.5f;
	}

	public class Collider : Component
	{
		bool _enabled = true;
		public bool enabled { get => _enabled; set => _enabled = value; }
		public bool isTrigger;
		public Vector3 center;
		public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
		internal virtual Bounds WorldBounds()
		{
			Vector3 c = transform.TransformPoint(center);
			return new Bounds { min = c, max = c };
		}
		internal bool Live => enabled && !destroyed && gameObject.activeInHierarchy && gameObject.inWorld;
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
		internal override Bounds WorldBounds()
		{
			Vector3 c = transform.TransformPoint(center), s = transform.lossyScale;
			float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			return new Bounds { min = c - Vector3.one * r, max = c + Vector3.one * r };
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		internal override Bounds WorldBounds()
		{
			Vector3 c = transform.TransformPoint(center), h = Vector3.Scale(transform.lossyScale, size) * 0.5f;
			Quaternion q = transform.rotation;
			Vector3 e = Vector3.zero;
			foreach (var axis in new[] { new Vector3(h.x, 0, 0), new Vector3(0, h.y, 0), new Vector3(0, 0, h.z) })
			{
				Vector3 a = q * axis;
				e += new Vector3(Mathf.Abs(a.x), Mathf.Abs(a.y), Mathf.Abs(a.z));
			}
			return new Bounds { min = c - e, max = c + e };
		}
	}

	public class Rigidbody : Component
	{
		/// <summary>
		/// angularVelocity is stored but never applied, so bodies never turn here, and there is no
		/// mass or drag as in Unity.
		/// </summary>
		public Vector3 velocity, angularVelocity;
		public bool useGravity = true, isKinematic;
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic) return;
			switch (mode)
			{
				// With no mass here, Force acts as Acceleration and Impulse as VelocityChange,
				// while Unity divides Force and Impulse by the body's mass.
				case ForceMode.Force: case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
				default: velocity += force; break;
			}
		}
		/// <summary>
		/// The position is set at once, while Unity's MovePosition moves the body during the next
		/// physics step.
		/// </summary>
		public void MovePosition(Vector3 position) => transform.position = position;
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject => collider.gameObject;
		public Transform transform => collider.transform;
		public ContactPoint[] contacts { get; internal set; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Transform transform => collider?.transform;
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
	}

	public struct LayerMask
	{
		static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		public int value;
		public static int NameToLayer(string name)
		{
			// An unknown name is appended and gets a new index, where Unity returns -1 for a layer
			// that is not defined.
			if (!names.Contains(name)) names.Add(name);
			return names.IndexOf(name);
		}
		public static implicit operator int(LayerMask m) => m.value;
		public static implicit operator LayerMask(int v) => new LayerMask { value = v };
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
		static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();

		/// What the project's layer matrix leaves out: the start program sets it.
		public static void IgnoreLayerCollision(int a, int b, bool ignore = true)
		{
			if (ignore) { ignored.Add((a, b)); ignored.Add((b, a)); }
			else { ignored.Remove((a, b)); ignored.Remove((b, a)); }
		}
		internal static void Clear() => touching.Clear();

		internal static void Step(float dt)
		{
			var colliders = Engine.All().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled).ToList();
			foreach (var rb in colliders.Select(c => c.attachedRigidbody).Where(r => r != null && !r.isKinematic).Distinct().ToList())
			{
				if (rb.useGravity) rb.velocity += gravity * dt;
				Vector3 move = rb.velocity * dt;
				if (rb.useGravity && move.y < 0f) move.y = Land(rb, move.y, colliders);
				rb.transform.position += move;
			}
			var bounds = colliders.ToDictionary(c => c, c => c.WorldBounds());
			var moving = colliders.Where(c => c.attachedRigidbody != null).ToList();
			var now = new HashSet<(Collider, Collider)>();
			foreach (var a in moving)
				foreach (var b in colliders)
				{
					if (a == b || a.attachedRigidbody == b.attachedRigidbody || b.attachedRigidbody != null && now.Contains((b, a))) continue;
					if (ignored.Contains((a.gameObject.layer, b.gameObject.layer)) || !bounds[a].Intersects(bounds[b])) continue;
					now.Add((a, b));
				}
			foreach (var (a, b) in now)
			{
				bool isNew = !touching.Contains((a, b)) && !touching.Contains((b, a));
				if (!a.Live || !b.Live) continue;
				if (a.isTrigger || b.isTrigger)
				{
					string msg = isNew ? "OnTriggerEnter" : "OnTriggerStay";
					Send(a, msg, b);
					Send(b, msg, a);
				}
				else if (isNew)
				{
					// A kinematic body gets OnCollisionEnter against a static collider here, which
					// Unity does not send, and the contact point is the centre of the overlap of
					// the two bounds rather than a point on the surfaces.
					Vector3 point = Overlap(bounds[a], bounds[b]);
					Send(a, "OnCollisionEnter", new Collision { collider = b, contacts = new[] { new ContactPoint { point = point } } });
					Send(b, "OnCollisionEnter", new Collision { collider = a, contacts = new[] { new ContactPoint { point = point } } });
				}
			}
			touching.Clear();
			touching.UnionWith(now);
		}

		/// The one thing taken from a solver: a falling body stops on the top of a solid collider
		/// without a body that it was above (a cart on the ground); off its edge it falls on.
		static float Land(Rigidbody rb, float dy, List<Collider> colliders)
		{
			foreach (var c in colliders.Where(c => c.attachedRigidbody == rb && !c.isTrigger))
			{
				Bounds b = c.WorldBounds();
				foreach (var s in colliders.Where(s => s.attachedRigidbody == null && !s.isTrigger && !ignored.Contains((c.gameObject.layer, s.gameObject.layer))))
				{
					Bounds g = s.WorldBounds();
					if (b.min.x < g.max.x && b.max.x > g.min.x && b.min.z < g.max.z && b.max.z > g.min.z && b.min.y >= g.max.y - 1e-4f && b.min.y + dy < g.max.y)
					{
						dy = Mathf.Min(0f, g.max.y - b.min.y);
						rb.velocity = new Vector3(rb.velocity.x, 0f, rb.velocity.z);
					}
				}
			}
			return dy;
		}

		static Vector3 Overlap(Bounds a, Bounds b) => new Vector3(
			Mathf.Max(a.min.x, b.min.x) + Mathf.Min(a.max.x, b.max.x), Mathf.Max(a.min.y, b.min.y) + Mathf.Min(a.max.y, b.max.y),
			Mathf.Max(a.min.z, b.min.z) + Mathf.Min(a.max.z, b.max.z)) * 0.5f;

		static void Send(Collider to, string message, object arg)
		{
			if (!to.Live) return;
			GameObject target = to.attachedRigidbody?.gameObject ?? to.gameObject;
			var list = to.gameObject.components.OfType<MonoBehaviour>().ToList();
			if (target != to.gameObject) list.AddRange(target.components.OfType<MonoBehaviour>());
			foreach (var m in list) Engine.Call(m, message, new[] { arg });
		}

		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = ~0)
		{
			hit = default;
			float best = maxDistance;
			foreach (var c in Engine.All().Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0).SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled))
			{
				// A sphere or a rotated box is hit on its axis-aligned bounds here, so a ray can
				// hit a corner that Unity's exact shapes leave out.
				Bounds b = c.WorldBounds();
				if (Inside(ray.origin, b)) continue;
				float tmin = 0f, tmax = best;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++)
				{
					float o = i == 0 ? ray.origin.x : i == 1 ? ray.origin.y : ray.origin.z;
					float d = i == 0 ? ray.direction.x : i == 1 ? ray.direction.y : ray.direction.z;
					float lo = i == 0 ? b.min.x : i == 1 ? b.min.y : b.min.z, hi = i == 0 ? b.max.x : i == 1 ? b.max.y : b.max.z;
					if (Mathf.Abs(d) < 1e-8f) { miss = o < lo || o > hi; continue; }
					float t1 = (lo - o) / d, t2 = (hi - o) / d;
					if (t1 > t2) (t1, t2) = (t2, t1);
					tmin = Mathf.Max(tmin, t1);
					tmax = Mathf.Min(tmax, t2);
					miss = tmin > tmax;
				}
				if (miss || tmin > best) continue;
				best = tmin;
				hit = new RaycastHit { collider = c, point = ray.GetPoint(tmin), distance = tmin };
			}
			return hit.collider != null;
		}

		// A ray that starts inside a collider does not hit it, as in the engine.
		static bool Inside(Vector3 p, Bounds b) => p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y && p.z >= b.min.z && p.z <= b.max.z;
	}
}
