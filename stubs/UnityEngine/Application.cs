// Stand-in of the Unity engine, written for this project's calls: Application, PlayerPrefs (one file in the persistent folder) and the attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	// The stand-in plays the editor's play mode.
	public static class Application
	{
		static string persistent;

		/// <summary>
		/// Always the Windows editor here; Unity reports the platform it runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsEditor; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		// By default under the user's data folder, never inside the checkout.
		public static string persistentDataPath
		{
			get
			{
				if (persistent == null)
				{
					string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
					SetPersistent(Path.Combine(home.Length > 0 ? home : Path.GetTempPath(), ".local/share/goat-runner-standin"));
				}
				return persistent;
			}
		}

		// The game writes its captures next to this folder, in the persistent one.
		public static string dataPath { get { return persistentDataPath + "/Assets"; } }

		internal static void SetPersistent(string path)
		{
			persistent = Path.GetFullPath(path).TrimEnd('/');
			Directory.CreateDirectory(persistent);
		}

		public static void LoadLevel(string name) { Engine.LoadLevel(name); }
		public static void Quit() { Engine.Quit(); }
		/// <summary>
		/// Only printed here; Unity opens the address in a browser.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> data;

		static string File { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
		static Dictionary<string, string> Data { get { return data ?? (data = Read()); } }

		internal static void Reload() { data = Read(); }

		static Dictionary<string, string> Read()
		{
			try
			{
				return JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(File));
			}
			catch (Exception)
			{
				return new Dictionary<string, string>();
			}
		}

		public static bool HasKey(string key) { return Data.ContainsKey(key); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Data.TryGetValue(key, out string v) ? v : defaultValue; }

		public static void SetString(string key, string value)
		{
			// Every change is written to the file at once here; Unity writes on Save or on quit.
			Data[key] = value ?? "";
			Save();
		}

		public static void DeleteKey(string key)
		{
			Data.Remove(key);
			Save();
		}

		public static void DeleteAll()
		{
			Data.Clear();
			Save();
		}

		public static void Save()
		{
			System.IO.File.WriteAllText(File, JsonSerializer.Serialize(Data));
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.All)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}
}
