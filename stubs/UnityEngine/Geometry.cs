// Stand-in of the Unity engine, written for this project's calls: Rect, Bounds, Ray, RaycastHit.
using System;

namespace UnityEngine
{
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
	}

	public struct Bounds
	{
		public Vector3 center;
		public Vector3 extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			extents = size * 0.5f;
		}

		public Vector3 size
		{
			get { return extents * 2f; }
			set { extents = value * 0.5f; }
		}

		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }

		// slab test
		public bool IntersectRay(Ray ray)
		{
			float tmin = 0f, tmax = float.MaxValue;
			Vector3 lo = min, hi = max, o = ray.origin, d = ray.direction;
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, los = { lo.x, lo.y, lo.z }, his = { hi.x, hi.y, hi.z };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(ds[i]) < 1e-9f)
				{
					if (os[i] < los[i] || os[i] > his[i])
						return false;
					continue;
				}
				float t1 = (los[i] - os[i]) / ds[i], t2 = (his[i] - os[i]) / ds[i];
				if (t1 > t2)
				{
					float t = t1;
					t1 = t2;
					t2 = t;
				}
				tmin = Math.Max(tmin, t1);
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax)
					return false;
			}
			return true;
		}
	}

	public struct Ray
	{
		Vector3 dir;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			dir = direction.normalized;
		}

		public Vector3 origin { get; set; }
		public Vector3 direction { get { return dir; } set { dir = value.normalized; } }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}
}
