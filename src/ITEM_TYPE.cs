/// <summary>
/// Stored as a byte. CContinueUI casts the carrot, flower and star indexes 0 to 2 to it.
/// </summary>
public enum ITEM_TYPE : byte
{
	CARROT,
	FLOWER,
	STAR,
	MAGNET,
}
