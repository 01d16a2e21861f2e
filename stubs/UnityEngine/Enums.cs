// Stand-in of the Unity engine, written for this project's calls: the enums KeyCode, RuntimePlatform, TextAnchor, PrimitiveType, NetworkReachability, TextureFormat.

namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27,
		A = 97,
		P = 112,
		R = 114,
		S = 115,
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
	}

	public enum TextAnchor
	{
		LowerCenter = 7,
	}

	public enum PrimitiveType
	{
		Sphere = 0,
	}

	public enum NetworkReachability
	{
		NotReachable, ReachableViaLocalAreaNetwork
	}

	public enum TextureFormat
	{
		RGB24 = 3,
	}
}
