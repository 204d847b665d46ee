// Stand-in for the Unity engine (UnityEngine): Input, following the start's touch and key lines (StandIn.Engine):
// while a touch is on there is one touch, Began in the frame it begins, Moved (or Stationary) while it goes on and
// Ended in the frame it ends, and mouse button 0 and the mouse position act the same; a key is down one frame and up
// the next. No axes; the device lies still, face up.
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3 }

    public enum KeyCode { Escape = 27, A = 97, S = 115, F12 = 293 }

    public struct Touch
    {
        internal Vector2 m_Position;
        internal Vector2 m_Delta;
        internal TouchPhase m_Phase;

        public Vector2 position { get { return m_Position; } }
        public Vector2 deltaPosition { get { return m_Delta; } }
        public TouchPhase phase { get { return m_Phase; } }
    }

    public class Gyroscope
    {
        internal Gyroscope() { }

        /// <summary>Gravity in the device's frame, in g: the device lies flat, face up.</summary>
        public Vector3 gravity { get { return new Vector3(0f, 0f, -1f); } }
    }

    public static class Input
    {
        private static readonly Gyroscope s_Gyro = new Gyroscope();

        public static int touchCount { get { return Engine.TapPhase == 0 ? 0 : 1; } }

        public static Touch[] touches
        {
            get
            {
                if (touchCount == 0) return new Touch[0];
                TouchPhase phase = Engine.TapPhase == 1 ? TouchPhase.Began : Engine.TapPhase == 3 ? TouchPhase.Ended
                    : Engine.TouchDelta.magnitude == 0f ? TouchPhase.Stationary : TouchPhase.Moved;
                return new[] { new Touch { m_Position = Engine.TouchPosition, m_Delta = Engine.TouchDelta, m_Phase = phase } };
            }
        }

        public static Vector3 mousePosition { get { return Engine.TouchPosition; } }

        public static bool GetMouseButtonDown(int button) { return button == 0 && Engine.TapPhase == 1; }
        public static bool GetMouseButton(int button) { return button == 0 && touchCount == 1; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && Engine.TapPhase == 3; }

        public static bool GetKey(KeyCode key) { return Engine.KeyPhase(key) == 1; }
        public static bool GetKeyDown(KeyCode key) { return Engine.KeyPhase(key) == 1; }
        public static bool GetKeyUp(KeyCode key) { return Engine.KeyPhase(key) == 2; }
        public static float GetAxis(string axisName) { return 0f; }

        /// <summary>Acceleration in g: the device lies flat, face up, and still.</summary>
        public static Vector3 acceleration { get { return new Vector3(0f, 0f, -1f); } }

        public static Gyroscope gyro { get { return s_Gyro; } }
    }
}
