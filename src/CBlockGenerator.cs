/*
 * Builds a path of pooled blocks, placing each new block one unit along +x or −z from the previous
 * one, linking it to that block and sometimes adding a fake block at a turn. initialize must run
 * first because it creates the lists and the per-prefab pools, and update_from_leveldata must set
 * reflevel before blocks are generated. generate_initial_blocks lays the starting path. restart
 * runs a loop every 0.1 seconds: a block past the z line goes back to its pool and a new block is
 * added at the end, and fake blocks start falling earlier. Falling blocks stay in their own list
 * until the CBlockMovement callback returns them, and destroy_all returns both lists to the pools.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CBlockGenerator : MonoBehaviour {
	/// <summary>
	/// block_position rises by one on each add_x and falls by one on each add_z, and these bounds
	/// force the opposite step so it stays within −3..3.
	/// </summary>
	const short MAX_LEFT_BLOCK_POSITION = -3;
    const short MAX_RIGHT_BLOCK_POSITION = 3;
	/// <summary>
	/// run_generator recycles a block and adds a new one when its world z reaches this line; blocks
	/// tagged obstacle start to fall earlier, at −3.
	/// </summary>
	const float BLOCK_DROPPING_Z_LINE = 10f;
	const float FAKE_BLOCK_DROPPING_Z_LINE = -3f;
		
	const string TAG_FAKE_BLOCK = "obstacle";

	const int BEGIN_GENERATED_BLOCK_COUNT = 33;
	const int MAX_POOLING_OBJECT_COUNT = 15;

	/// <summary>
	/// This is both the prefab index and the block_pool key for fake blocks, so prefab_blocks needs
	/// at least seven entries.
	/// </summary>
	const int FAKE_BLOCK_PREFAB_INDEX = 6;

	[SerializeField] private GameObject[] prefab_blocks;

	private RefLevel reflevel;

	private int block_position;

	private Transform last_cube;

	/// <summary>
	/// There is one pool per prefab, keyed by its index in prefab_blocks, and push_block picks the
	/// pool from the block's stored block_index.
	/// </summary>
	private Dictionary<short, CGameObjectpool<GameObject>> block_pool;

	/// <summary>
	/// This list holds active blocks in creation order, fake blocks included, and falling_objects
	/// holds blocks that are falling until their callback pools them.
	/// </summary>
	private List<GameObject> live_objects;
	private List<GameObject> falling_objects;

	private CItemGenerator item_generator;
	private CScrollObject scroll_object;
	
	public void initialize(float default_speed) {
		scroll_object = gameObject.GetComponent<CScrollObject>();
		scroll_object.update_speed(default_speed);
		
		this.item_generator 		= gameObject.GetComponent<CItemGenerator>();
		this.item_generator.load_items();

		live_objects = new List<GameObject>();
		falling_objects = new List<GameObject>();
		
		block_pool = new Dictionary<short, CGameObjectpool<GameObject>>();

		for( short i = 0 ; i < prefab_blocks.Length ; ++i ) {
			// Each pool's factory creates an inactive copy parented under this generator, so the
			// pooled blocks move with its transform.
			var pool = new CGameObjectpool<GameObject>(MAX_POOLING_OBJECT_COUNT, prefab_blocks[i], original => {
				GameObject obj = (GameObject)Instantiate(original);
				obj.transform.parent = transform;
				obj.SetActive( false );
				return (obj);
			});

			block_pool.Add (i, pool);
		}
	}

	public void generate_initial_blocks() {

		// This guard stops a second call from adding another start onto a path that already
		// exists.
		if( live_objects.Count >= 1 )
			return;

        // There is no last_cube yet, so this first block goes to the local origin.
        add_x();
        live_objects[0].GetComponent<BoxCollider>().enabled = false;

        // The count starts again here: two x steps leave it at 2, and then 30 random steps follow.
        block_position = 0;

        for(int i=0;i<2;++i)
        {            
            add_x();
            ++block_position;
        }
      
		for (int i = 0; i < 30; i++) {
			generate_one_block();
		}
	}
	
	public void reset_position ()
	{
		transform.position = Vector3.zero;
	}

	public void restart() {
		StopAllCoroutines();
		// Existing coroutines are stopped first so that only one generator loop runs; this also
		// stops any falling sequence that is running.
		StartCoroutine(run_generator());		

		this.scroll_object.restart(false);
	}
	
	public void destroy_all ()
	{
		// With last_cube cleared, the next add_x or add_z starts again at the origin, with no link
		// and no fake block.
		last_cube = null;
		
		for (var i = 0 ; i < live_objects.Count ; ++i){
			push_block(live_objects[i]);
		}
		
		live_objects.Clear();

		for (var i = 0 ; i < falling_objects.Count ; ++i)
			push_block(falling_objects[i]);

		falling_objects.Clear();
	}

	public void update_from_leveldata(RefLevel reflevel) {
		this.reflevel 				= reflevel;

		this.scroll_object.update_speed_ratio(this.reflevel.speed_ratio);
	}

	private void destroy_block(GameObject block, bool is_falling) {
		// The block leaves live_objects before it is pooled or falls, so the generator loop no
		// longer checks it.
		live_objects.Remove (block);

		if( is_falling )
			fall_block(block);
		else
			push_block(block);
	}
	
	private void fall_block(GameObject block) {
		falling_objects.Add (block);

		// The block goes back to its pool only when CBlockMovement calls back, so until then it
		// stays in falling_objects.
		block.GetComponent<CBlockMovement>().destroy( (GameObject obj) => {
			push_block(obj);
			falling_objects.Remove(obj);
		});
	}

	public void falling_all_blocks() {
		StartCoroutine(run_block_falling_action());	
	}

	IEnumerator run_block_falling_action() {
		// Blocks fall one at a time, 0.05 s apart, in list order, and the list is cleared only
		// after the last one has started.
		WaitForSeconds delay_sec = new WaitForSeconds(0.05f);

		for ( int i = 0 ; i < live_objects.Count ; i++ ) {
			fall_block(live_objects[i]);
			yield return delay_sec;
		}

		live_objects.Clear();
	}

	IEnumerator run_generator() {
		WaitForSeconds delay = new WaitForSeconds (0.1f);

		while (true) {

			for ( int i = 0 ; i < live_objects.Count ; ++i ) {
				if( live_objects[i].transform.position.z >= BLOCK_DROPPING_Z_LINE) {
					// Only one block is recycled per tick: the loop breaks because the removal
					// shifts the list. Each recycled block is replaced at once.
					destroy_block(live_objects[i], false);
					generate_one_block();
					break;
				} else {
					// Fake blocks are never replaced; they only fall once they pass −3.
					if( live_objects[i].tag.CompareTo(TAG_FAKE_BLOCK) == 0 ) {
						if( live_objects[i].transform.position.z >= FAKE_BLOCK_DROPPING_Z_LINE) {
							destroy_block(live_objects[i], true);
						}
					}
				}		
			}

			yield return delay;
		}
	}

	void generate_one_block() {		
		// Random.Range(0, 2) returns 0 or 1. For example, at block_position 3 a roll of 0 is
		// forced to add_z, giving 2, and at −3 a roll of 1 is forced to add_x, giving −2.
		if (UnityEngine.Random.Range (0, 2) == 1) 
		{
			if (block_position <= MAX_LEFT_BLOCK_POSITION)
			{
				add_x();
				block_position++;
			}
			else
			{
				add_z();
				block_position--;
			}
		} 
		else 
		{
			if (block_position >= MAX_RIGHT_BLOCK_POSITION)
			{
				add_z();
				block_position--;
			}
			else
			{
				add_x();
				block_position++;
			}
		}
	}

	void add_z ()
	{
		Vector3 pos = Vector3.zero;
        
		if (last_cube != null) {
			pos = last_cube.localPosition;
			// With the last block at (4,0,−2), add_z places this one at (4,0,−3), while add_x
			// would give (5,0,−2).
			pos.z--;
		}
		GameObject inst = pop_normal_block();
		live_objects.Add (inst);

		inst.transform.localPosition = pos;
		inst.transform.localRotation =  Quaternion.identity;
		
		inst.GetComponent<CBlock>().coords = BLOCK_COORD.Z;
		// This has to run before last_cube is replaced, because it sets the walls on the previous
		// block.
		change_wall_state(inst);

		if( last_cube != null) { 
			last_cube.GetComponent<CBlock>().link_nextblock(inst.GetComponent<CBlock>());			
			add_fake_block(inst.GetComponent<CBlock>(), last_cube.GetComponent<CBlock>());
		}

		last_cube = inst.transform;
	}

	void add_x ()
	{
		Vector3 pos = Vector3.zero;
        
		if (last_cube != null) {
			pos = last_cube.localPosition;
			pos.x++;
		}
		GameObject inst = pop_normal_block();
		live_objects.Add (inst);

		inst.transform.localPosition = pos;
		inst.transform.localRotation =  Quaternion.identity;

		inst.GetComponent<CBlock>().coords = BLOCK_COORD.X;
		change_wall_state(inst);

		if( last_cube != null) { 
			last_cube.GetComponent<CBlock>().link_nextblock(inst.GetComponent<CBlock>());			
			add_fake_block(inst.GetComponent<CBlock>(), last_cube.GetComponent<CBlock>());
		}
		
		last_cube = inst.transform;
	}

	/// <summary>
	/// A fake block appears only at a turn, and only when the level's random check passes. For
	/// example, a previous block at (2,0,0) turning to z puts the current block at (2,0,−1) and the
	/// fake at (1,0,−1), while a z-to-x turn from (2,0,−1) gives (3,0,−1) and a fake at (3,0,0).
	/// </summary>
	void add_fake_block(CBlock current_block, CBlock prev_block) {
		if( prev_block == null )
			return;

		if( current_block.coords == prev_block.coords )
			return;

		if( !reflevel.is_random_spawn_fake_block() )
			return;

		GameObject inst = pop_specific_block(FAKE_BLOCK_PREFAB_INDEX);
		live_objects.Add (inst);

		if( current_block.coords == BLOCK_COORD.Z && prev_block.coords == BLOCK_COORD.X ) {
			inst.transform.localPosition 	= current_block.transform.localPosition + new Vector3(-1, 0, 0);
		} else {
			inst.transform.localPosition 	= current_block.transform.localPosition + new Vector3(0, 0, 1);
		}

		inst.transform.localRotation 	=  Quaternion.identity;
	}


    private GameObject pop_normal_block()
	{
        // The index chosen from the shared block reference must be a key in block_pool.
        short random = (short)CSingleton<CGameReferences>.Instance.ref_block_generate.get_random_block();
		return pop_specific_block(random);
	}
   
	private GameObject pop_specific_block(short block_index)
	{
        GameObject inst                     = block_pool[block_index].pop();
        CItem item = null;
        // Items are generated only once four blocks are live, so the first blocks of a new path
        // carry none.
        if (live_objects.Count >= 4)
        {
            item = item_generator.random_generate(reflevel.level, inst);
        }

        inst.GetComponent<CBlock>().update_block_index(block_index, item);
		inst.GetComponent<BoxCollider>().enabled     = true;
        
        Vector3 scaleSize = Vector3.one;
       
        // In auto-move test mode the colliders shrink to 0.2, which matches
        // enable_cube_collider_for_auto_testing.
        if (CSingletonMonobehaviour<CGameManager>.Instance.test_auto_move)
        {
            scaleSize = new Vector3(0.2f, 0.2f, 0.2f);
        }

        inst.GetComponent<BoxCollider>().size = scaleSize;
        inst.SetActive(true);

		return inst;
	}

    private void push_block(GameObject obj)
    {
		CBlock block = obj.GetComponent<CBlock>();
		
        short block_index = block.block_index;

        block_pool[block_index].push(obj);
        obj.SetActive(false);

		// If the block carries an item, the item goes back to item_generator together with the
		// block.
		if( block.item_object != null )
			item_generator.push( block.item_object );
    }

	/// <summary>
	/// The walls of the previous block are set by the turn: a block followed by an X block gets
	/// only its front wall collider, and one followed by a Z block gets only its side wall
	/// collider.
	/// </summary>
	private void change_wall_state(GameObject inst)
	{
		if( last_cube == null )
			return;

		BLOCK_COORD last_coord = last_cube.GetComponent<CBlock>().coords;
		BLOCK_COORD current_coord = inst.GetComponent<CBlock>().coords;

		CBlock _last_block = last_cube.GetComponent<CBlock>();

		if( last_coord == BLOCK_COORD.X && current_coord == BLOCK_COORD.X )
		{
			_last_block.enable_front_wall_collider(true);
			_last_block.enable_side_wall_collider(false);
		}
		else if( last_coord == BLOCK_COORD.X && current_coord == BLOCK_COORD.Z )
		{
			_last_block.enable_front_wall_collider(false);
			_last_block.enable_side_wall_collider(true);
		}
		else if( last_coord == BLOCK_COORD.Z && current_coord == BLOCK_COORD.Z)
		{
			_last_block.enable_front_wall_collider(false);
			_last_block.enable_side_wall_collider(true);
		}
		else 
		{
			_last_block.enable_front_wall_collider(true);
			_last_block.enable_side_wall_collider(false);
		} 
	}
	
	public void pause() {
		StopAllCoroutines();		
		scroll_object.pause();
	}

	/// <summary>
	/// This changes only the blocks that are live now; blocks popped later set their own size from
	/// test_auto_move.
	/// </summary>
	public void enable_cube_collider_for_auto_testing(bool flag) {
		Vector3 scale_size = Vector3.one;

		if( flag )
			scale_size = new Vector3(0.2f, 0.2f, 0.2f);

		for ( int i = 0 ; i < live_objects.Count ; ++i ) {
			live_objects[i].GetComponent<BoxCollider>().size = scale_size; 
		}
	}
}
