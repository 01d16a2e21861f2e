using UnityEngine;
using System.IO;

/// <summary>
/// Keeps the user's save data in one text file in the persistent data folder.
/// </summary>
public class CSaveFileManager : CSingleton<CSaveFileManager>
{
	private const string FILE_NAME = "savedata.txt";

	private string file_path
	{
		get { return Path.Combine(Application.persistentDataPath, FILE_NAME); }
	}

	public void save(string data)
	{
		File.WriteAllText(file_path, data);
	}

	// Null when nothing was saved yet.
	public string load()
	{
		return File.Exists(file_path) ? File.ReadAllText(file_path) : null;
	}
}
