/*
 * Centers the attached UICenterOnChild on the target exactly once, on the first LateUpdate after
 * each enable.
 */
using UnityEngine;

public class CDefaultCenterOn : MonoBehaviour
{
	[SerializeField] private Transform target_transform;

	private bool flag = true;

	void Awake()
	{
	}

	void LateUpdate()
	{
		if( flag == true )
		{
			GetComponent<UICenterOnChild>().CenterOn( target_transform );
			flag = false;
		}
	}

	void OnEnable( )
	{
		flag = true;
	}
}
