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
	public enum EaseType { linear, easeInOutSine, easeOutExpo }

	Vector3 from;
	Vector3 to;
	float time;
	float elapsed;
	bool local;
	EaseType ease;
	string oncomplete;
	object oncompleteparams;
	GameObject oncompletetarget;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable(StringComparer.OrdinalIgnoreCase);
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			h[args[i]] = args[i + 1];
		}
		return h;
	}

	// Moves the object over `time` seconds of game time, then sends oncomplete(oncompleteparams) to oncompletetarget or the object.
	public static void MoveTo(GameObject target, Hashtable args)
	{
		Hashtable a = new Hashtable(StringComparer.OrdinalIgnoreCase);
		foreach (DictionaryEntry e in args)
		{
			a[e.Key.ToString()] = e.Value;
		}
		iTween t = target.AddComponent<iTween>();
		t.local = a["islocal"] is bool b && b;
		t.from = t.local ? target.transform.localPosition : target.transform.position;
		Vector3 to = a["position"] is Vector3 p ? p : t.from;
		t.to = new Vector3(Num(a["x"], to.x), Num(a["y"], to.y), Num(a["z"], to.z));
		t.time = Num(a["time"], 1f);
		t.ease = a["easetype"] is EaseType et ? et : EaseType.easeOutExpo;
		t.oncomplete = a["oncomplete"] as string;
		t.oncompleteparams = a["oncompleteparams"];
		t.oncompletetarget = a["oncompletetarget"] as GameObject;
	}

	static float Num(object o, float fallback)
	{
		return o == null ? fallback : Convert.ToSingle(o);
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		float k = time > 0f ? Math.Min(1f, elapsed / time) : 1f;
		float e = ease == EaseType.linear ? k : ease == EaseType.easeInOutSine ? 0.5f * (1f - (float)Math.Cos(Math.PI * k)) : (k >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * k));
		Vector3 pos = from + (to - from) * e;
		if (local)
		{
			transform.localPosition = pos;
		}
		else
		{
			transform.position = pos;
		}
		if (k < 1f)
		{
			return;
		}
		Destroy(this);
		if (!string.IsNullOrEmpty(oncomplete))
		{
			GameObject receiver = oncompletetarget != null ? oncompletetarget : gameObject;
			if (oncompleteparams != null)
			{
				receiver.SendMessage(oncomplete, oncompleteparams);
			}
			else
			{
				receiver.SendMessage(oncomplete);
			}
		}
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
				instance = UnityEngine.Object.FindObjectOfType(typeof(WWWHelper)) as WWWHelper;
			}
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
		if (OnHttpRequest != null)
		{
			OnHttpRequest(id, www);
		}
	}
}
