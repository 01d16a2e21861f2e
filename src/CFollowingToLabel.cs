/*
 * Keeps this object beside a UILabel, in edit mode too: each frame its local x follows the label's
 * width and pivot plus an offset, its local y equals offset.y, and z is kept.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CFollowingToLabel : MonoBehaviour
{
	[SerializeField] private UILabel owner_label;

	[SerializeField] private Vector2 offset;

	[SerializeField] private bool is_head;

	private Transform tr;

	void Awake()
	{
		tr = gameObject.transform;
	}
	
	void Update()
	{
		if( owner_label == null )
		{
			return;
		}

		float pivot_percentage = 0;

		// The factor scales the label width: e.g. width 200 with Center pivot and not head gives x
		// = 100 + offset.x; right pivots give 0 or -200; other pivots give 200, or 0 for the head.
		switch( owner_label.pivot )
		{
			case UIWidget.Pivot.Center:
				if( is_head == false )
				{
					pivot_percentage = 0.5f;
				}
				else
				{
					pivot_percentage = -0.5f;
				}
				break;

			case UIWidget.Pivot.TopRight:
			case UIWidget.Pivot.Right:
			case UIWidget.Pivot.BottomRight:
				if( is_head == false )
				{
					pivot_percentage = 0;
				}
				else
				{
					pivot_percentage = -1f;
				}

				break;

			default:
				if( is_head == false)
				{
					pivot_percentage = 1f;
				}
				break;
		}

		Vector3 location = tr.localPosition;

		location.x = (owner_label.width * pivot_percentage) + offset.x;
		location.y = offset.y;

		tr.localPosition = location;
	}
}
