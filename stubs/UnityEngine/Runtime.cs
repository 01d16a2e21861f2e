// Stand-in of the Unity engine, written for this project's calls: Time, Screen, Input, GUI (immediate mode, recorded) and Debug.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// Time values are written by the host, and smoothDeltaTime returns deltaTime as is, unlike
	/// Unity, which smooths it over frames.
	/// </summary>
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float unscaledDeltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeScale { get; set; } = 1f;
	}

	public static class Screen
	{
		public static int width { get; private set; } = 480;
		public static int height { get; private set; } = 800;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}

	// What the host pressed is applied at the start of the next frame and released the frame after.
	public static class Input
	{
		internal static readonly List<KeyCode> keys = new List<KeyCode>();
		internal static Vector3? tap;
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>(), held = new HashSet<KeyCode>();
		static bool mDown, mUp, mHeld;

		public static Vector3 mousePosition { get; private set; }

		internal static void Clear()
		{
			keys.Clear();
			down.Clear();
			up.Clear();
			held.Clear();
			tap = null;
			mDown = mUp = mHeld = false;
			mousePosition = Vector3.zero;
		}

		internal static void Begin()
		{
			down.Clear();
			up.Clear();
			up.UnionWith(held);
			held.Clear();
			foreach (KeyCode k in keys) if (!up.Contains(k)) down.Add(k);
			keys.RemoveAll(down.Contains);
			held.UnionWith(down);
			mUp = mHeld;
			mDown = mHeld = tap != null && !mUp;
			if (mDown)
			{
				mousePosition = tap.Value;
				tap = null;
			}
		}

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		/// <summary>
		/// Only button 0 is ever pressed here, so buttons 1 and 2 always read false, unlike Unity.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && mHeld; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mUp; }
	}

	// Draws nothing: records the controls of the frame for Engine.GuiControls.
	public static class GUI
	{
		internal static string click;

		public static bool Button(Rect position, string text)
		{
			Engine.AddGui("button: " + text);
			return Engine.TakeGuiClick(text);
		}

		public static void Label(Rect position, string text) { Engine.AddGui("label: " + text); }

		/// <summary>
		/// Never moves: value comes back unchanged, while Unity's slider returns the dragged value.
		/// </summary>
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			Engine.AddGui("slider: " + value.ToString(CultureInfo.InvariantCulture));
			return value;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}
}
