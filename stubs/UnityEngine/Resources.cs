// Stand-in of the Unity engine, written for this project's calls: Resources (assets from the Resources folder next to the program).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly string[] kinds = { ".prefab", ".json", ".txt", ".csv", ".wav", ".png" };

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		// Loaded assets are kept; a prefab gives a template object that is not in the scene.
		internal static Object Load(string path, Type type)
		{
			foreach (string kind in kinds)
			{
				string key = path + kind;
				if (!cache.TryGetValue(key, out Object o))
				{
					string file = Find(key);
					if (file != null && kind == ".prefab") o = Prefab.Load(file, root => cache[key] = root);
					else if (file != null) o = kind == ".wav" ? AudioClip.LoadWav(file) : kind == ".png" ? (Object)Texture2D.LoadPng(file) : new TextAsset(File.ReadAllText(file));
					if (o != null) o.name = Path.GetFileNameWithoutExtension(file);
					cache[key] = o;
				}
				if (type.IsInstanceOfType(o)) return o;
			}
			return null;
		}

		static string Find(string relative)
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", relative);
			return File.Exists(file) ? file : null;
		}

		// Components on scene objects and on loaded prefab templates (with their children).
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			var list = new List<Object>();
			foreach (GameObject g in Engine.objects) if (!g.destroyed) Add(g, type, list, false);
			foreach (Object o in cache.Values)
				if (o is GameObject g) Add(g, type, list, true);
			Array a = Array.CreateInstance(type, list.Count);
			for (int i = 0; i < list.Count; i++) a.SetValue(list[i], i);
			return (Object[])a;
		}

		static void Add(GameObject g, Type type, List<Object> list, bool children)
		{
			foreach (Component c in g.components) if (type.IsInstanceOfType(c)) list.Add(c);
			if (children) foreach (Transform t in g.transform.children) Add(t.go, type, list, true);
		}
	}
}
