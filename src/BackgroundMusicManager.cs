using UnityEngine;

/// <summary>
/// Plays one looping music track at a time for the Flash-era scenes. Not a MonoBehaviour: the
/// source lives on a persistent object made on first use. Tracks load from Resources
/// "Sounds/Music/&lt;name&gt;". While the player has muted audio the track is only remembered, and
/// Resume starts it once audio is back on.
/// </summary>
public static class BackgroundMusicManager
{
	private const string TRACK_PATH = "Sounds/Music/";

	private static AudioSource s_Source;
	private static string s_CurrentTrack = string.Empty;

	/// <summary>
	/// Asking for the track already playing leaves it running from where it is.
	/// </summary>
	public static void ChangeTrack(string trackName)
	{
		if (string.IsNullOrEmpty(trackName))
		{
			return;
		}

		AudioSource source = GetSource();
		if (trackName == s_CurrentTrack && source.clip != null && source.isPlaying)
		{
			return;
		}

		AudioClip clip = Resources.Load<AudioClip>(TRACK_PATH + trackName);
		if (clip == null)
		{
			Debug.LogWarning("[BackgroundMusicManager] No music track named " + trackName);
			return;
		}

		s_CurrentTrack = trackName;
		source.Stop();
		source.clip = clip;

		if (!IsMuted())
		{
			source.Play();
		}
	}

	public static void Stop()
	{
		if (s_Source != null)
		{
			s_Source.Stop();
		}
	}

	/// <summary>
	/// Starts the last requested track again, unless audio is muted or no track was asked for.
	/// </summary>
	public static void Resume()
	{
		if (IsMuted())
		{
			return;
		}

		AudioSource source = GetSource();
		if (source.clip != null && !source.isPlaying)
		{
			source.Play();
		}
	}

	private static bool IsMuted()
	{
		return Player.instance != null && Player.instance.data.GetBool("MuteAudio");
	}

	private static AudioSource GetSource()
	{
		if (s_Source == null)
		{
			GameObject holder = new GameObject("BackgroundMusicManager");
			Object.DontDestroyOnLoad(holder);
			s_Source = holder.AddComponent<AudioSource>();
			s_Source.playOnAwake = false;
			s_Source.loop = true;
		}
		return s_Source;
	}
}
