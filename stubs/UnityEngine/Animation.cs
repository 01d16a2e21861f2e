// Stand-in of the Unity engine, written for this project's calls: Animation (legacy clips by name) and AnimationState.
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class AnimationState
	{
		internal float start, length;

		internal AnimationState(string name, float length)
		{
			this.name = name;
			this.length = length;
			speed = 1f;
		}

		public string name { get; private set; }
		public float speed { get; set; }
		public float time { get; internal set; }
	}

	// Clips are names set from the prefab (`clips`, in order); each lasts 1 s unless `lengths` gives it.
	// A clip plays once; time runs on the scaled clock and is brought up to date when the component is asked.
	public class Animation : Component, IEnumerable
	{
		public string[] clips;
		public float[] lengths;

		// Kept outside the fields so that Instantiate does not share one state list between copies.
		class Run
		{
			public List<AnimationState> states = new List<AnimationState>();
			public AnimationState current;
			public Queue<AnimationState> queue = new Queue<AnimationState>();
		}

		static ConditionalWeakTable<Animation, Run> runs = new ConditionalWeakTable<Animation, Run>();

		Run run
		{
			get
			{
				Run r;
				if (!runs.TryGetValue(this, out r))
				{
					r = new Run();
					for (int i = 0; clips != null && i < clips.Length; i++)
						r.states.Add(new AnimationState(clips[i], lengths != null && i < lengths.Length ? lengths[i] : 1f));
					runs.Add(this, r);
				}
				Advance(r);
				return r;
			}
		}

		static void Advance(Run r)
		{
			while (r.current != null)
			{
				AnimationState s = r.current;
				s.time = (Time.time - s.start) * s.speed;
				if (s.speed > 0f && s.time < s.length)
					return;
				r.current = r.queue.Count > 0 ? r.queue.Dequeue() : null;
				if (r.current != null)
					r.current.start = s.start + s.length / s.speed;
			}
		}

		public AnimationState this[string name]
		{
			get { return run.states.Find(s => s.name == name); }
		}

		public void Play(string animation)
		{
			Run r = run;
			AnimationState s = this[animation];
			if (s == null)
				return;
			r.queue.Clear();
			if (r.current != s)
			{
				r.current = s;
				s.start = Time.time;
				s.time = 0f;
			}
		}

		public void PlayQueued(string animation)
		{
			Run r = run;
			AnimationState s = this[animation];
			if (s == null)
				return;
			if (r.current == null)
				Play(animation);
			else
				r.queue.Enqueue(s);
		}

		public void Stop()
		{
			Run r = run;
			r.current = null;
			r.queue.Clear();
			foreach (AnimationState s in r.states)
				s.time = 0f;
		}

		public IEnumerator GetEnumerator()
		{
			return run.states.GetEnumerator();
		}
	}
}
