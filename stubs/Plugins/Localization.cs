// Stand-in of NGUI's Localization, written for this project's calls: the Resources "Localization" CSV (first row KEY,EN,KR,...) and the language choice.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	static Dictionary<string, string[]> table;
	static List<string> languages;
	static string current;
	static int column;

	static void Load()
	{
		if (table != null)
		{
			return;
		}
		table = new Dictionary<string, string[]>();
		languages = new List<string>();
		TextAsset asset = Resources.Load("Localization") as TextAsset;
		if (asset == null)
		{
			Debug.LogError("Localization: Resources/Localization not found");
		}
		else
		{
			List<List<string>> rows = ReadCsv(asset.text.TrimStart('\uFEFF'));
			for (int i = 1; rows.Count > 0 && i < rows[0].Count; i++)
			{
				languages.Add(rows[0][i].Trim());
			}
			for (int r = 1; r < rows.Count; r++)
			{
				if (rows[r][0].Length > 0)
				{
					table[rows[r][0]] = rows[r].GetRange(1, rows[r].Count - 1).ToArray();
				}
			}
		}
		Select(PlayerPrefs.HasKey("Language") ? PlayerPrefs.GetString("Language") : (languages.Count > 0 ? languages[0] : "EN"));
	}

	static void Select(string lang)
	{
		current = lang;
		column = languages.IndexOf(lang);
	}

	// Quoted fields may hold commas, line breaks and doubled quotes; a written \n becomes a line break, as in NGUI.
	static List<List<string>> ReadCsv(string s)
	{
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder cell = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i <= s.Length; i++)
		{
			char c = i < s.Length ? s[i] : '\n';
			if (quoted)
			{
				if (c != '"')
				{
					cell.Append(c);
				}
				else if (i + 1 < s.Length && s[i + 1] == '"')
				{
					cell.Append('"');
					i++;
				}
				else
				{
					quoted = false;
				}
			}
			else if (c == '"')
			{
				quoted = true;
			}
			else if (c == ',' || c == '\n' || c == '\r')
			{
				row.Add(cell.ToString().Replace("\\n", "\n"));
				cell.Clear();
				if (c != ',')
				{
					if (c == '\r' && i + 1 < s.Length && s[i + 1] == '\n')
					{
						i++;
					}
					if (row.Count > 1 || row[0].Length > 0)
					{
						rows.Add(row);
					}
					row = new List<string>();
				}
			}
			else
			{
				cell.Append(c);
			}
		}
		return rows;
	}

	// Setting it switches the texts, sends OnLocalize to every active object that has a handler, and keeps the choice for the next start.
	public static string language
	{
		get
		{
			Load();
			return current;
		}
		set
		{
			Load();
			Select(value);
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

	// The current language's text; an empty cell or a language without a column gives the first language's; a missing key gives the key.
	public static string Get(string key)
	{
		Load();
		string[] row;
		if (key == null || !table.TryGetValue(key, out row) || row.Length == 0)
		{
			return key;
		}
		return column >= 0 && column < row.Length && row[column].Length > 0 ? row[column] : row[0];
	}
}
