/// <summary>
/// Two kinds of animal, stored as byte values 0 and 1.
/// </summary>
public enum ANIMAL_TYPE : byte
{
	ANIMAL,
	BEAST,
}
