/*
 * Moves the object in a straight line from where it started, along a horizontal direction set by
 * angle, over duration seconds, optionally repeating. Awake stores the start so every OnEnable
 * restarts the coroutine from there.
 */
using UnityEngine;
using System.Collections;

public class CMovingObjectByAngle : MonoBehaviour {
    [SerializeField] float angle;
    [SerializeField] float distance;
    [SerializeField] float begin_delay;
    [SerializeField] float duration;
    [SerializeField] float looping_delay;
    [SerializeField] bool is_loop;

    private Vector3 begin_position;

    // Use this for initialization
    void Awake()
    {
        begin_position = transform.position;
    }

    void OnEnable()
    {
        transform.position = begin_position;
        StartCoroutine(moving());
    }

    IEnumerator moving()
    {
        if (begin_delay > 0) yield return new WaitForSeconds(begin_delay);

        // Rotates +X about the up axis, so angle 90 with distance 3 from the origin aims at (0, 0,
        // -3).
        Vector3 direction = Quaternion.AngleAxis(angle, new Vector3(0, 1, 0)) * new Vector3(1, 0, 0);
        direction.Normalize();
        Vector3 target = begin_position + direction * distance;
        // With duration 0 the inner loop never runs, and each cycle jumps straight to target.
        while (true)
        {
            transform.position = begin_position;
            float begin_time = Time.time;
            // The final assignment after the loop places the object exactly on
            // target even when the last frame overshoots.
            while (Time.time - begin_time < duration)
            {
                transform.position = Vector3.Lerp(begin_position, target, (Time.time - begin_time) / duration);
                yield return 0;
            }
            transform.position = target;

            if (!is_loop) break;
            // A zero looping_delay still waits one frame before restarting.
            if (looping_delay > 0) yield return new WaitForSeconds(looping_delay);
            else yield return 0;
        }
    }
}
