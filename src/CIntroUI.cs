/*
 * Waits 0.1 seconds after start, then loads the scene named "main".
 */
using UnityEngine;
using System.Collections;

public class CIntroUI : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		StartCoroutine(load_game());
	}

	IEnumerator load_game()
	{
		yield return new WaitForSeconds(0.1f);
		
		Application.LoadLevel( "main");
	}
}
