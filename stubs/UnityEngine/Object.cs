// Stand-in of the Unity engine, written for this project's calls: Object (name, null checks, Instantiate, Destroy, find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string _name = "";

		public string name
		{
			get { return this is Component c && !ReferenceEquals(c.go, null) ? c.go.name : _name; }
			set { if (this is Component c && !ReferenceEquals(c.go, null)) c.go.name = value; else _name = value ?? ""; }
		}

		static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b) { return Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !Dead(o); }
		public override bool Equals(object o) { return o is Object u ? this == u : o == null && destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Engine.Destroy(obj); }

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }

		// Components of the type on active scene objects, in creation order.
		internal static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (GameObject g in Engine.objects)
			{
				if (g.destroyed || !g.activeInHierarchy) continue;
				foreach (Component c in g.components) if (type.IsInstanceOfType(c)) list.Add(c);
			}
			Array a = Array.CreateInstance(type, list.Count);
			for (int i = 0; i < list.Count; i++) a.SetValue(list[i], i);
			return (Object[])a;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		// Copies the object tree; fields pointing into the original tree point into the copy (see Copy).
		public static Object Instantiate(Object original)
		{
			if (Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			// Only a GameObject can be copied here: passing a component throws
			// InvalidCastException, while Unity copies that component's object and returns the
			// matching component of the copy.
			var src = (GameObject)original;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<(Component, Component)>();
			var made = new List<GameObject>();
			GameObject root = CloneTree(src, null, map, pairs, made);
			root.name = src.name + "(Clone)";
			root.transform.localPosition = src.transform.position;
			root.transform.localRotation = src.transform.rotation;
			foreach (var (a, b) in pairs) CopyFields(a, b, a.GetType(), map);
			foreach (GameObject g in made) Engine.Register(g);
			Engine.Activate(root);
			return root;
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs, List<GameObject> made)
		{
			var g = new GameObject(src.name, false);
			made.Add(g);
			g.self = src.self;
			g.tag = src.tag;
			g.layer = src.layer;
			map[src] = g;
			Transform t = g.transform, st = src.transform;
			map[st] = t;
			t.lp = st.lp;
			t.lr = st.lr;
			t.ls = st.ls;
			if (parent != null)
			{
				t.par = parent;
				parent.children.Add(t);
			}
			foreach (Component c in src.components)
			{
				if (c is Transform) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = g;
				g.components.Add(n);
				map[c] = n;
				pairs.Add((c, n));
			}
			foreach (Transform ch in st.children) CloneTree(ch.go, t, map, pairs, made);
			return g;
		}

		// All instance fields are copied. Lists and arrays get new copies; BCL containers
		// (dictionaries, sets) keep the copy's own initial value, as Unity does for fields it does
		// not serialize.
		static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map)
		{
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				// Private, unmarked fields are copied too, unlike Unity, which copies only
				// serialized fields (public ones and those marked SerializeField) and leaves the
				// others at the copy's initial values.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(src);
					if (v == null || v is string || v is Object || v is IList || v is Delegate || v.GetType().IsValueType || !Bcl(v.GetType()))
						f.SetValue(dst, Map(v, map));
				}
			}
		}

		static bool Bcl(Type t) { return (t.Namespace ?? "").StartsWith("System"); }

		static object Map(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (map.TryGetValue(v, out object m)) return m;
			if (v is Object) return v;
			if (v is Array arr)
			{
				Array na = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
				map[v] = na;
				for (int i = 0; i < arr.Length; i++) na.SetValue(Map(arr.GetValue(i), map), i);
				return na;
			}
			if (v is IList list && v.GetType().IsGenericType)
			{
				var nl = (IList)Activator.CreateInstance(v.GetType());
				map[v] = nl;
				foreach (object e in list) nl.Add(Map(e, map));
				return nl;
			}
			if (v is Delegate d && d.GetInvocationList().Length == 1 && d.Target is Object && map.TryGetValue(d.Target, out object nt))
				return Delegate.CreateDelegate(d.GetType(), nt, d.Method);
			return v;
		}
	}
}
