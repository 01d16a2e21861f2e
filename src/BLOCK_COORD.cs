/// <summary>
/// The step that placed a block: X is one unit toward +x, Z one unit toward -z.
/// </summary>
public enum BLOCK_COORD
{
	X,
	Z,
}
