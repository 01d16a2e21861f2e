/// <summary>
/// Six animation states, stored as byte values 0 through 5.
/// </summary>
public enum ANIMATION_INDEX : byte
{
	IDLE,
	RUNNING,
	FALL,
	WAITING,
	ENDING_RIGHT_SIDE,
	ENDING_LEFT_SIDE,
}
