using UnityEngine;
using System.Collections;

public class CMovingObject : MonoBehaviour
{
    [SerializeField] Vector3 target;
    [SerializeField] float begin_delay;
    [SerializeField] float duration;
    [SerializeField] float looping_delay;
    [SerializeField] bool is_loop;

    private Vector3 begin_position;

    // Use this for initialization
    void Awake()
    {
        // Saved in Awake so that every re-enable starts again from the original spot, not from
        // where the last run stopped.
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

        while (true)
        {
            transform.position = begin_position;
            transform.LookAt(target);

            Vector3 direction = target - begin_position;
            direction.Normalize();
            float begin_time = Time.time;
            // Position is set to target after the loop, so the object always ends exactly on
            // target. A duration of 0 skips the loop and jumps straight there.
            while (Time.time - begin_time < duration)
            {
                transform.position = Vector3.Lerp(begin_position, target, (Time.time - begin_time) / duration);
                yield return 0;
            }
            transform.position = target;

            if (!is_loop) break;
            if (looping_delay > 0) yield return new WaitForSeconds(looping_delay);
            else yield return 0;
        }
    }
}
