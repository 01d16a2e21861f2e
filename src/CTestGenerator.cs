using UnityEngine;
using System.Collections;

public class CTestGenerator : MonoBehaviour
{
	/// 이전 방향 누적량.
	/// -값은 z방향, +값은 x방향.
	private int count;

	/// 마지막 생성된 큐브.
	[SerializeField] private Transform last_cube;

	[SerializeField] private GameObject prefab_cube;

	public CTestGenerator()
	{
	}

	// Use this for initialization
	void Start()
	{
		count = 0;

		for (int i = 0; i < 20; i++)
		{
			generate();
		}

		StartCoroutine(loop());
	}

	///
	/// 큐브 자동 생성
	///
	private IEnumerator loop()
	{
		while (true)
		{
			generate();
			
			yield return new WaitForSeconds(0.2f);
		}
	}

	private void generate()
	{
		// Half the time z is preferred until the balance drops below -2; otherwise x is preferred
		// up to 5. This keeps the path drifting toward x.
		if (Random.Range(0, 2) == 1)
		{
			// 상하 입력
			if (count >= -2)
			{
				this.add_z();
				count--;
			}
			else
			{
				this.add_x();
				count++;
			}
		}
		else
		{
			// 좌우 입력
			if (count >= 5)
			{
				this.add_z();
				count--;
			}
			else
			{
				this.add_x();
				count++;
			}
		}
	}

	/// z축에 레이어 추가
	private void add_z()
	{
		var new_position = last_cube.localPosition;
		// Each z step is one unit in negative z from the last block.
		new_position.z--;

		var new_obj = Instantiate<GameObject>( prefab_cube );
		new_obj.transform.parent = transform;

		new_obj.transform.localPosition = new_position;
		new_obj.transform.localRotation = Quaternion.identity;

		new_obj.GetComponent<CBlock>().coords = BLOCK_COORD.Z;

		// Must run before last_cube is replaced, since it edits the previous block.
		change_wall_state( new_obj );

		last_cube = new_obj.transform;
	}

	/// x축에 레이어 추가
	private void add_x()
	{
		var new_position = last_cube.localPosition;
		new_position.x++;

        var new_obj = Instantiate<GameObject>( prefab_cube );
        new_obj.transform.parent = transform;

        new_obj.transform.localPosition = new_position;
		new_obj.transform.localRotation = Quaternion.identity;

		new_obj.GetComponent<CBlock>().coords = BLOCK_COORD.X;

		change_wall_state( new_obj );

        last_cube = new_obj.transform;
	}

	/// <summary>
	/// Turns off the previous block's wall collider on the side the new block joins.
	/// </summary>
	private void change_wall_state( GameObject inst )
	{
		var last_coord = last_cube.GetComponent<CBlock>().coords;
		var inst_coord = inst.GetComponent<CBlock>().coords;

		var last_block = last_cube.GetComponent<CBlock>();

		if( last_coord == BLOCK_COORD.X && inst_coord == BLOCK_COORD.X )
		{
			// 측면 벽에서 z축으로 향하는 상황 : 마지막 블록의 측면 충돌체 off
			last_block.enable_side_wall_collider(false);
		}

		else if( last_coord == BLOCK_COORD.X && inst_coord == BLOCK_COORD.Z )
		{
			// 측면이 전면방향으로 방향을 바꿨다.
			last_block.enable_front_wall_collider(false);
		}
		
		else if( last_coord == BLOCK_COORD.Z && inst_coord == BLOCK_COORD.Z )
		{
			// 전면 벽에서 z축으로 향하는 상황 : 마지막 블록의 전면 충돌체 off
			last_block.enable_front_wall_collider(false);
		}

		else
		{
			// 전면-측면 꺾인 위치 : 마지막 블록의 측면 충돌체 off
			last_block.enable_side_wall_collider(false);
		}
	}
}
