// Stand-in of the Unity engine, written for this project's calls: TextAsset and AssetBundle.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal TextAsset(string text, string name = null)
		{
			this.text = text;
			if (name != null)
				this.name = name;
		}

		public string text { get; private set; }
		public byte[] bytes { get { return Encoding.UTF8.GetBytes(text); } }
	}

	// No bundles exist here: nothing is found in one.
	public class AssetBundle : Object
	{
		public Object LoadAsset(string name)
		{
			return null;
		}
	}
}
