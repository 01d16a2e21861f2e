// Stand-in of the Unity engine, written for this project's calls: Component, Behaviour, MonoBehaviour, coroutines and yield instructions.
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;
		// Life cycle state, kept here so that Instantiate does not copy it.
		internal bool awoken, started, onEnabled;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go?.transform; } }
		public string tag { get { return go.tag; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		internal bool on = true;

		public bool enabled
		{
			get { return on; }
			set
			{
				if (on == value) return;
				on = value;
				Engine.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled { get { return on && go != null && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartRoutine(this, routine); }

		// By name: the behaviour's method of that name without arguments; StopCoroutine(name) stops every one started so.
		public Coroutine StartCoroutine(string methodName) { return Engine.StartRoutine(this, methodName); }

		public void StopCoroutine(string methodName) { Engine.StopRoutines(this, methodName); }

		public void StopAllCoroutines() { Engine.StopRoutines(this); }

		public void Invoke(string methodName, float time) { Engine.invokes.Add((this, methodName, Time.time + time)); }
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal string name;
		internal IEnumerator it;
		internal object wait;
		internal float until;
		internal int frame;
		internal bool done;
	}

	public sealed class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame
	{
	}
}
