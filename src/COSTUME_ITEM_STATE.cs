/// <summary>
/// Stored as an int in the costume table. RELEASE is another name of DONT_PURCHASE: a released
/// item is one not bought yet.
/// </summary>
public enum COSTUME_ITEM_STATE
{
	DONT_PURCHASE,
	RELEASE = DONT_PURCHASE,
	PURCHASE,
	EQUIP,
}
