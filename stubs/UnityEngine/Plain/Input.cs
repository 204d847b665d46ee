// Stand-in for the Unity engine (UnityEngine): Input, following the start's tap (StandIn.Engine.TapTarget/TapPhase):
// while a tap is on there is one touch at the screen centre, Began in the frame it begins and Ended in the frame it
// ends, and mouse button 0 acts the same. No keys, axes or movement; the device lies still, face up.
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3 }

    public enum KeyCode { Escape = 27, A = 97, S = 115, F12 = 293 }

    public struct Touch
    {
        internal Vector2 m_Position;
        internal TouchPhase m_Phase;

        public Vector2 position { get { return m_Position; } }
        public Vector2 deltaPosition { get { return Vector2.zero; } }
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

        private static Vector2 Centre { get { return new Vector2(Screen.width * 0.5f, Screen.height * 0.5f); } }

        public static int touchCount { get { return Engine.TapPhase == 1 || Engine.TapPhase == 2 ? 1 : 0; } }

        public static Touch[] touches
        {
            get
            {
                if (touchCount == 0) return new Touch[0];
                TouchPhase phase = Engine.TapPhase == 1 ? TouchPhase.Began : TouchPhase.Ended;
                return new[] { new Touch { m_Position = Centre, m_Phase = phase } };
            }
        }

        public static Vector3 mousePosition { get { return Centre; } }

        public static bool GetMouseButtonDown(int button) { return button == 0 && Engine.TapPhase == 1; }
        public static bool GetMouseButton(int button) { return button == 0 && touchCount == 1; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && Engine.TapPhase == 2; }

        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static float GetAxis(string axisName) { return 0f; }

        /// <summary>Acceleration in g: the device lies flat, face up, and still.</summary>
        public static Vector3 acceleration { get { return new Vector3(0f, 0f, -1f); } }

        public static Gyroscope gyro { get { return s_Gyro; } }
    }
}
