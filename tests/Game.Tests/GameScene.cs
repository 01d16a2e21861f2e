using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Runs the game's scenes on the engine stand-in for a test, each from an empty persistent folder.
public static class GameScene
{
	public const float DT = 1f / 60f;
	static int time_port;

	public static string Folder { get; private set; }

	// A fresh start of the program: the engine, the persistent folder and the process-long state
	// (singletons, tables, listeners, service stand-ins) are cleared. The time server is not reached
	// unless a test starts it.
	public static void Reset(bool keep_folder = false)
	{
		if (!keep_folder || Folder == null) Folder = Path.Combine(Path.GetTempPath(), "goat-tests", Guid.NewGuid().ToString("N"));
		Engine.Reset(Folder);
		Engine.SceneStart = CSceneStart.build;
		Environment.SetEnvironmentVariable("http_proxy", time_port > 0 ? "http://127.0.0.1:" + time_port : "http://127.0.0.1:9");
		UICamera.hoveredObject = null;
		Time.timeScale = 1f;
		foreach (Type type in static_types())
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				// Scene objects are left: a destroyed one counts as null, and a thread may still hold it.
				if (field.IsLiteral || field.FieldType.IsValueType || field.FieldType == typeof(string)
					|| typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType)) continue;
				object value = field.GetValue(null);
				if (value is IDictionary) ((IDictionary)value).Clear();
				else if (value is IList && !(value is Array)) ((IList)value).Clear();
				else if (!field.IsInitOnly) field.SetValue(null, null);
			}
		// Localization reloads its table and the saved language when the table is unset.
		typeof(Localization).GetField("table", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
	}

	static Type[] static_types()
	{
		Type[] own = typeof(CGameManager).Assembly.GetTypes().Concat(typeof(UILabel).Assembly.GetTypes())
			.Where(t => !t.ContainsGenericParameters).ToArray();
		var closed = own.SelectMany(t => new[] { typeof(CSingleton<>), typeof(CSingletonMonobehaviour<>), typeof(SA_Singleton<>) }
			.Select(g => { try { return g.MakeGenericType(t); } catch (ArgumentException) { return null; } }))
			.Where(t => t != null);
		return own.Concat(closed).ToArray();
	}

	// Answers the daily reward's time request from now on (stubs/TimeApi on a loopback port).
	public static void StartTimeServer()
	{
		if (time_port > 0) return;
		time_port = 18000 + Environment.ProcessId % 1000;
		new Thread(() => Program.Main(new[] { time_port.ToString() })) { IsBackground = true }.Start();
		Thread.Sleep(300);
	}

	// Loads the main scene and runs until the menu has finished loading.
	public static CGameManager LoadMain(float seconds = 3f, bool keep_folder = false)
	{
		Reset(keep_folder);
		Engine.LoadScene("main");
		Run(seconds);
		RunUntilLoaded();
		return CGameManager.Instance;
	}

	// The time request ends in real time (an answer or a refused connection), so frames are paced
	// until the loading screen has closed, 5 s at most.
	public static void RunUntilLoaded()
	{
		for (int i = 0; i < 500 && Visible(UISTATE.LOADING); ++i)
		{
			Thread.Sleep(10);
			Run(DT);
		}
		Run(0.1f);
	}

	public static void Run(float seconds)
	{
		Engine.Run(seconds, DT);
	}

	public static T Screen<T>(UISTATE state) where T : Component
	{
		return (CUIManager.get_uimanager().get_object(state) as GameObject).GetComponent<T>();
	}

	public static bool Visible(UISTATE state)
	{
		return (CUIManager.get_uimanager().get_object(state) as GameObject).activeSelf;
	}

	public static GameObject Find(string name, int index = 0)
	{
		return Engine.SceneObjects.Where(o => o.activeInHierarchy && o.name == name).ElementAtOrDefault(index);
	}

	public static string Label(string name, int index = 0)
	{
		return Find(name, index).GetComponent<UILabel>().text;
	}

	// An NGUI click: the object is under the pointer and gets OnClick; then one frame runs.
	public static void Click(string name, int index = 0)
	{
		GameObject target = Find(name, index);
		Xunit.Assert.True(target != null, "no active object " + name);
		UICamera.hoveredObject = target;
		target.SendMessage("OnClick");
		Engine.Frame(DT);
	}

	// A tap on the game, not on a UI object; runs the frame of the press.
	public static void Tap()
	{
		UICamera.hoveredObject = null;
		Engine.Tap(new Vector3(240, 400, 0));
		Engine.Frame(DT);
	}

	public static void Key(KeyCode key)
	{
		Engine.PressKey(key);
		Engine.Frame(DT);
	}
}
