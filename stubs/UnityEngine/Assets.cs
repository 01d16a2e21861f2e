// Stand-in of the Unity engine, written for this project's calls: TextAsset and AssetBundle.

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal TextAsset(string text)
		{
			this.text = text;
		}

		public string text { get; private set; }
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
