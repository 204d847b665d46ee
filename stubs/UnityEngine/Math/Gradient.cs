// Stand-in for the Unity engine (UnityEngine): Gradient, a colour that varies along 0 to 1.
using System;

namespace UnityEngine
{
    /// <summary>Scenes are not loaded, so a gradient is as Unity makes a new one: opaque white all along.</summary>
    [Serializable]
    public class Gradient
    {
        public Color Evaluate(float time) { return Color.white; }
    }
}
