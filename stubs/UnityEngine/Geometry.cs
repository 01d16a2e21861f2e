// Stand-in of the Unity engine, written for this project's calls: Rect, Bounds, Ray, RaycastHit.

namespace UnityEngine
{
	// Nothing reads a rect's values: no GUI is drawn and nothing is rendered.
	public struct Rect
	{
		public Rect(float x, float y, float width, float height)
		{
		}
	}

	public struct Bounds
	{
		Vector3 min, max;

		public Bounds(Vector3 center, Vector3 size)
		{
			min = center - size * 0.5f;
			max = center + size * 0.5f;
		}

		public bool IntersectRay(Ray ray)
		{
			return Physics.Hit(ray, min, max);
		}
	}

	public struct Ray
	{
		internal Vector3 origin, direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}

	// The scripts only ask whether something was hit.
	public struct RaycastHit
	{
	}
}
