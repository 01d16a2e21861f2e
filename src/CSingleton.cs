// A plain singleton: Instance makes one T on first use and keeps it for the process.
public class CSingleton<T> where T : class, new()
{
	private static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
				instance = new T();
			return instance;
		}
	}

	protected CSingleton()
	{
	}
}
