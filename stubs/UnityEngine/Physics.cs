// Stand-in of the Unity engine, written for this project's calls: Collider, BoxCollider, Rigidbody and Physics (trigger pairs of boxes, Raycast).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// No simulation runs and only box colliders take part; a pair fires OnTriggerEnter alone, with
	/// no Stay or Exit, and needs no trigger flag, unlike Unity.
	/// </summary>
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		internal Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody r = t.gameObject.GetComponent<Rigidbody>();
					if (r != null) return r;
				}
				return null;
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		// The world box around center and size, through the transform.
		internal void Box(out Vector3 min, out Vector3 max)
		{
			Transform t = transform;
			Vector3 c = t.TransformPoint(center), h = Vector3.Scale(t.lossyScale, size) * 0.5f;
			Quaternion r = t.rotation;
			// Rotated boxes become their axis-aligned bounds, so they meet sooner than Unity's
			// exact shapes.
			Vector3 e = Abs(r * new Vector3(h.x, 0f, 0f)) + Abs(r * new Vector3(0f, h.y, 0f)) + Abs(r * new Vector3(0f, 0f, h.z));
			min = c - e;
			max = c + e;
		}

		static Vector3 Abs(Vector3 v) { return new Vector3(System.Math.Abs(v.x), System.Math.Abs(v.y), System.Math.Abs(v.z)); }
	}

	public class Rigidbody : Component
	{
		public bool useGravity = true;
		public bool isKinematic;
	}

	public static class Physics
	{
		struct Item
		{
			public BoxCollider c;
			public Rigidbody body;
			public Vector3 min, max;
		}

		static HashSet<(Collider, Collider)> last = new HashSet<(Collider, Collider)>();

		static List<Item> Boxes(bool bodies)
		{
			var list = new List<Item>();
			foreach (GameObject g in Engine.objects)
			{
				if (g.destroyed || !g.activeInHierarchy) continue;
				foreach (Component c in g.components)
					if (c is BoxCollider b && b.enabled && !b.destroyed)
					{
						var it = new Item { c = b, body = bodies ? b.attachedRigidbody : null };
						b.Box(out it.min, out it.max);
						list.Add(it);
					}
			}
			return list;
		}

		// A pair of boxes, one of them with a Rigidbody, that starts to overlap calls OnTriggerEnter on both.
		internal static void Triggers()
		{
			List<Item> all = Boxes(true);
			var now = new HashSet<(Collider, Collider)>();
			var enter = new List<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++)
			{
				if (all[i].body == null) continue;
				for (int j = 0; j < all.Count; j++)
				{
					if (all[j].body != null && j <= i || all[i].body == all[j].body || !Overlap(all[i], all[j])) continue;
					var pair = i < j ? (all[i].c, all[j].c) : (all[j].c, all[i].c);
					now.Add(pair);
					if (!last.Contains(pair)) enter.Add(pair);
				}
			}
			last = now;
			foreach (var (a, b) in enter)
			{
				Send(a, b);
				Send(b, a);
			}
		}

		static bool Overlap(Item a, Item b)
		{
			return a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y && a.min.z < b.max.z && b.min.z < a.max.z;
		}

		static void Send(Collider self, Collider other)
		{
			GameObject g = self.gameObject, body = self.attachedRigidbody?.gameObject;
			foreach (GameObject target in body == null || body == g ? new[] { g } : new[] { g, body })
				foreach (Component c in target.components.ToArray())
					if (c is MonoBehaviour mb && target.activeInHierarchy && !self.destroyed) Engine.Call(mb, "OnTriggerEnter", other);
		}

		/// <summary>
		/// hitInfo stays empty and a ray starting inside a box hits it, whereas Unity fills hitInfo
		/// and misses colliders holding the origin.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			foreach (Item it in Boxes(false))
				if (Hit(ray, it.min, it.max)) return true;
			return false;
		}

		// Slab test of a ray against a world box.
		internal static bool Hit(Ray ray, Vector3 min, Vector3 max)
		{
			float near = 0f, far = float.MaxValue;
			return Slab(ray.origin.x, ray.direction.x, min.x, max.x, ref near, ref far)
				&& Slab(ray.origin.y, ray.direction.y, min.y, max.y, ref near, ref far)
				&& Slab(ray.origin.z, ray.direction.z, min.z, max.z, ref near, ref far);
		}

		static bool Slab(float o, float d, float min, float max, ref float near, ref float far)
		{
			if (d == 0f) return o >= min && o <= max;
			float t1 = (min - o) / d, t2 = (max - o) / d;
			if (t1 > t2) (t1, t2) = (t2, t1);
			if (t1 > near) near = t1;
			if (t2 < far) far = t2;
			return near <= far;
		}
	}
}
