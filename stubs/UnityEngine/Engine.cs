// Stand-in of the Unity engine, written for this project's calls: the Engine entry class (not a Unity API), life cycle, messages, coroutines, frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static Action<string> SceneStart;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static List<(MonoBehaviour, string, float)> invokes = new List<(MonoBehaviour, string, float)>();
		static readonly List<Object> doomed = new List<Object>();
		static readonly Dictionary<(Type, string), (MethodInfo, ParameterInfo[])[]> methods = new Dictionary<(Type, string), (MethodInfo, ParameterInfo[])[]>();
		static List<string> gui = new List<string>(), guiLast = new List<string>();
		static bool holding, inFrame, quit;
		static string pendingLevel, guiClick;
		internal static int frame;

		public static List<string> GuiControls { get { return guiLast; } }
		public static bool QuitRequested { get { return quit; } }
		public static IEnumerable<GameObject> SceneObjects { get { return objects.FindAll(g => !g.destroyed); } }

		public static void PressKey(KeyCode key) { Input.keys.Add(key); }
		public static void Tap(Vector3 screenPosition) { Input.tap = screenPosition; }
		public static void ClickGui(string textStart) { guiClick = textStart; }
		internal static void Quit() { quit = true; }
		internal static void AddGui(string text) { gui.Add(text); }

		internal static bool TakeGuiClick(string text)
		{
			if (GUI.click == null || text == null || !text.StartsWith(GUI.click)) return false;
			GUI.click = null;
			return true;
		}

		public static void Reset(string persistentDataPath)
		{
			foreach (GameObject g in objects)
			{
				g.destroyed = true;
				foreach (Component c in g.components) c.destroyed = true;
			}
			objects.Clear();
			routines.Clear();
			invokes.Clear();
			doomed.Clear();
			pendingLevel = guiClick = GUI.click = null;
			quit = holding = inFrame = false;
			frame = 0;
			Time.time = Time.deltaTime = Time.unscaledDeltaTime = Time.realtimeSinceStartup = 0f;
			Time.timeScale = 1f;
			Input.Clear();
			gui = new List<string>();
			guiLast = new List<string>();
			Screen.SetResolution(480, 800, false);
			Application.SetPersistent(persistentDataPath);
			PlayerPrefs.Reload();
		}

		public static void LoadScene(string name)
		{
			foreach (GameObject g in objects.ToArray()) if (!g.destroyed && g.transform.parent == null) DestroyNow(g);
			objects.Clear();
			routines.Clear();
			invokes.Clear();
			doomed.Clear();
			if (SceneStart == null) Debug.LogError("Engine.SceneStart is not set; scene " + name + " is empty.");
			holding = true;
			try
			{
				SceneStart?.Invoke(name);
			}
			finally
			{
				holding = false;
			}
			foreach (GameObject g in objects.ToArray())
				foreach (Component c in g.components.ToArray())
					if (!g.destroyed && g.activeInHierarchy) Awake(c);
		}

		internal static void LoadLevel(string name)
		{
			if (inFrame) pendingLevel = name;
			else LoadScene(name);
		}

		public static void Run(float seconds, float dt = 1f / 60f)
		{
			int frames = (int)Math.Ceiling(seconds / dt - 0.001);
			for (int i = 0; i < frames && !quit; i++) Frame(dt);
		}

		public static void Frame(float dt)
		{
			frame++;
			Time.unscaledDeltaTime = dt;
			Time.realtimeSinceStartup += dt;
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			inFrame = true;
			try
			{
				Input.Begin();
				GUI.click = guiClick;
				guiClick = null;
				Physics.Triggers();
				Starts();
				// No FixedUpdate pass is made in any frame, unlike Unity, which sends FixedUpdate
				// on its fixed time step.
				Pass("Update");
				Resume(false);
				RunInvokes();
				Pass("LateUpdate");
				// WaitForEndOfFrame coroutines resume here, before OnGUI, whereas Unity resumes
				// them only after every camera and the GUI have been drawn.
				Resume(true);
				gui = new List<string>();
				// OnGUI is sent once per frame here, while Unity calls it once or more per frame,
				// once for each GUI event such as layout and repaint.
				Pass("OnGUI");
				guiLast = gui;
				GUI.click = null;
			}
			finally
			{
				inFrame = false;
			}
			while (doomed.Count > 0)
			{
				Object[] d = doomed.ToArray();
				doomed.Clear();
				foreach (Object o in d) DestroyNow(o);
			}
			objects.RemoveAll(g => g.destroyed);
			if (pendingLevel != null)
			{
				string n = pendingLevel;
				pendingLevel = null;
				LoadScene(n);
			}
		}

		static void Starts()
		{
			for (bool again = true; again;)
			{
				again = false;
				foreach (GameObject g in objects.ToArray())
					for (int i = 0; i < g.components.Count; i++)
						if (g.components[i] is MonoBehaviour mb && mb.awoken && mb.on && !mb.started && !mb.destroyed && g.activeInHierarchy)
						{
							mb.started = again = true;
							Call(mb, "Start");
						}
			}
		}

		static void Pass(string message)
		{
			foreach (GameObject g in objects.ToArray())
			{
				if (g.destroyed || !g.activeInHierarchy) continue;
				for (int i = 0; i < g.components.Count; i++)
					if (g.components[i] is MonoBehaviour mb && mb.on && mb.started && !mb.destroyed && g.activeInHierarchy) Call(mb, message);
			}
		}

		static void RunInvokes()
		{
			var due = invokes;
			invokes = new List<(MonoBehaviour, string, float)>();
			foreach (var i in due)
			{
				if (Time.time < i.Item3) invokes.Add(i);
				else if (!i.Item1.destroyed) Call(i.Item1, i.Item2);
			}
		}

		internal static void Register(GameObject g)
		{
			g.scene = true;
			objects.Add(g);
		}

		// Awake once, then OnEnable if enabled; held back while a scene is being built.
		internal static void Awake(Component c)
		{
			if (holding || !(c is MonoBehaviour mb) || !c.go.scene) return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake");
			}
			if (mb.on && !mb.onEnabled && !mb.destroyed && mb.go.activeInHierarchy)
			{
				mb.onEnabled = true;
				Call(mb, "OnEnable");
			}
		}

		internal static void Activate(GameObject g)
		{
			if (!g.scene || holding) return;
			foreach (Component c in g.components.ToArray())
				if (!g.destroyed && g.activeInHierarchy) Awake(c);
			foreach (Transform ch in g.transform.children.ToArray())
				if (ch.go.activeInHierarchy) Activate(ch.go);
		}

		// OnDisable, and the coroutines of the object's behaviours end.
		internal static void Deactivate(GameObject g)
		{
			foreach (Component c in g.components.ToArray())
			{
				if (!(c is MonoBehaviour mb)) continue;
				StopRoutines(mb);
				if (mb.onEnabled)
				{
					mb.onEnabled = false;
					Call(mb, "OnDisable");
				}
			}
			foreach (Transform ch in g.transform.children.ToArray())
				if (ch.go.self) Deactivate(ch.go);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!(b is MonoBehaviour mb) || holding || b.go == null || !b.go.scene || !b.awoken || !b.go.activeInHierarchy) return;
			if (b.on == b.onEnabled) return;
			b.onEnabled = b.on;
			Call(mb, b.on ? "OnEnable" : "OnDisable");
		}

		internal static void Destroy(Object o)
		{
			if (o == null) return;
			// Outside Frame, for example while SceneStart builds a scene or when the driving code
			// calls this between frames, the object goes at once, unlike Unity, whose Destroy
			// always waits until after the current update loop.
			if (inFrame) doomed.Add(o);
			else DestroyNow(o);
		}

		static void DestroyNow(Object o)
		{
			if (o == null) return;
			if (o is GameObject g)
			{
				if (g.activeInHierarchy) Deactivate(g);
				Kill(g);
				g.transform.parent?.children.Remove(g.transform);
			}
			else if (o is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					StopRoutines(mb);
					if (mb.onEnabled) Call(mb, "OnDisable");
					mb.onEnabled = false;
					if (mb.awoken) Call(mb, "OnDestroy");
				}
				c.destroyed = true;
				c.go.components.Remove(c);
			}
			else o.destroyed = true;
		}

		static void Kill(GameObject g)
		{
			foreach (Component c in g.components.ToArray())
			{
				if (c is MonoBehaviour mb && mb.awoken && g.scene) Call(mb, "OnDestroy");
				c.destroyed = true;
			}
			g.destroyed = true;
			foreach (Transform ch in g.transform.children.ToArray()) Kill(ch.go);
		}

		static (MethodInfo, ParameterInfo[])[] Methods(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var found)) return found;
			var list = new List<(MethodInfo, ParameterInfo[])>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition) list.Add((m, m.GetParameters()));
			return methods[(type, name)] = list.ToArray();
		}

		// A message by name, private too; the first method of that name taking these arguments.
		internal static void Call(MonoBehaviour mb, string name, params object[] args)
		{
			foreach (var (m, ps) in Methods(mb.GetType(), name))
				if (Fits(ps, args))
				{
					Invoke(mb, m, args);
					return;
				}
		}

		static bool Fits(ParameterInfo[] ps, object[] args)
		{
			if (ps.Length != args.Length) return false;
			for (int i = 0; i < ps.Length; i++)
				if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i])) return false;
			return true;
		}

		static void Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try
			{
				m.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				Console.Error.WriteLine(e.InnerException);
			}
		}

		// SendMessage: a method without parameters gets no value; a parameter that does not fit the
		// value is an error; no receiver at all is an error.
		internal static void Send(GameObject g, string name, object value, bool hasValue)
		{
			bool any = false;
			foreach (Component c in g.components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || !g.activeInHierarchy) continue;
				var ms = Methods(mb.GetType(), name);
				if (ms.Length == 0) continue;
				any = true;
				MethodInfo call = null;
				object[] args = null;
				foreach (var (m, ps) in ms)
				{
					if (hasValue && Fits(ps, new[] { value }))
					{
						call = m;
						args = new[] { value };
						break;
					}
					if (ps.Length == 0 && call == null)
					{
						call = m;
						args = new object[0];
					}
				}
				if (call != null) Invoke(mb, call, args);
				else Debug.LogError("Failed to call function " + name + " of class " + mb.GetType().Name + ": the parameter does not fit " + (value == null ? "null" : value.GetType().Name));
			}
			if (!any) Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		internal static Coroutine StartRoutine(MonoBehaviour mb, IEnumerator e)
		{
			if (e == null) return null;
			if (mb.go == null || !mb.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = mb, it = e };
			routines.Add(c);
			Step(c);
			return c;
		}

		internal static Coroutine StartRoutine(MonoBehaviour mb, string name)
		{
			foreach (var (m, ps) in Methods(mb.GetType(), name))
				if (ps.Length == 0)
				{
					Coroutine c = StartRoutine(mb, (IEnumerator)m.Invoke(mb, null));
					if (c != null) c.name = name;
					return c;
				}
			Debug.LogError("Coroutine '" + name + "' couldn't be started!");
			return null;
		}

		internal static void StopRoutines(MonoBehaviour mb, string name = null)
		{
			foreach (Coroutine c in routines) if (c.owner == (object)mb && (name == null || c.name == name)) c.done = true;
		}

		static void Step(Coroutine c)
		{
			try
			{
				if (!c.it.MoveNext())
				{
					c.done = true;
					return;
				}
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
				c.done = true;
				return;
			}
			object w = c.it.Current;
			c.wait = w;
			c.frame = frame;
			if (w is WaitForSeconds s) c.until = Time.time + s.seconds;
		}

		// null, 0 and the like wait one frame; WaitForSeconds waits scaled time; a Coroutine or a WWW
		// is waited for; WaitForEndOfFrame resumes after LateUpdate.
		static void Resume(bool endOfFrame)
		{
			foreach (Coroutine c in routines.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.go.activeInHierarchy)
				{
					c.done = true;
					continue;
				}
				object w = c.wait;
				bool ready;
				if (w is WaitForEndOfFrame) ready = endOfFrame;
				else if (endOfFrame || c.frame >= frame) ready = false;
				else if (w is WaitForSeconds) ready = Time.time >= c.until;
				else if (w is Coroutine k) ready = k.done;
				else if (w is WWW www) ready = www.isDone;
				else ready = true;
				if (ready) Step(c);
			}
			routines.RemoveAll(c => c.done);
		}
	}
}
