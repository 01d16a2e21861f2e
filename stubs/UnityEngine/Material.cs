// Stand-in of the Unity engine, written for this project's calls: Shader, Material, Renderer, MeshRenderer, SkinnedMeshRenderer.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			return new Shader { name = name };
		}
	}

	// A material's shader shows one colour, "_TintColor" for a Particles/ shader, else "_Color" (white at first); it has a main texture too.
	public class Material : Object
	{
		readonly string color_property;
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public Material(Shader shader)
		{
			color_property = shader.name.StartsWith("Particles/") ? "_TintColor" : "_Color";
			colors[color_property] = Color.white;
		}

		internal Material(Material source)
		{
			mainTexture = source.mainTexture;
			color_property = source.color_property;
			colors = new Dictionary<string, Color>(source.colors);
			name = source.name;
		}

		public Texture mainTexture { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		public bool HasProperty(string name)
		{
			return name == color_property || name == "_MainTex";
		}

		public Color GetColor(string name)
		{
			Color c;
			colors.TryGetValue(name, out c);
			return c;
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

		// Once the renderer has its own copy (material), that copy is its shared material too.
		public Material sharedMaterial
		{
			get
			{
				Material own;
				if (instances.TryGetValue(this, out own)) return own;
				return shared ?? (shared = new Material(Shader.Find("Standard")));
			}
			set
			{
				instances.Remove(this);
				shared = value;
			}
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
