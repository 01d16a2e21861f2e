using UnityEngine;

/// <summary>
/// Shakes the camera around its place for a while when asked.
/// </summary>
public class CCameraShake : MonoBehaviour
{
	[SerializeField] private float amount = 0.1f;

	private float time_left;
	private Vector3 origin;

	public void shake(float seconds)
	{
		if (time_left <= 0f)
			origin = transform.localPosition;
		time_left = seconds;
	}

	void Update()
	{
		if (time_left <= 0f) return;

		time_left -= Time.deltaTime;
		transform.localPosition = time_left > 0f ? origin + new Vector3(Random.Range(-amount, amount), Random.Range(-amount, amount), 0f) : origin;
	}
}
