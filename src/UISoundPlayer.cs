using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays short interface sounds by name. Clips load once from Resources "Sounds/UI/&lt;name&gt;" and are
/// kept; a few sources on one persistent object let sounds overlap. Nothing plays while the player has
/// muted audio.
/// </summary>
public static class UISoundPlayer
{
	private const string CLIP_PATH = "Sounds/UI/";
	private const int SOURCE_COUNT = 4;

	private static GameObject s_Holder;
	private static AudioSource[] s_Sources;
	private static int s_NextSource;
	private static readonly Dictionary<string, AudioClip> s_Clips = new Dictionary<string, AudioClip>();

	public static void PlaySound(string soundName, float volume = 1f)
	{
		if (string.IsNullOrEmpty(soundName) || IsMuted())
		{
			return;
		}

		AudioClip clip = GetClip(soundName);
		if (clip == null)
		{
			Debug.LogWarning("[UISoundPlayer] No sound named " + soundName);
			return;
		}

		AudioSource source = GetFreeSource();
		source.clip = clip;
		source.volume = volume;
		source.loop = false;
		source.Play();
	}

	private static bool IsMuted()
	{
		return Player.instance != null && Player.instance.data.GetBool("MuteAudio");
	}

	private static AudioClip GetClip(string soundName)
	{
		AudioClip clip;
		if (!s_Clips.TryGetValue(soundName, out clip) || clip == null)
		{
			clip = Resources.Load<AudioClip>(CLIP_PATH + soundName);
			s_Clips[soundName] = clip;
		}
		return clip;
	}

	/// <summary>
	/// A source that is not playing if there is one, otherwise the next one in turn, which cuts
	/// off the oldest sound.
	/// </summary>
	private static AudioSource GetFreeSource()
	{
		if (s_Holder == null)
		{
			s_Holder = new GameObject("UISoundPlayer");
			Object.DontDestroyOnLoad(s_Holder);
			s_Sources = new AudioSource[SOURCE_COUNT];
			for (int i = 0; i < SOURCE_COUNT; i++)
			{
				s_Sources[i] = s_Holder.AddComponent<AudioSource>();
				s_Sources[i].playOnAwake = false;
			}
			s_NextSource = 0;
		}

		for (int i = 0; i < SOURCE_COUNT; i++)
		{
			if (!s_Sources[i].isPlaying)
			{
				return s_Sources[i];
			}
		}

		AudioSource source = s_Sources[s_NextSource];
		s_NextSource = (s_NextSource + 1) % SOURCE_COUNT;
		return source;
	}
}
