/*
 * Test receiver for the on_swipe and on_touch_ended messages: a swipe moves the object vertically
 * by twice direction.y, and a touch end doubles its scale over one second.
 */
using UnityEngine;
using System.Collections;

public class CDummy : MonoBehaviour
{
	private bool now_scaling;

	/// <summary>
	/// The lerp factor grows from 0 to 1 as one second passes; now_scaling keeps a second coroutine
	/// from starting meanwhile.
	/// </summary>
	private IEnumerator scale_up()
	{
		now_scaling = true;

		var begin_scale = transform.localScale;
		var begin_time = Time.time;

		while( Time.time - begin_time <= 1f)
		{
			transform.localScale = Vector3.Lerp( begin_scale, begin_scale * 2, Time.time - begin_time);

			yield return 0;
		}

		now_scaling = false;
	}

	private void on_swipe( Vector2 direction )
	{
		transform.position += new Vector3( 0, direction.y * 2, 0);
	}

	private void on_touch_ended(Vector2 direction )
	{
		if( !now_scaling)
		{
			StartCoroutine( scale_up() );
		}
	}
}
