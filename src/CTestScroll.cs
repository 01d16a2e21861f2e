/*
 * After a three-second delay, moves the object along direction every frame; the direction can be
 * reversed whole or have only its x set.
 */
using UnityEngine;
using System.Collections;

public class CTestScroll : MonoBehaviour
{
	private const float speed_per_sec = 1;

	[SerializeField] private float speed_ratio;

	///
	/// 이동 방향
	/// 
	[SerializeField] private Vector3 direction;

	public CTestScroll()
	{
	}

	void Start()
	{
		StartCoroutine( loop() );
	}

	private IEnumerator loop()
	{
		yield return new WaitForSeconds(3);
		while( true)
		{
			var current_velocity = speed_per_sec * speed_ratio;
			// Speed is speed_ratio units per second along direction; e.g. ratio 2 and direction
			// (1,0,0) move 2 units right per second.
			transform.position += Time.smoothDeltaTime * direction * current_velocity;

			yield return 0;
		}
	}

	///
	/// 스크롤 방향 전환
	///
	public void invert_direction()
	{
		direction *= -1;
	}

	///
	/// 강제로 x축의 방향을 지정 
	///
	public void force_change_direction( float x )
	{
		direction.x = x;
	}
}
