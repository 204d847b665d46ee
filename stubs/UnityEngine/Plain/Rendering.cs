// Stand-in for the Unity engine (UnityEngine): renderers, materials, meshes, TextMesh, Graphics, GL, QualitySettings
// and RenderSettings. They keep what they are given and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A renderer starts with one blank material, as a scene's renderer has one.</summary>
    public abstract class Renderer : Component
    {
        private bool m_Enabled = true;
        private Material[] m_Materials;

        internal Renderer()
        {
            m_Materials = new[] { new Material { name = "Default-Material" } };
        }

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        /// <summary>This renderer's own copy of its first material, made on first use (as Unity does).</summary>
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0) return null;
                m_Materials[0] = OwnCopy(m_Materials[0]);
                return m_Materials[0];
            }
            set { sharedMaterial = value; }
        }

        /// <summary>This renderer's own copies of all its materials.</summary>
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++) m_Materials[i] = OwnCopy(m_Materials[i]);
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; }
        }

        private Material OwnCopy(Material m)
        {
            if (m == null || ReferenceEquals(m.m_Owner, this)) return m;
            Material copy = new Material(m) { name = m.name + " (Instance)" };
            copy.m_Owner = this;
            return copy;
        }
    }

    public class MeshRenderer : Renderer
    {
        internal MeshRenderer() { }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        internal SkinnedMeshRenderer() { }

        public Mesh sharedMesh { get; set; }
    }

    /// <summary>A material keeps the colours, floats, textures and texture offsets/scales it is given, by property name.</summary>
    public class Material : Object
    {
        private const string MainTex = "_MainTex";
        private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
        private readonly Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();
        /// <summary>The renderer this copy was made for by Renderer.material.</summary>
        internal Renderer m_Owner;

        internal Material()
        {
            renderQueue = 2000;
        }

        internal Material(Material source)
        {
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
            m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
            m_Scales = new Dictionary<string, Vector2>(source.m_Scales);
            renderQueue = source.renderQueue;
        }

        /// <summary>The "_Color" property; white until set.</summary>
        public Color color
        {
            get { Color c; return m_Colors.TryGetValue("_Color", out c) ? c : Color.white; }
            set { m_Colors["_Color"] = value; }
        }

        public Texture mainTexture
        {
            get { Texture t; return m_Textures.TryGetValue(MainTex, out t) ? t : null; }
            set { SetTexture(MainTex, value); }
        }

        public Vector2 mainTextureOffset
        {
            get { Vector2 v; return m_Offsets.TryGetValue(MainTex, out v) ? v : Vector2.zero; }
            set { SetTextureOffset(MainTex, value); }
        }

        public int renderQueue { get; set; }

        public void SetTexture(string propertyName, Texture texture) { m_Textures[propertyName] = texture; }
        public void SetTextureOffset(string propertyName, Vector2 offset) { m_Offsets[propertyName] = offset; }
        public void SetTextureScale(string propertyName, Vector2 scale) { m_Scales[propertyName] = scale; }
        public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }
        public float GetFloat(string propertyName) { float f; return m_Floats.TryGetValue(propertyName, out f) ? f : 0f; }

        /// <summary>There is no shader: the material has the properties it was given, and its colour and main texture.</summary>
        public bool HasProperty(string propertyName)
        {
            return propertyName == "_Color" || propertyName == MainTex || m_Colors.ContainsKey(propertyName) || m_Floats.ContainsKey(propertyName)
                || m_Textures.ContainsKey(propertyName) || m_Offsets.ContainsKey(propertyName) || m_Scales.ContainsKey(propertyName);
        }

        /// <summary>Activates the pass for GL drawing: there is nothing to draw with, and nothing fails.</summary>
        public bool SetPass(int pass) { return true; }
    }

    /// <summary>A mesh keeps its texture coordinates and vertex colours (a blank mesh has none).</summary>
    public class Mesh : Object
    {
        private Vector2[] m_Uv = new Vector2[0];
        private Vector2[] m_Uv2 = new Vector2[0];
        private Color[] m_Colors = new Color[0];

        internal Mesh() { }

        public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { m_Uv = Copy(value); } }
        public Vector2[] uv2 { get { return (Vector2[])m_Uv2.Clone(); } set { m_Uv2 = Copy(value); } }
        /// <summary>Unity 4's name for the second set, uv2.</summary>
        public Vector2[] uv1 { get { return uv2; } set { uv2 = value; } }
        public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = value == null ? new Color[0] : (Color[])value.Clone(); } }

        private static Vector2[] Copy(Vector2[] v) { return v == null ? new Vector2[0] : (Vector2[])v.Clone(); }
    }

    public class MeshFilter : Component
    {
        private Mesh m_Mesh;

        internal MeshFilter() { }

        /// <summary>The filter's mesh; a blank one if the scene gave none.</summary>
        public Mesh mesh
        {
            get { if (m_Mesh == null) m_Mesh = new Mesh { name = name }; return m_Mesh; }
            set { m_Mesh = value; }
        }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        internal TextMesh() { }

        public string text { get; set; }
    }

    public static class Graphics
    {
        public static void DrawTexture(Rect screenRect, Texture texture) { }
    }

    /// <summary>Immediate-mode drawing: nothing is drawn.</summary>
    public static class GL
    {
        public const int LINES = 1;

        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex(Vector3 v) { }
    }

    public static class QualitySettings
    {
        private static readonly string[] s_Names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        private static int s_Level = 3;

        public static string[] names { get { return (string[])s_Names.Clone(); } }

        public static void SetQualityLevel(int index)
        {
            if (index >= 0 && index < s_Names.Length) s_Level = index;
        }
    }

    public static class RenderSettings
    {
        private static Color s_AmbientLight = new Color(0.2f, 0.2f, 0.2f, 1f);

        public static Color ambientLight { get { return s_AmbientLight; } set { s_AmbientLight = value; } }
    }
}
