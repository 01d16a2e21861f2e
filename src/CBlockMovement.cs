/*
 * Makes a block fall away: destroy sets the block's scroll speed ratio to 1, restarts its
 * scrolling, and after two seconds passes the block to the callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CBlockMovement : MonoBehaviour {
	private CScrollObject scroll_object;
	private Collider[]	 colliders;

    public delegate void CallbackObject(GameObject obj);
	
	void Awake () {
		scroll_object	= this.gameObject.GetComponent<CScrollObject>();
		colliders		= this.gameObject.GetComponentsInChildren<Collider>();
	}

	public void destroy(CallbackObject on_finished) {
		StartCoroutine(run_block_destroy_action(on_finished));
	}

	IEnumerator run_block_destroy_action(CallbackObject on_finished) {

		this.scroll_object.update_speed_ratio(1f);
		
		this.scroll_object.restart(false);

		yield return new WaitForSeconds(2f);
		
		// The callback gets this block so that its owner can pool it and stop tracking it.
		on_finished(this.gameObject);
    }
}
