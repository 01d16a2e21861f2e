/// <summary>
/// Counts the continues of one game: one is allowed.
/// </summary>
public class CPlayingContinueManager
{
	private const int MAX_CONTINUE_COUNT = 1;

	private int continue_count;

	public bool can_continue()
	{
		return continue_count < MAX_CONTINUE_COUNT;
	}

	public void plus_continue_count()
	{
		++continue_count;
	}

	public void reset_continue_count()
	{
		continue_count = 0;
	}
}
