/*
 * Animates this renderer's colour through keyframes each time the object is enabled. Entry i of
 * time and entry i of alpha form one key. Each pair of neighbouring keys is blended linearly over
 * the gap between their times, and when loop is set the whole run starts again from the first key.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CColorAnimation : MonoBehaviour
{
	public float[] time;
	public Color[] alpha;
	public bool loop;

	private bool use_tintcolor = false;

	void OnEnable()
	{
		StartCoroutine(render());
	}
	
	private IEnumerator render()
	{
		// Without _TintColor the main colour is set through sharedMaterial, which is this renderer's
		// own copy once material has been read above.
		if (transform.gameObject.GetComponent<Renderer>().material.HasProperty("_TintColor"))
		{
			use_tintcolor = true;
		}
		else
		{
			use_tintcolor = false;
		}

		while (true)
		{
			yield return StartCoroutine(draw_once());
			if (loop == false) break;
			// Waiting a frame between runs keeps a time array with fewer than two keys from
			// looping without end inside one frame.
			yield return 0;
		}
	}
		
	private IEnumerator draw_once()
	{
		float prev_time = 0;
		for(int i=0; i<time.Length-1; ++i)
		{
			float elapsed_time = time[i+1] - time[i];
			// This is the reciprocal of the segment length, so duration times the elapsed seconds
			// runs from 0 to 1. For time {0, 0.5, 2}, the first segment scales by 2 over 0.5 s and
			// the second by about 0.667 over 1.5 s.
			float duration = 1f/elapsed_time;
			prev_time = Time.time;
			Color from = alpha[i];
			Color to = alpha[i+1];
			
			while( (Time.time - prev_time) < elapsed_time )
			{
				float r = Mathf.Lerp(from.r, to.r, duration*(Time.time - prev_time));
				float g = Mathf.Lerp(from.g, to.g, duration*(Time.time - prev_time));
				float b = Mathf.Lerp(from.b, to.b, duration*(Time.time - prev_time));
				float a = Mathf.Lerp(from.a, to.a, duration*(Time.time - prev_time));
				
				apply_alpha(new Color(r, g, b, a));
				yield return 0;
			}
			// Sets the exact end colour, because the loop stops before the blend factor reaches 1.
			apply_alpha(to);
		}
	}

	private void apply_alpha(Color val)
	{
		if (use_tintcolor)
		{
			Color c = transform.gameObject.GetComponent<Renderer>().material.GetColor("_TintColor");
			// The value read above is replaced whole, so all four channels come from val.
			c = val;
			transform.gameObject.GetComponent<Renderer>().material.SetColor("_TintColor", c);
		}
		else
		{
			Color c = transform.gameObject.GetComponent<Renderer>().sharedMaterial.color;
			c = val;
			transform.gameObject.GetComponent<Renderer>().sharedMaterial.color = c;
		}
	}
}
