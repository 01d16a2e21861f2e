// Stand-in of the Unity engine, written for this project's calls: Transform (hierarchy and position, rotation, scale).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Has fewer members than Unity's Transform: no SetParent, Find, GetChild or enumeration of
	/// children.
	/// </summary>
	public class Transform : Component
	{
		internal Vector3 lp;
		internal Quaternion lr = Quaternion.identity;
		internal Vector3 ls = Vector3.one;
		internal Transform par;
		internal readonly List<Transform> children = new List<Transform>();

		internal Transform() { }

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public int childCount { get { return children.Count; } }

		// World = the parents' translation, rotation and scale applied in turn.
		public Vector3 position
		{
			get { return par == null ? lp : par.TransformPoint(lp); }
			set { lp = par == null ? value : par.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return par == null ? lr : par.rotation * lr; }
			set { lr = par == null ? value : Quaternion.Inverse(par.rotation) * value; }
		}

		public Vector3 lossyScale { get { return par == null ? ls : Vector3.Scale(par.lossyScale, ls); } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = lp + lr * Vector3.Scale(ls, p);
			return par == null ? v : par.TransformPoint(v);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(lr) * ((par == null ? p : par.InverseTransformPoint(p)) - lp);
			return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(d, Vector3.up);
		}

		// Keeps the world position, rotation and scale, as Unity's parent setter does.
		public Transform parent
		{
			get { return par; }
			set
			{
				if (par == value) return;
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				bool was = go.activeInHierarchy;
				par?.children.Remove(this);
				par = value;
				value?.children.Add(this);
				position = p;
				rotation = r;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				ls = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
				if (was != go.activeInHierarchy)
				{
					if (was) Engine.Deactivate(go);
					else Engine.Activate(go);
				}
			}
		}
	}
}
