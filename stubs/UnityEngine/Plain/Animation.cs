// Stand-in for the Unity engine (UnityEngine): the legacy Animation (with AnimationState and AnimationClip) and the
// Mecanim Animator. Nothing moves. An Animation keeps its states and their wrap mode, speed and time; a playing
// state's time advances with game time, and one that plays once stops at the end of its clip. The art is not part
// of the source, so every clip is blank (length 0), and a state asked for by a name the scene would have given is
// a blank one. An Animator keeps its parameters; it runs no state machine, so it is in no named state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Loop = 2, ClampForever = 8 }

    public class AnimationClip : Object
    {
        internal AnimationClip() { }

        /// <summary>Seconds; a blank clip has none.</summary>
        public float length { get { return 0f; } }
    }

    /// <summary>One clip's playback in an Animation. [Serializable] so that a clone gets its own copy.</summary>
    [Serializable]
    public class AnimationState
    {
        private Animation m_Animation;
        private AnimationClip m_Clip;
        private string m_Name;
        private bool m_Enabled;
        private float m_Time;
        /// <summary>Game time at which m_Time was taken; while enabled, time runs on from there.</summary>
        private float m_Since;
        private float m_Speed = 1f;
        private WrapMode m_WrapMode = WrapMode.Default;

        public AnimationState() { }

        internal AnimationState(Animation animation, AnimationClip clip, string name)
        {
            m_Animation = animation;
            m_Clip = clip;
            m_Name = name;
        }

        internal AnimationClip clip { get { return m_Clip; } }

        public string name { get { return m_Name; } }
        public float length { get { return m_Clip != null ? m_Clip.length : 0f; } }
        public int layer { get { return 0; } }
        public float weight { get { return enabled ? 1f : 0f; } }

        public bool enabled
        {
            get { Refresh(); return m_Enabled; }
            set
            {
                Refresh();
                if (value == m_Enabled) return;
                m_Time = CurrentTime;
                m_Since = Time.time;
                m_Enabled = value;
            }
        }

        public float time
        {
            get { Refresh(); return CurrentTime; }
            set { m_Time = value; m_Since = Time.time; }
        }

        public float normalizedTime
        {
            get { float l = length; return l > 0f ? time / l : 0f; }
            set { time = value * length; }
        }

        public float speed
        {
            get { return m_Speed; }
            set { m_Time = CurrentTime; m_Since = Time.time; m_Speed = value; }
        }

        public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }

        private WrapMode EffectiveWrapMode
        {
            get
            {
                WrapMode w = m_WrapMode != WrapMode.Default ? m_WrapMode : m_Animation != null ? m_Animation.wrapMode : WrapMode.Default;
                return w == WrapMode.Default ? WrapMode.Once : w;
            }
        }

        private float CurrentTime
        {
            get
            {
                float t = m_Enabled ? m_Time + (Time.time - m_Since) * m_Speed : m_Time;
                return EffectiveWrapMode == WrapMode.ClampForever ? Math.Min(t, length) : t;
            }
        }

        /// <summary>A state that plays once stops at the end of its clip and goes back to the start.</summary>
        private void Refresh()
        {
            if (m_Enabled && EffectiveWrapMode == WrapMode.Once && m_Speed >= 0f && CurrentTime >= length)
            {
                m_Enabled = false;
                m_Time = 0f;
            }
        }

        /// <summary>Starts playing from where it is, unless it was stopped (then from the start).</summary>
        internal void Start()
        {
            if (enabled) return;
            m_Time = 0f;
            m_Since = Time.time;
            m_Enabled = true;
        }

        internal void Stop()
        {
            m_Enabled = false;
            m_Time = 0f;
        }
    }

    public class Animation : Behaviour, IEnumerable
    {
        private List<AnimationState> m_States = new List<AnimationState>();
        private WrapMode m_WrapMode = WrapMode.Default;

        internal Animation() { }

        public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }

        public bool isPlaying { get { return m_States.Any(s => s.enabled); } }

        /// <summary>The state of that name; a blank one if the scene would have given it (see the file comment).</summary>
        public AnimationState this[string name] { get { return State(name); } }

        private AnimationState State(string name)
        {
            AnimationState state = m_States.FirstOrDefault(s => s.name == name);
            if (state == null)
            {
                state = new AnimationState(this, new AnimationClip { name = name }, name);
                m_States.Add(state);
            }
            return state;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null)
            {
                Debug.LogError("AddClip: the clip is null");
                return;
            }
            m_States.RemoveAll(s => s.name == newName);
            m_States.Add(new AnimationState(this, clip, newName));
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState state = m_States.FirstOrDefault(s => s.name == name);
            return state == null ? null : state.clip;
        }

        /// <summary>Plays the default (first) clip.</summary>
        public bool Play() { return Play(m_States.Count > 0 ? m_States[0].name : name); }

        /// <summary>Plays that clip and stops the others.</summary>
        public bool Play(string animation)
        {
            AnimationState state = State(animation);
            foreach (AnimationState other in m_States)
                if (other != state) other.Stop();
            state.Start();
            return true;
        }

        /// <summary>As Play: there is no blending to fade over.</summary>
        public void CrossFade(string animation) { Play(animation); }
        public void CrossFade(string animation, float fadeLength) { Play(animation); }

        public void Stop()
        {
            foreach (AnimationState state in m_States) state.Stop();
        }

        public IEnumerator GetEnumerator() { return m_States.ToList().GetEnumerator(); }
    }

    /// <summary>The current state of an Animator layer. The Animator runs no state machine: this is no named state.</summary>
    public struct AnimatorStateInfo
    {
        public float normalizedTime { get { return 0f; } }
        public bool IsName(string name) { return false; }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        private readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        private float m_Speed = 1f;

        internal Animator() { }

        /// <summary>The id of a parameter or state name: the CRC-32 of its UTF-8 bytes.</summary>
        public static int StringToHash(string name)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(name ?? "");
            return (int)Crc32.Compute(bytes, 0, bytes.Length);
        }

        public float speed { get { return m_Speed; } set { m_Speed = value; } }

        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { m_Bools[id] = value; }
        public bool GetBool(int id) { bool b; return m_Bools.TryGetValue(id, out b) && b; }

        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value) { m_Floats[id] = value; }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { float f; return m_Floats.TryGetValue(id, out f) ? f : 0f; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
    }
}
