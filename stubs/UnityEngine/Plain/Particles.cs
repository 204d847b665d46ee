// Stand-in for the Unity engine (UnityEngine): ParticleSystem, with its emission module and its renderer. No
// particles are made or drawn; the system keeps whether it plays and whether it emits.
namespace UnityEngine
{
    /// <summary>Comes with its ParticleSystemRenderer, as in Unity, so GetComponent&lt;Renderer&gt;() finds it.</summary>
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        private bool m_Playing;
        private bool m_Emitting = true;

        internal ParticleSystem() { }

        /// <summary>A view of the system's emission settings: setting it through a copy sets the system.</summary>
        public struct EmissionModule
        {
            private readonly ParticleSystem m_System;

            internal EmissionModule(ParticleSystem system) { m_System = system; }

            public bool enabled
            {
                get { return m_System.m_Emitting; }
                set { m_System.m_Emitting = value; }
            }
        }

        public EmissionModule emission { get { return new EmissionModule(this); } }

        /// <summary>Turns emission on or off, as emission.enabled does.</summary>
        public void EnableEmission(bool value) { m_Emitting = value; }

        public void Play() { m_Playing = true; }
        public void Stop() { m_Playing = false; }

        /// <summary>Fast-forwards the effect: there are no particles to move.</summary>
        public void Simulate(float t) { }
    }

    public class ParticleSystemRenderer : Renderer
    {
        internal ParticleSystemRenderer() { }
    }
}
