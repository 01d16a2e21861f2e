// Stand-in of NGUI's Localization, written for this project's calls: the Resources "Localization" CSV (first row KEY,EN,KR,...) and the language choice.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Localization
{
	static Dictionary<string, string[]> table;
	static List<string> languages;
	static int column;

	// Plain cells: no quotes or commas in the table.
	static void Load()
	{
		if (table != null)
		{
			return;
		}
		table = new Dictionary<string, string[]>();
		string[] lines = ((TextAsset)Resources.Load("Localization")).text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
		languages = lines[0].Split(',').Skip(1).ToList();
		foreach (string line in lines.Skip(1))
		{
			string[] cells = line.Split(',');
			table[cells[0]] = cells.Skip(1).ToArray();
		}
		column = languages.IndexOf(PlayerPrefs.HasKey("Language") ? PlayerPrefs.GetString("Language") : languages[0]);
	}

	// Setting it switches the texts, sends OnLocalize to every active object that has a handler, and keeps the choice for the next start.
	public static string language
	{
		set
		{
			Load();
			column = languages.IndexOf(value);
			PlayerPrefs.SetString("Language", value);
			List<GameObject> receivers = new List<GameObject>();
			foreach (GameObject root in new List<GameObject>(Engine.SceneObjects))
			{
				if (root == null || root.transform.parent != null)
				{
					continue;
				}
				foreach (MonoBehaviour b in root.GetComponentsInChildren<MonoBehaviour>())
				{
					if (!receivers.Contains(b.gameObject) && EventDelegate.FindMethod(b.GetType(), "OnLocalize") != null)
					{
						receivers.Add(b.gameObject);
					}
				}
			}
			foreach (GameObject go in receivers)
			{
				if (go != null && go.activeInHierarchy)
				{
					go.SendMessage("OnLocalize");
				}
			}
		}
	}

	// The current language's text; a language without a column gives the first language's; a missing key gives the key.
	public static string Get(string key)
	{
		Load();
		string[] row;
		return table.TryGetValue(key, out row) ? row[Math.Max(column, 0)] : key;
	}
}
