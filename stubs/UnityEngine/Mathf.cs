// Stand-in of the Unity engine, written for this project's calls: Mathf and Random.
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float Deg2Rad = (float)Math.PI / 180f;

		public static float Abs(float f) { return Math.Abs(f); }
		public static float Min(float a, float b) { return a < b ? a : b; }

		public static float Clamp01(float v)
		{
			return v < 0f ? 0f : (v > 1f ? 1f : v);
		}

		public static float Lerp(float a, float b, float t)
		{
			return a + (b - a) * Clamp01(t);
		}

		public static float SmoothStep(float from, float to, float t)
		{
			t = Clamp01(t);
			t = -2f * t * t * t + 3f * t * t;
			return to * t + from * (1f - t);
		}
	}

	public static class Random
	{
		static System.Random rng = new System.Random();

		// max excluded, as Unity's int Range
		public static int Range(int min, int max)
		{
			if (max <= min)
				return min;
			lock (rng) return rng.Next(min, max);
		}

		public static float Range(float min, float max)
		{
			// NextDouble stays below 1, so max is never returned, unlike Unity's float Range,
			// which includes max.
			lock (rng) return min + (max - min) * (float)rng.NextDouble();
		}
	}
}
