using UnityEngine;

/// <summary>
/// The daily reward's prefs over PlayerPrefs, stored under "secure_" + key.
/// </summary>
public class SecurePrefs : CSingleton<SecurePrefs>
{
	private const string KEY_PREFIX = "secure_";

	public string GetString(string key, string defaultValue)
	{
		return PlayerPrefs.GetString(KEY_PREFIX + key, defaultValue);
	}

	public void SetString(string key, string value)
	{
		PlayerPrefs.SetString(KEY_PREFIX + key, value);
	}
}
