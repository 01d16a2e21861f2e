using UnityEngine;

/// <summary>
/// One block of the path. Its two wall children (tag wall) stop a goat that runs off the path:
/// the front wall on the -z side, the side wall on the +x side.
/// </summary>
public class CBlock : MonoBehaviour
{
	[SerializeField] private BoxCollider front_wall;
	[SerializeField] private BoxCollider side_wall;

	public BLOCK_COORD coords { get; set; }
	public CBlock next_block { get; private set; }
	public short block_index { get; private set; }
	public CItem item_object { get; private set; }

	public void link_nextblock(CBlock next)
	{
		next_block = next;
	}

	// The pool index the block came from and the item placed on it (or null).
	public void update_block_index(short index, CItem item)
	{
		block_index = index;
		item_object = item;
	}

	// The decoy block has no walls.
	public void enable_front_wall_collider(bool flag)
	{
		if (front_wall != null)
			front_wall.enabled = flag;
	}

	public void enable_side_wall_collider(bool flag)
	{
		if (side_wall != null)
			side_wall.enabled = flag;
	}
}
