// The host example: plays the editor's part for the game's scripts on the engine stand-in. It loads
// the intro scene, runs 60 frames a second of real time and feeds the commands typed on stdin.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// Each Engine.Frame moves game time by this fixed step, however late the loop runs.
	/// </summary>
	const float DT = 1f / 60f;

	public static int Main(string[] args)
	{
		bool qa = args.Contains("--qa");
		// Runs on each scene load. The CGameManager objects exist only after build, so the QA flag
		// is set after it.
		Engine.SceneStart = scene_name =>
		{
			CSceneStart.build(scene_name);
			// The inspector's tick of CGameManager.QA_Version.
			foreach (CGameManager game_manager in UnityEngine.Object.FindObjectsOfType<CGameManager>())
				game_manager.QA_Version = qa;
		};

		var commands = new BlockingCollection<string>();
		// A background thread, so a blocked ReadLine does not keep the process alive after Main
		// returns. The end of stdin queues "quit", which ends the loop.
		new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null) commands.Add(line);
			commands.Add("quit");
		}) { IsBackground = true }.Start();

		Engine.LoadScene("intro");
		var clock = Stopwatch.StartNew();
		double next_frame = 0, wait_until = 0;
		while (!Engine.QuitRequested)
		{
			string command;
			// Commands are taken only once any wait has passed. Several commands can run before
			// one frame, and while a wait lasts they stay queued as frames go on.
			while (clock.Elapsed.TotalSeconds >= wait_until && commands.TryTake(out command))
			{
				Console.WriteLine("> " + command);
				// run gives false only for "quit", so Main ends without a further frame.
				if (!run(command.Trim(), clock, ref wait_until)) return 0;
			}
			Engine.Frame(DT);
			next_frame += DT;
			// next_frame grows by DT every frame. When the loop is behind real time, ahead is not
			// positive and frames run back to back until they catch up.
			double ahead = next_frame - clock.Elapsed.TotalSeconds;
			if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
		}
		Console.WriteLine("the game quit");
		return 0;
	}

	static bool run(string command, Stopwatch clock, ref double wait_until)
	{
		string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return true;
		// rest is the text after the first word. For "gui Start game", rest is "Start game".
		string rest = command.Substring(words[0].Length).Trim();
		switch (words[0])
		{
			case "quit": return false;
			case "tap":
				// CPlayerMovement turns the goat only while hoveredObject is null, and a "click"
				// leaves it set, so it is cleared here.
				UICamera.hoveredObject = null;
				Engine.Tap(new Vector3(Screen.width / 2, Screen.height / 2, 0));
				break;
			case "click":
				int index = words.Length > 2 ? int.Parse(words[2]) : 0;
				// index counts matching active objects from 0. ElementAtOrDefault gives null when
				// there are fewer matches.
				GameObject target = Engine.SceneObjects.Where(o => o.activeInHierarchy && o.name == words[1]).ElementAtOrDefault(index);
				if (target == null) { Console.WriteLine("no active object " + words[1]); break; }
				// NGUI: the object under the pointer gets OnClick.
				UICamera.hoveredObject = target;
				// SendMessage already reaches every component, so it is sent once, and only if
				// some component declares OnClick.
				foreach (MonoBehaviour behaviour in target.GetComponents<MonoBehaviour>())
					if (behaviour.GetType().GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic) != null)
					{
						target.SendMessage("OnClick");
						break;
					}
				break;
			case "key":
				KeyCode key;
				// The key name is matched case-insensitively, so "escape" gives KeyCode.Escape.
				if (Enum.TryParse(rest, true, out key)) Engine.PressKey(key);
				else Console.WriteLine("no key " + rest);
				break;
			case "gui": Engine.ClickGui(rest.Replace("\\n", "\n")); break; // a typed \n is a line break, as show prints it
			case "wait":
				// Invariant culture, so "0.5" parses in any locale. The wait counts from now.
				wait_until = clock.Elapsed.TotalSeconds + double.Parse(rest, CultureInfo.InvariantCulture);
				break;
			case "show": show(); break;
			default: Console.WriteLine("commands: tap, click NAME [N], key NAME, gui TEXT, wait SECONDS, show, quit"); break;
		}
		return true;
	}

	// Prints the active UI under UI_2D, one line an object, indented by depth.
	static void show()
	{
		GameObject ui_root = GameObject.Find("UI_2D");
		if (ui_root != null)
		{
			// Without includeInactive, this gives only active objects, UI_2D included, parents
			// before their children.
			foreach (Transform t in ui_root.GetComponentsInChildren<Transform>())
			{
				GameObject o = t.gameObject;
				string text = "";
				UILabel label = o.GetComponent<UILabel>();
				if (label != null) text += " label \"" + label.text.Replace("\n", "\\n") + "\"";
				UISprite sprite = o.GetComponent<UISprite>();
				if (sprite != null) text += " sprite " + sprite.spriteName;
				UISlider slider = o.GetComponent<UISlider>();
				if (slider != null) text += " slider " + slider.value.ToString("0.00", CultureInfo.InvariantCulture);
				UIToggle toggle = o.GetComponent<UIToggle>();
				if (toggle != null) text += " toggle " + (toggle.value ? "on" : "off");
				BoxCollider box = o.GetComponent<BoxCollider>();
				if (box != null && box.enabled) text += " [button]";
				// An object with nothing to print is kept only if it has children, so the tree
				// still shows how the listed objects nest.
				if (text.Length == 0 && t.childCount == 0) continue;
				int depth = 0;
				for (Transform p = t.parent; p != null; p = p.parent) ++depth;
				Console.WriteLine(new string(' ', depth * 2) + o.name + text);
			}
		}
		// A line break is printed as \n, which the "gui" command turns back into a line break.
		foreach (string control in Engine.GuiControls) Console.WriteLine("gui " + control.Replace("\n", "\\n"));
	}
}
