// Stand-in of the Unity engine, written for this project's calls: GameObject (activation, components, messages, find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool self = true;
		internal bool scene;
		readonly Transform tr;

		public string tag = "Untagged";
		public int layer;
		public Transform transform { get { return tr; } }

		public GameObject(string name) : this(name, true)
		{
			Engine.Register(this);
		}

		// scene false: a prefab template, or a copy not yet registered.
		internal GameObject(string name, bool scene)
		{
			this.name = name;
			tr = new Transform();
			tr.go = this;
			components.Add(tr);
		}

		public bool activeSelf { get { return self; } }

		public bool activeInHierarchy
		{
			get { return self && (tr.par == null || tr.par.go.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (self == value) return;
			bool was = activeInHierarchy;
			self = value;
			if (was == activeInHierarchy) return;
			if (value) Engine.Activate(this);
			else Engine.Deactivate(this);
		}

		public static GameObject Find(string name)
		{
			// Only an exact name match on an active object is found, unlike Unity's Find, which
			// also takes a hierarchy path such as parent/child.
			foreach (GameObject g in Engine.objects)
				if (!g.destroyed && g.name == name && g.activeInHierarchy) return g;
			return null;
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var g = new GameObject(type.ToString());
			g.AddComponent<MeshRenderer>();
			// A sphere gets a BoxCollider here, whereas Unity gives a sphere primitive a
			// SphereCollider, along with a MeshFilter.
			g.AddComponent<BoxCollider>();
			return g;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (scene && activeInHierarchy) Engine.Awake(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}


		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in components) if (c is T t && !c.destroyed) list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		// Depth first, each parent before its children; inactive objects only when asked.
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			if (includeInactive || activeInHierarchy) Collect(this, includeInactive, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject g, bool inactive, List<T> list)
		{
			foreach (Component c in g.components) if (c is T t && !c.destroyed) list.Add(t);
			foreach (Transform ch in g.tr.children)
				if (inactive || ch.go.self) Collect(ch.go, inactive, list);
		}

		public void SendMessage(string methodName) { Engine.Send(this, methodName, null, false); }
		public void SendMessage(string methodName, object value) { Engine.Send(this, methodName, value, true); }
	}
}
