/*
 * Plays clips on one of two audio sources, music or effects, through a static instance that each
 * Awake overwrites; RandomizeSfx plays one random clip at full volume.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	public static SoundManager instance;

	public AudioSource musicSource;
	public AudioSource efxSource;

	void Awake ()
	{
		instance = this;
	}

	// Channel 1 plays music, channel 2 sound effects.
	public void PlaySingle (int channel, AudioClip clip, float volume)
	{
		AudioSource source = (channel == 1) ? musicSource : efxSource;
		source.clip = clip;
		source.volume = volume;
		source.Play ();
	}

	public void RandomizeSfx (int channel, params AudioClip[] clips)
	{
		PlaySingle (channel, clips[Random.Range (0, clips.Length)], 1f);
	}
}
