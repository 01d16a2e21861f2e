/*
 * Each left mouse press reverses the attached CScrollObject's direction.
 */
using UnityEngine;

public class CTestTouch : MonoBehaviour
{
	public CTestTouch()
	{
	}

	void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			GetComponent<CScrollObject>().invert_direction();
		}
	}
}
