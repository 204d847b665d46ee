using UnityEngine;
using System;
using System.Collections.Generic;

namespace FFPooledAudio
{
	/// <summary>
	/// A named group of sounds ("UISounds", "AmbientMusic"...) sharing a fixed number of voices and
	/// one set of playback settings.
	/// </summary>
	[Serializable]
	public class AudioPool
	{
		public string m_Name;
		public AudioClip[] m_Clips;
		public int m_Voices = 4;
		public float m_Volume = 1f;
		public bool m_Loop;
	}

	/// <summary>
	/// Plays sounds by pool and clip name on pooled AudioSources. Pools come from the inspector list;
	/// a pool or clip not listed there is loaded on first use from Resources/Audio/&lt;pool&gt;/&lt;clip&gt;
	/// with default settings.
	/// </summary>
	public class FFAudioPoolManager : SingletonMonoBehaviour<FFAudioPoolManager>
	{
		public const string RESOURCE_FOLDER = "Audio";
		private const int DEFAULT_VOICES = 4;

		public AudioPool[] m_Pools;

		private class PoolVoices
		{
			public AudioPool m_Pool;
			public Dictionary<string, AudioClip> m_Clips = new Dictionary<string, AudioClip>();
			public List<AudioSource> m_Sources = new List<AudioSource>();
			public List<float> m_StartTimes = new List<float>();
		}

		private readonly Dictionary<string, PoolVoices> m_Voices = new Dictionary<string, PoolVoices>();

		public override void Awake()
		{
			base.Awake();

			if (m_Pools != null)
			{
				for (int i = 0; i < m_Pools.Length; i++)
				{
					if (m_Pools[i] != null && !string.IsNullOrEmpty(m_Pools[i].m_Name))
					{
						_AddPool(m_Pools[i]);
					}
				}
			}
		}

		/// <summary>
		/// Plays the clip of that pool on a free voice (the pool's oldest voice when all are busy),
		/// placed at target when one is given. Returns the playing source, or null when the clip
		/// can't be found.
		/// </summary>
		public AudioSource Play(string poolName, string clipName, Transform target = null)
		{
			if (string.IsNullOrEmpty(poolName) || string.IsNullOrEmpty(clipName))
			{
				Debug.LogWarning("FFAudioPoolManager: Play needs a pool and a clip name.");
				return null;
			}

			PoolVoices voices;
			if (!m_Voices.TryGetValue(poolName, out voices))
			{
				AudioPool pool = new AudioPool();
				pool.m_Name = poolName;
				pool.m_Clips = new AudioClip[0];
				pool.m_Voices = DEFAULT_VOICES;
				voices = _AddPool(pool);
			}

			AudioClip clip = _GetClip(voices, clipName);
			if (clip == null)
			{
				Debug.LogWarning("FFAudioPoolManager: no clip " + clipName + " in pool " + poolName);
				return null;
			}

			int voice = _GetFreeVoice(voices);
			voices.m_StartTimes[voice] = Time.time;
			AudioSource source = voices.m_Sources[voice];
			source.Stop();
			source.clip = clip;
			source.volume = voices.m_Pool.m_Volume;
			source.loop = voices.m_Pool.m_Loop;
			source.transform.position = target != null ? target.position : transform.position;
			source.Play();
			return source;
		}

		private PoolVoices _AddPool(AudioPool pool)
		{
			PoolVoices voices = new PoolVoices();
			voices.m_Pool = pool;

			if (pool.m_Clips != null)
			{
				for (int i = 0; i < pool.m_Clips.Length; i++)
				{
					if (pool.m_Clips[i] != null)
					{
						voices.m_Clips[pool.m_Clips[i].name] = pool.m_Clips[i];
					}
				}
			}

			int count = Mathf.Max(1, pool.m_Voices);
			for (int i = 0; i < count; i++)
			{
				GameObject voice = new GameObject(pool.m_Name + "Voice" + i);
				voice.transform.parent = transform;
				AudioSource source = voice.AddComponent<AudioSource>();
				source.playOnAwake = false;
				voices.m_Sources.Add(source);
				voices.m_StartTimes.Add(0f);
			}

			m_Voices[pool.m_Name] = voices;
			return voices;
		}

		private AudioClip _GetClip(PoolVoices voices, string clipName)
		{
			AudioClip clip;
			if (!voices.m_Clips.TryGetValue(clipName, out clip))
			{
				clip = Resources.Load<AudioClip>(RESOURCE_FOLDER + "/" + voices.m_Pool.m_Name + "/" + clipName);
				if (clip != null)
				{
					voices.m_Clips[clipName] = clip;
				}
			}
			return clip;
		}

		private int _GetFreeVoice(PoolVoices voices)
		{
			int oldest = 0;
			for (int i = 0; i < voices.m_Sources.Count; i++)
			{
				if (!voices.m_Sources[i].isPlaying)
				{
					return i;
				}
				if (voices.m_StartTimes[i] < voices.m_StartTimes[oldest])
				{
					oldest = i;
				}
			}

			// All busy: the voice started longest ago is cut.
			return oldest;
		}
	}
}
