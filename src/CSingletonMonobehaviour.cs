using UnityEngine;

// A scene singleton: Instance finds the scene's T, or makes a GameObject named after T that holds one.
public class CSingletonMonobehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static T Instance
	{
		get
		{
			// A destroyed instance counts as null, so a new scene finds or makes its own.
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(T)) as T;
				if (instance == null)
					instance = new GameObject(typeof(T).Name).AddComponent<T>();
			}
			return instance;
		}
	}
}
