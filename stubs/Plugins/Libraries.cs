// Stand-in of small script libraries, written for this project's calls: Messenger (named events), iTween (MoveTo) and WWWHelper (HTTP GET).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class Messenger
{
	static readonly Dictionary<string, List<Action>> table = new Dictionary<string, List<Action>>();

	public static void AddListener(string eventType, Action handler)
	{
		if (!table.ContainsKey(eventType))
		{
			table[eventType] = new List<Action>();
		}
		table[eventType].Add(handler);
	}

	public static void RemoveListener(string eventType, Action handler)
	{
		if (table.ContainsKey(eventType))
		{
			table[eventType].Remove(handler);
		}
	}

	// Handlers of destroyed behaviours are dropped, as the plugin clears its table when a scene loads.
	public static void Broadcast(string eventType)
	{
		List<Action> list;
		if (!table.TryGetValue(eventType, out list))
		{
			return;
		}
		list.RemoveAll(h => h.Target is UnityEngine.Object o && o == null);
		foreach (Action h in list.ToArray())
		{
			h();
		}
	}
}

public class iTween : MonoBehaviour
{
	public enum EaseType { easeInOutSine }

	Vector3 from;
	Vector3 to;
	float time;
	float elapsed;
	string oncomplete;
	object oncompleteparams;
	GameObject oncompletetarget;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			h[args[i]] = args[i + 1];
		}
		return h;
	}

	// Moves the object to x, y, z (world) over `time` seconds of game time, easing in-out sine (the only ease the game asks for), then sends oncomplete(oncompleteparams) to oncompletetarget.
	public static void MoveTo(GameObject target, Hashtable args)
	{
		iTween t = target.AddComponent<iTween>();
		t.from = target.transform.position;
		t.to = new Vector3(Convert.ToSingle(args["x"]), Convert.ToSingle(args["y"]), Convert.ToSingle(args["z"]));
		t.time = Convert.ToSingle(args["time"]);
		t.oncomplete = (string)args["oncomplete"];
		t.oncompleteparams = args["oncompleteparams"];
		t.oncompletetarget = (GameObject)args["oncompletetarget"];
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		float k = Math.Min(1f, elapsed / time);
		transform.position = from + (to - from) * (0.5f * (1f - (float)Math.Cos(Math.PI * k)));
		if (k < 1f)
		{
			return;
		}
		Destroy(this);
		oncompletetarget.SendMessage(oncomplete, oncompleteparams);
	}
}

public class WWWHelper : MonoBehaviour
{
	public delegate void HttpRequestDelegate(int id, WWW www);

	static WWWHelper instance;

	public event HttpRequestDelegate OnHttpRequest;

	public static WWWHelper Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject("WWWHelper").AddComponent<WWWHelper>();
			}
			return instance;
		}
	}

	public void get(int id, string url)
	{
		StartCoroutine(Fetch(id, url));
	}

	IEnumerator Fetch(int id, string url)
	{
		WWW www = new WWW(url);
		yield return www;
		OnHttpRequest?.Invoke(id, www);
	}
}
