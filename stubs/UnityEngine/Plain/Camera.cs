// Stand-in for the Unity engine (UnityEngine): Camera, with real perspective projection maths from the camera's
// transform, fieldOfView and aspect (screen, viewport and world points, rays). It draws nothing.
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Nothing = 4 }

    public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, DeferredLighting = 2 }

    public class Camera : Behaviour
    {
        private float m_FieldOfView = 60f;
        private float m_Aspect;
        private bool m_AspectSet;
        private float m_NearClipPlane = 0.3f;
        private float m_Depth;
        private RenderTexture m_TargetTexture;
        private CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        private RenderingPath m_RenderingPath = RenderingPath.UsePlayerSettings;

        internal Camera() { }

        /// <summary>The first active, enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                return Engine.FindObjects(typeof(Camera), false).Cast<Camera>()
                    .FirstOrDefault(c => c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera"));
            }
        }

        /// <summary>Unity 3's name for Camera.main.</summary>
        public static Camera mainCamera { get { return main; } }

        /// <summary>Vertical field of view in degrees.</summary>
        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }

        /// <summary>Width over height: the target's, unless set.</summary>
        public float aspect
        {
            get { return m_AspectSet ? m_Aspect : (float)pixelWidth / pixelHeight; }
            set { m_Aspect = value; m_AspectSet = true; }
        }

        public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }
        public float depth { get { return m_Depth; } set { m_Depth = value; } }
        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }
        public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }
        public RenderingPath renderingPath { get { return m_RenderingPath; } set { m_RenderingPath = value; } }

        private int pixelWidth { get { return m_TargetTexture != null ? m_TargetTexture.width : Screen.width; } }
        private int pixelHeight { get { return m_TargetTexture != null ? m_TargetTexture.height : Screen.height; } }

        /// <summary>Renders nothing; the camera's scripts get OnPreRender and OnPostRender as in a render.</summary>
        public void Render()
        {
            SendToScripts("OnPreRender");
            SendToScripts("OnPostRender");
        }

        private void SendToScripts(string message)
        {
            foreach (MonoBehaviour mb in gameObject.GetComponents<MonoBehaviour>())
                if (mb.isActiveAndEnabled) Messages.Call(mb, message);
        }

        // Projection ---------------------------------------------------------------------------------------------

        private float TanHalfFov { get { return Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad); } }

        /// <summary>Viewport point (0..1, z = distance in front of the camera) of a world point.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
            float halfHeight = local.z * TanHalfFov;
            float halfWidth = halfHeight * aspect;
            return new Vector3(0.5f + 0.5f * local.x / halfWidth, 0.5f + 0.5f * local.y / halfHeight, local.z);
        }

        /// <summary>World point at a viewport point, z world units in front of the camera.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Transform t = transform;
            float halfHeight = position.z * TanHalfFov;
            float halfWidth = halfHeight * aspect;
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfWidth, (position.y - 0.5f) * 2f * halfHeight, position.z);
            return t.position + t.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
        }

        /// <summary>The ray from the near plane through a viewport point.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 start = ViewportToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane));
            return new Ray(start, start - transform.position);
        }

        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
    }
}
