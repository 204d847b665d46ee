using UnityEngine;
using System;

/// <summary>
/// A pooled sound picked in the inspector: the FFAudioPoolManager pool and clip to play.
/// </summary>
[Serializable]
public class AudioPoolClip
{
	public string m_Pool;
	public string m_Clip;

	/// <summary>
	/// Plays the sound (at target when given); returns the playing source, or null when nothing
	/// could be played.
	/// </summary>
	public AudioSource PlayClip(Transform target)
	{
		FFPooledAudio.FFAudioPoolManager manager = FFPooledAudio.FFAudioPoolManager.Instance;
		if (manager == null)
		{
			Debug.LogWarning("AudioPoolClip: no FFAudioPoolManager in the scene to play " + m_Pool + "/" + m_Clip);
			return null;
		}
		return manager.Play(m_Pool, m_Clip, target);
	}
}
