// Stand-in of the Unity engine, written for this project's calls: Shader, Material, Renderer, MeshRenderer, SkinnedMeshRenderer.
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

	// A material's one color is "_Color" (white at first); it has a main texture too.
	public class Material : Object
	{
		public Material(Shader shader)
		{
		}

		internal Material(Material source)
		{
			mainTexture = source.mainTexture;
			color = source.color;
			name = source.name;
		}

		public Texture mainTexture { get; set; }
		public Color color { get; set; } = Color.white;

		public bool HasProperty(string name)
		{
			return name == "_Color" || name == "_MainTex";
		}

		public Color GetColor(string name)
		{
			return color;
		}

		public void SetColor(string name, Color value)
		{
			color = value;
		}
	}

	public class Renderer : Component
	{
		static ConditionalWeakTable<Renderer, Material> instances = new ConditionalWeakTable<Renderer, Material>();

		Material shared;

		public Material sharedMaterial
		{
			get { return shared ?? (shared = new Material(Shader.Find("Standard"))); }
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
