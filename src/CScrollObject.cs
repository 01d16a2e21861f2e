using UnityEngine;

/// <summary>
/// Moves its transform by direction x the current sign (+1 or -1) x speed x speed_ratio every
/// second while running. restart starts it, pause and disabling stop it.
/// </summary>
public class CScrollObject : MonoBehaviour
{
	// The move per second at sign +1, speed 1 and ratio 1.
	[SerializeField] private Vector3 direction;

	// The sign that restart(true) goes back to.
	[SerializeField] private float start_direction = 1f;

	[SerializeField] private float speed = 1f;

	private float speed_ratio = 1f;
	private float current_direction;
	private bool is_running;

	void Awake()
	{
		current_direction = start_direction;
	}

	void OnDisable()
	{
		is_running = false;
	}

	void Update()
	{
		if (!is_running) return;

		transform.position += direction * (current_direction * speed * speed_ratio * Time.deltaTime);
	}

	public void update_speed(float speed)
	{
		this.speed = speed;
	}

	public void update_speed_ratio(float ratio)
	{
		speed_ratio = ratio;
	}

	public void restart(bool reset_direction)
	{
		if (reset_direction)
			current_direction = start_direction;
		is_running = true;
	}

	public void pause()
	{
		is_running = false;
	}

	public void invert_direction()
	{
		current_direction = -current_direction;
	}

	public void force_change_direction(float x)
	{
		current_direction = x < 0f ? -1f : 1f;
	}

	public float get_direction()
	{
		return current_direction;
	}
}
