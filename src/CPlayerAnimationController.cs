/*
 * Plays the child Animation's clips by index, where each index is the clip's position in the
 * component's state enumeration at Awake, and remembers the last index played.
 */
using UnityEngine;
using System.Collections.Generic;

public class CPlayerAnimationController : MonoBehaviour
{
    private Animation motion;

    private List<string> ani_names;

    private int prev_motion_index;

    /// <summary>
    /// Stays -1 until the first successful play.
    /// </summary>
    public int current_motion_index { get { return prev_motion_index; } }
    

    void Awake()
    {
        motion = GetComponentInChildren<Animation>();
        ani_names = new List<string>();
        prev_motion_index = -1;

        foreach (AnimationState state in motion)
        {
            add_animation_name(state.name);
        }
    }

    private void add_animation_name(string ani_name)
    {
        ani_names.Add(ani_name);
    }

    public void stop()
    {
        motion.Stop();
    }

    public void play(byte ani_index)
    {
        if (ani_names.Count <= ani_index) return;

        // Replaying the current clip stops it first so that it restarts from the beginning.
        if (prev_motion_index == ani_index)
        {
            motion.Stop();
        }
        motion.Play(ani_names[ani_index]);
        prev_motion_index = ani_index;
    }

    public void play(byte ani_index, float speed_ratio)
    {
        if (ani_names.Count <= ani_index) return;

        // The speed stays set on that clip's state for later plays as well.
        AnimationState state = motion[ani_names[ani_index]];
        state.speed = speed_ratio;
        play(ani_index);
    }
    
    public void play_queued(byte ani_index, byte next_ani_index)
    {
        play(ani_index, 1f);
        // The next clip starts once the current one finishes.
        motion.PlayQueued(ani_names[next_ani_index]);
    }
}
