/*
 * On entering a trigger tagged "wall", logs its name and gives this object's Rigidbody to
 * gravity-driven physics.
 */
using UnityEngine;

public class CTestColliderChecker : MonoBehaviour
{
	public CTestColliderChecker()
	{
	}

	void OnTriggerEnter( Collider other )
	{
		if( other.tag == "wall")
		{
			Debug.Log( other.name );

			GetComponent<Rigidbody>().useGravity = true;
			GetComponent<Rigidbody>().isKinematic = false;
		}
	}

}
