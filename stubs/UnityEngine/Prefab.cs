// Stand-in of the Unity engine, written for this project's calls: the loader of the stand-in's own prefab text files.
//
// Format of Resources/**/*.prefab, one line per object:
//   name Component Component(field=value;field=value) @tag=wall @active=false @position=x,y,z
// - Two more spaces of indentation than the line above make the object a child of it; the first
//   object is the root (one root per file). A line starting with # is a comment.
// - Components are found by simple type name in the loaded assemblies.
// - field is a field or property, private ones too, of the component or its base classes. Values:
//   numbers, true/false, enum members by name, text ("quoted" when it holds spaces, ';' or ')'),
//   x,y[,z[,w]] for Vector2/Vector3/Color/Rect (any struct with a constructor of that many
//   floats), a|b|c for arrays, the name of an object of the same prefab for a
//   GameObject field or a component field (that object's component of the field's type).
// - @position is local.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Prefab
	{
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static Dictionary<string, Type> types;
		static int assemblies;

		internal static GameObject Load(string file, Action<GameObject> loaded)
		{
			var stack = new List<(int, GameObject)>();
			var sets = new List<(Component, string, string, int)>();
			var byName = new Dictionary<string, GameObject>();
			GameObject root = null;
			string[] lines = File.ReadAllLines(file);
			for (int n = 1; n <= lines.Length; n++)
			{
				string t = lines[n - 1].Trim();
				if (t.Length == 0 || t.StartsWith("#")) continue;
				int indent = lines[n - 1].Length - lines[n - 1].TrimStart().Length;
				List<string> tokens = Split(t, ' ', true);
				var g = new GameObject(Unquote(tokens[0]), false);
				while (stack.Count > 0 && stack[stack.Count - 1].Item1 >= indent) stack.RemoveAt(stack.Count - 1);
				if (stack.Count == 0 && root != null) throw Error(file, n, "a second root object");
				if (stack.Count == 0) root = g;
				else
				{
					g.transform.par = stack[stack.Count - 1].Item2.transform;
					g.transform.par.children.Add(g.transform);
				}
				stack.Add((indent, g));
				if (!byName.ContainsKey(g.name)) byName[g.name] = g;
				foreach (string tk in tokens.Skip(1))
				{
					if (tk.StartsWith("@"))
					{
						int eq = tk.IndexOf('=');
						if (eq < 0) throw Error(file, n, tk);
						string v = tk.Substring(eq + 1);
						switch (tk.Substring(1, eq - 1))
						{
							case "tag": g.tag = v; break;
							case "active": g.self = bool.Parse(v); break;
							case "position": g.transform.lp = (Vector3)Value(typeof(Vector3), v, byName); break;
							default: throw Error(file, n, tk);
						}
						continue;
					}
					int p = tk.IndexOf('(');
					string typeName = p < 0 ? tk : tk.Substring(0, p);
					Type type = FindType(typeName) ?? throw Error(file, n, "no component type " + typeName);
					Component c = g.AddComponent(type);
					if (p < 0) continue;
					if (!tk.EndsWith(")")) throw Error(file, n, tk);
					foreach (string kv in Split(tk.Substring(p + 1, tk.Length - p - 2), ';', false))
					{
						int eq = kv.IndexOf('=');
						if (eq < 0) throw Error(file, n, kv);
						sets.Add((c, kv.Substring(0, eq).Trim(), kv.Substring(eq + 1).Trim(), n));
					}
				}
			}
			if (root == null) throw Error(file, 0, "no object");
			loaded(root);
			foreach (var (c, member, value, n) in sets)
			{
				try
				{
					Set(c, member, value, byName);
				}
				catch (Exception e) when (!(e is FormatException && e.Message.StartsWith(file)))
				{
					throw Error(file, n, c.GetType().Name + "." + member + "=" + value + ": " + e.Message);
				}
			}
			return root;
		}

		static FormatException Error(string file, int line, string what)
		{
			return new FormatException(file + ":" + line + ": cannot read " + what);
		}

		// Splits at the separator outside parentheses and quotes.
		static List<string> Split(string s, char sep, bool parens)
		{
			var list = new List<string>();
			int depth = 0, start = 0;
			bool quoted = false;
			for (int i = 0; i <= s.Length; i++)
			{
				char ch = i < s.Length ? s[i] : sep;
				if (ch == '"') quoted = !quoted;
				else if (!quoted && parens && ch == '(') depth++;
				else if (!quoted && parens && ch == ')') depth--;
				else if (ch == sep && !quoted && depth == 0)
				{
					if (i > start) list.Add(s.Substring(start, i - start));
					start = i + 1;
				}
			}
			return list;
		}

		static string Unquote(string s)
		{
			return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
		}

		static void Set(Component c, string member, string value, Dictionary<string, GameObject> byName)
		{
			for (Type t = c.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(member, All);
				if (f != null)
				{
					f.SetValue(c, Value(f.FieldType, value, byName));
					return;
				}
				PropertyInfo p = t.GetProperty(member, All);
				if (p != null && p.CanWrite)
				{
					p.SetValue(c, Value(p.PropertyType, value, byName));
					return;
				}
			}
			throw new MissingMemberException("no such field or property");
		}

		static object Value(Type type, string v, Dictionary<string, GameObject> byName)
		{
			if (type == typeof(string)) return Unquote(v);
			if (type.IsEnum) return Enum.Parse(type, v, true);
			if (type.IsPrimitive) return Convert.ChangeType(v, type, CultureInfo.InvariantCulture);
			if (type.IsArray)
			{
				List<string> parts = Split(v, '|', false);
				Array list = Array.CreateInstance(type.GetElementType(), parts.Count);
				for (int i = 0; i < parts.Count; i++) list.SetValue(Value(type.GetElementType(), parts[i], byName), i);
				return list;
			}
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				if (!byName.TryGetValue(Unquote(v), out GameObject g)) throw new KeyNotFoundException("no object " + v + " in the prefab");
				if (type == typeof(GameObject)) return g;
				return g.GetComponent(type) ?? throw new KeyNotFoundException("no " + type.Name + " on " + v);
			}
			if (type.IsValueType)
			{
				string[] parts = v.Split(',');
				ConstructorInfo ctor = type.GetConstructor(parts.Select(x => typeof(float)).ToArray());
				if (ctor != null) return ctor.Invoke(parts.Select(x => (object)float.Parse(x, CultureInfo.InvariantCulture)).ToArray());
			}
			throw new FormatException("no way to read a " + type.Name);
		}

		// Component types by simple name, from the loaded assemblies.
		static Type FindType(string name)
		{
			Assembly[] all = AppDomain.CurrentDomain.GetAssemblies();
			if (types == null || all.Length != assemblies)
			{
				types = new Dictionary<string, Type>();
				assemblies = all.Length;
				foreach (Assembly a in all)
				{
					if (Skip(a.GetName().Name)) continue;
					foreach (Type t in a.GetTypes())
						if (typeof(Component).IsAssignableFrom(t) && !t.IsGenericTypeDefinition)
							types.TryAdd(t.Name, t);
				}
			}
			return types.TryGetValue(name, out Type found) ? found : null;
		}

		static bool Skip(string assembly)
		{
			return assembly.StartsWith("System") || assembly.StartsWith("Microsoft") || assembly.StartsWith("xunit") || assembly == "mscorlib" || assembly == "netstandard";
		}
	}
}
