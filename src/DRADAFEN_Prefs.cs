using UnityEngine;

/// <summary>
/// The game's prefs over PlayerPrefs. Keys are used as given; GetRealKey gives the stored key of
/// a table key (e.g. costume_info), kept apart from the plain PlayerPrefs key of older saves.
/// </summary>
public class DRADAFEN_Prefs : CSingleton<DRADAFEN_Prefs>
{
	private const string KEY_PREFIX = "dradafen_";

	public string GetRealKey(string key)
	{
		return KEY_PREFIX + key;
	}

	public bool HasKey(string key)
	{
		return PlayerPrefs.HasKey(key);
	}

	// An empty string when the key is missing.
	public string GetString(string key)
	{
		return PlayerPrefs.GetString(key);
	}

	public void SetString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
	}
}
