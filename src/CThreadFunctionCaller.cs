using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Runs callbacks queued from any thread on the main thread, in the next Update.
/// </summary>
public class CThreadFunctionCaller : MonoBehaviour
{
	private List<Action> callbacks = new List<Action>();

	public void push_callback(Action callback)
	{
		lock (callbacks)
			callbacks.Add(callback);
	}

	void Update()
	{
		Action[] ready;
		lock (callbacks)
		{
			if (callbacks.Count == 0) return;
			ready = callbacks.ToArray();
			callbacks.Clear();
		}

		foreach (Action callback in ready)
			callback();
	}
}
