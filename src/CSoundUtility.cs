/// <summary>
/// Static front of the scene's CSoundManager.
/// </summary>
public static class CSoundUtility
{
	public static void play(CSoundManager.SOUND_ID id)
	{
		// Instance finds the scene's CSoundManager or makes a new empty one. A new one has no
		// loaded sounds, so these calls then do nothing.
		CSingletonMonobehaviour<CSoundManager>.Instance.play(id);
	}

	public static void play_delayed(CSoundManager.SOUND_ID id, float delay)
	{
		CSingletonMonobehaviour<CSoundManager>.Instance.play_delayed(id, delay);
	}

	public static void stop(CSoundManager.SOUND_ID id)
	{
		CSingletonMonobehaviour<CSoundManager>.Instance.stop(id);
	}

	public static void play_all()
	{
		CSingletonMonobehaviour<CSoundManager>.Instance.play_all();
	}

	public static void stop_all()
	{
		CSingletonMonobehaviour<CSoundManager>.Instance.stop_all();
	}

	public static void set_bgm_volume(float volume)
	{
		CSingletonMonobehaviour<CSoundManager>.Instance.set_bgm_volume(volume);
	}

	public static void set_effect_volume(float volume)
	{
		CSingletonMonobehaviour<CSoundManager>.Instance.set_effect_volume(volume);
	}
}
