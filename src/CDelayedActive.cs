/*
 * Blinks every descendant of this object. Each time it is enabled it hides them, shows them after
 * delay seconds and hides them again hide_delay seconds later, repeating that cycle while is_loop
 * is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CDelayedActive : MonoBehaviour
{
	public float delay;
	public float hide_delay;
	public bool is_loop;
	
	private List<Transform> children;
	
	void Awake()
	{
		Transform my_tr = this.gameObject.transform;
		
		this.children = new List<Transform>();
		// The true argument includes inactive descendants, which play itself deactivates; nested
		// grandchildren are toggled as well.
		Transform[] trs = this.gameObject.GetComponentsInChildren<Transform>(true);
		foreach (Transform tr in trs)
		{
			if (tr != my_tr)
				this.children.Add(tr);
		}
	}
	
	void OnEnable()
	{
		StartCoroutine(play());
	}
	
	private IEnumerator play()         
	{
		// hide all action
		children.ForEach(tr => {
			tr.gameObject.SetActive(false);
		});
		
		// show and hide using delay
		while (true)
		{
			yield return new WaitForSeconds(delay);
			
			children.ForEach(tr => {
				tr.gameObject.SetActive(true);
			});
			
			yield return new WaitForSeconds(hide_delay);
			children.ForEach(tr => {
				tr.gameObject.SetActive(false);
			});
			
			if (false == is_loop) break;
		}
	}
}
