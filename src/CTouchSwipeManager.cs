/*
 * Turns left mouse input into swipe and tap events for every object in notify_list. A press starts
 * tracking; while the button is held, each frame checks whether the pointer has moved more than
 * min_swipe_distance pixels within max_swipe_time seconds, and if so sends "on_swipe" with a unit
 * vector on the dominant axis and stops tracking. A release that never produced a swipe sends
 * "on_touch_ended", and reset sends "reset". Every event reaches receivers through SendMessage
 * with a Vector2 argument.
 */
using UnityEngine;
using System.Collections.Generic;

///
///drag/swipe
///

public class CTouchSwipeManager : MonoBehaviour
{
	/// <summary>
	/// END waits for a press; BEGIN tracks one until it becomes a swipe or is released.
	/// </summary>
	private enum TOUCH_STATE : byte
	{
		BEGIN,
		MOVING,
		END,
	}

	// ==== 필드 ====

	/// 수평 드래그/슬라이드 최소 거리
	[SerializeField] private float min_swipe_distance = 20f;

	/// 히스토리
	private float touch_begin_time;

	/// 터치하기 시작한 위치
	private Vector2 touch_begin_pos;

	/// 현재 터치 스테이트
	private TOUCH_STATE touch_state;

	/// 드래그 판단 시간
	private float max_swipe_time;

	/// 세로 드래그 방향
	private float vertical_direction;
	private float horizontal_direction;

	///
	/// 통지받을 대상
	///
	[SerializeField] private List<GameObject> notify_list;

	[SerializeField] private bool is_debug;

	/// <summary>
	/// twist_angle is static, so it already holds -20 here and both axes turn by -45 + -20 = -65
	/// degrees about z.
	/// </summary>
	private readonly Vector2 UP_VECTOR = (Vector2)(Quaternion.AngleAxis( -45f + twist_angle , new Vector3(0, 0, 1)) * (Vector3) new Vector2( 0, 1));
	private readonly Vector2 RIGHT_VECTOR = (Vector2)( Quaternion.AngleAxis( -45f + twist_angle, new Vector3( 0, 0, 1)) * (Vector3) new Vector2( 1, 0));

	private float swipe_slider = 40;

	private static float twist_angle = -20f;
	
	void Awake()
	{
		max_swipe_time = 1f;
		reset();
	}

	///
	/// 터치 초기화.
	///
	public void reset()
	{
		touch_state = TOUCH_STATE.END;
		vertical_direction = 0f;
		broadcast( "reset", 0f, 0f );
	}
	
	///
	/// 터치가 시작되는 시점을 처리
	///
	private void touch_begin( Vector2 position )
	{
		touch_state = TOUCH_STATE.BEGIN;

		touch_begin_pos = position;
		touch_begin_time = Time.time;
	}

	///
	/// 히스토리 기반 드래그 판단
	///
	private bool touch_end( Vector2 position )
	{
		var touch_delta_time = Time.time - touch_begin_time;
		var distance = Vector2.Distance( position, touch_begin_pos );

		// 드래그 성립
		if( touch_delta_time < max_swipe_time && distance > min_swipe_distance)
		{
			float h_distance = position.x - touch_begin_pos.x;
			float v_distance = position.y - touch_begin_pos.y;

			// Ties go to the vertical axis; e.g. a drag of (30, -10) in 0.5 s covers 31.6 pixels,
			// beyond the default 20, and sends (1, 0).
			if( Mathf.Abs(h_distance) > Mathf.Abs(v_distance) )
			{
				vertical_direction = 0;

				if( (position.x - touch_begin_pos.x) >= 0 )
				{
					horizontal_direction = 1f;
				}
				else
				{
                    horizontal_direction = -1f;
                }
			}
			else
			{
				horizontal_direction = 0;

				if( (position.y - touch_begin_pos.y) >= 0 )
				{
					vertical_direction = 1f;
				}
				else
				{
					vertical_direction = -1f;
				}
			}

			touch_state = TOUCH_STATE.END;

			// 드래그 이벤트 호출
			broadcast( "on_swipe", horizontal_direction, vertical_direction);

			return true;
		}

		return false;
	}

	///
	/// 터치입력수행
	///
	void Update()
	{
		on_update_pc();
	}

	///
	/// PC환경에서 터치입력수행.
	///
	void on_update_pc()
	{
		if( touch_state == TOUCH_STATE.END)
		{
			if( Input.GetMouseButtonDown(0) )
			{
				touch_begin(Input.mousePosition);
			}
		}

		else
		{
			// Checking on every held frame fires a swipe as soon as the threshold is crossed,
			// before release.
			if( Input.GetMouseButton(0))
			{
				touch_end( Input.mousePosition);
			}
			else if( Input.GetMouseButtonUp(0))
			{
				touch_end(Input.mousePosition);

				// Still BEGIN means no swipe fired, including a press held past max_swipe_time, so
				// it counts as a tap.
				if( touch_state == TOUCH_STATE.BEGIN )
				{
					touch_state = TOUCH_STATE.END;

					// 터치에 통지
					broadcast( "on_touch_ended", 0f, 0f);
				}
			}
		}
	}
	
	///
	/// 현재 이벤트를 통지
	///
	private void broadcast(string function, float horizontal_direction, float vertical_direction)
	{
		for (int i = 0; i < notify_list.Count; i++)
		{
			notify_list[i].SendMessage( function, new Vector2(horizontal_direction, vertical_direction) );
		}
	}

	private void OnGUI()
	{
		if (is_debug)
		{
			// While debugging, the slider overwrites min_swipe_distance on every GUI pass with its
			// 0 to 100 value, starting at 40.
			swipe_slider = GUI.HorizontalSlider(new Rect(0, 0, 100, 50), swipe_slider, 0, 100);
			min_swipe_distance = swipe_slider;

			GUI.Label(new Rect(0, 50, 100, 50), string.Format("swipe : {0:F0}", min_swipe_distance));
		}
	}
}
