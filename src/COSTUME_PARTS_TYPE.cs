/// <summary>
/// Stored as an int in the costume table; also the index of the shop tabs and costume slots.
/// </summary>
public enum COSTUME_PARTS_TYPE
{
	CLOTH,
	HAT,
	BELL,
}
