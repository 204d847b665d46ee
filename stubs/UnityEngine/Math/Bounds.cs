// Stand-in for the Unity engine (UnityEngine): Bounds, an axis-aligned box given by its centre and size.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Bounds
    {
        private Vector3 m_Center;
        private Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5f;
        }

        /// <summary>The whole width, height and depth of the box (twice its extents).</summary>
        public Vector3 size { get { return m_Extents * 2f; } }
    }
}
