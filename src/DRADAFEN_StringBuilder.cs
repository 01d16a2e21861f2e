using System.Text;

/// <summary>
/// One shared StringBuilder for joining short strings.
/// </summary>
public class DRADAFEN_StringBuilder : CSingleton<DRADAFEN_StringBuilder>
{
	private StringBuilder builder = new StringBuilder();

	// clear starts a new string; otherwise the values go after the last result.
	public string Append(bool clear, params string[] values)
	{
		if (clear)
			builder.Length = 0;
		foreach (string value in values)
			builder.Append(value);
		return builder.ToString();
	}
}
