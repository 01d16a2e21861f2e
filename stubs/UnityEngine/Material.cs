// Stand-in of the Unity engine, written for this project's calls: Shader, Material, Renderer, MeshRenderer, SkinnedMeshRenderer.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			Shader s = new Shader();
			s.name = name;
			return s;
		}
	}

	// Every material has a "_Color" (its color, white at first) and a main texture.
	public class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public Material(Shader shader)
		{
			this.shader = shader;
			colors["_Color"] = Color.white;
		}

		internal Material(Material source)
		{
			shader = source.shader;
			mainTexture = source.mainTexture;
			colors = new Dictionary<string, Color>(source.colors);
			name = source.name;
		}

		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public bool HasProperty(string name)
		{
			return name == "_MainTex" || colors.ContainsKey(name);
		}

		public Color GetColor(string name)
		{
			Color c;
			return colors.TryGetValue(name, out c) ? c : Color.clear;
		}

		public void SetColor(string name, Color value)
		{
			colors[name] = value;
		}
	}

	public class Renderer : Component
	{
		static ConditionalWeakTable<Renderer, Material> instances = new ConditionalWeakTable<Renderer, Material>();

		Material shared;

		public Material sharedMaterial
		{
			get
			{
				if (shared == null)
					shared = new Material(Shader.Find("Standard"));
				return shared;
			}
			set { shared = value; }
		}

		// The renderer's own copy of its shared material, made on first use (kept outside the fields so that Instantiate does not share it).
		public Material material
		{
			get { return instances.GetValue(this, r => new Material(r.sharedMaterial)); }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}
}
