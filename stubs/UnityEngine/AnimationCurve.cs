// Stand-in of the Unity engine, written for this project's calls: Keyframe and AnimationCurve.

namespace UnityEngine
{
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	public class AnimationCurve
	{
		Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		// Hermite spline through the keys (in time order) with their tangents; clamped outside the first and last key.
		public float Evaluate(float t)
		{
			int n = keys.Length;
			if (t <= keys[0].time)
				return keys[0].value;
			if (t >= keys[n - 1].time)
				return keys[n - 1].value;
			int i = 0;
			while (t > keys[i + 1].time)
				i++;
			Keyframe a = keys[i], b = keys[i + 1];
			float dt = b.time - a.time;
			float s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent
				+ (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * dt * b.inTangent;
		}
	}
}
