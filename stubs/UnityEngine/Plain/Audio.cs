// Stand-in for the Unity engine (UnityEngine): AudioSource and AudioClip. Nothing is heard: a source keeps its
// settings, and as every clip is blank (no length) a sound that does not loop is over as soon as it starts, while a
// looping one plays until it is stopped.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal AudioClip() { }
    }

    public class AudioSource : Behaviour
    {
        private AudioClip m_Clip;
        private bool m_Playing;
        private float m_Volume = 1f;
        private float m_Pitch = 1f;
        private bool m_Loop;
        private bool m_PlayOnAwake = true;
        private float m_MinDistance = 1f;
        private float m_MaxDistance = 500f;

        internal AudioSource() { }

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public float minDistance { get { return m_MinDistance; } set { m_MinDistance = value; } }
        public float maxDistance { get { return m_MaxDistance; } set { m_MaxDistance = value; } }

        public bool isPlaying { get { return m_Playing && m_Loop && m_Clip != null; } }

        public void Play() { m_Playing = true; }
        public void Stop() { m_Playing = false; }
    }
}
