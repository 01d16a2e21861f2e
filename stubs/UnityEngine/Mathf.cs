// Stand-in of the Unity engine, written for this project's calls: Mathf and Random.
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;

		public static float Abs(float f) { return Math.Abs(f); }
		public static float Min(float a, float b) { return a < b ? a : b; }

		public static float Clamp(float v, float min, float max)
		{
			return v < min ? min : (v > max ? max : v);
		}

		public static float Clamp01(float v)
		{
			return Clamp(v, 0f, 1f);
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

		public static float value
		{
			get { lock (rng) return (float)rng.NextDouble(); }
		}

		// max excluded, as Unity's int Range
		public static int Range(int min, int max)
		{
			if (max <= min)
				return min;
			lock (rng) return rng.Next(min, max);
		}

		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}
	}
}
