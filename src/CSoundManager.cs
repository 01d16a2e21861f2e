/*
 * Plays the game's sounds by id. load_sound keeps one AudioSource per id on the manager's object
 * and records whether it is BGM or FX. play, play_delayed and stop act on that source and do
 * nothing for an id never loaded. The two volume fields hold the current level of each type: the
 * setters store it and apply it to every source of that type, and load_sound gives a new or
 * reloaded source the stored level.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds one AudioSource per sound, loaded from Resources. BGM and FX sounds have their own volume.
/// </summary>
public class CSoundManager : CSingletonMonobehaviour<CSoundManager>
{
	public enum SOUND_ID
	{
		MAIN_BGM,
		JUMP,
		TURN,
		ITEM_GET,
		BRANCH,
		CRASH,
		DIE,
		GAME_OVER,
		NEW_RECORD,
		ITEM_MAGNETIC,
		BUTTON,
	}

	public enum SOUND_TYPE
	{
		BGM,
		FX,
	}

	private Dictionary<SOUND_ID, AudioSource> sources = new Dictionary<SOUND_ID, AudioSource>();
	private Dictionary<SOUND_ID, SOUND_TYPE> types = new Dictionary<SOUND_ID, SOUND_TYPE>();
	private float bgm_volume = 1f;
	private float effect_volume = 1f;

	public void load_sound(string path, SOUND_ID id, SOUND_TYPE type, bool loop)
	{
		AudioClip clip = Resources.Load(path) as AudioClip;
		// A failed load only logs, and any source already loaded for this id keeps its clip.
		if (clip == null)
		{
			Debug.LogError("Cannot load sound. " + path);
			return;
		}

		AudioSource source;
		// Loading an id again reuses its source and replaces its clip, loop flag and type.
		if (!sources.TryGetValue(id, out source))
		{
			source = gameObject.AddComponent<AudioSource>();
			sources.Add(id, source);
		}
		source.clip = clip;
		source.loop = loop;
		types[id] = type;
		source.volume = type == SOUND_TYPE.BGM ? bgm_volume : effect_volume;
	}

	public void play(SOUND_ID id)
	{
		AudioSource source;
		if (sources.TryGetValue(id, out source))
			source.Play();
	}

	public void play_delayed(SOUND_ID id, float delay)
	{
		AudioSource source;
		if (sources.TryGetValue(id, out source))
			source.PlayDelayed(delay);
	}

	public void stop(SOUND_ID id)
	{
		AudioSource source;
		if (sources.TryGetValue(id, out source))
			source.Stop();
	}

	// Starts the background music.
	public void play_all()
	{
		foreach (KeyValuePair<SOUND_ID, AudioSource> pair in sources)
		{
			// Every key of sources also has an entry in types, since both are set in load_sound. A
			// BGM that is already playing is not restarted.
			if (types[pair.Key] == SOUND_TYPE.BGM && !pair.Value.isPlaying)
				pair.Value.Play();
		}
	}

	public void stop_all()
	{
		foreach (AudioSource source in sources.Values)
			source.Stop();
	}

	public void set_bgm_volume(float volume)
	{
		bgm_volume = volume;
		set_volume(SOUND_TYPE.BGM, volume);
	}

	public void set_effect_volume(float volume)
	{
		effect_volume = volume;
		set_volume(SOUND_TYPE.FX, volume);
	}

	private void set_volume(SOUND_TYPE type, float volume)
	{
		foreach (KeyValuePair<SOUND_ID, AudioSource> pair in sources)
		{
			if (types[pair.Key] == type)
				pair.Value.volume = volume;
		}
	}
}
