// Stands in for Unity's engine API: the art assets (Material with a property store, Shader with global
// properties, Mesh, Texture, Texture2D, RenderTexture, Sprite). They keep their state and draw nothing.
using System;
using System.Collections.Generic;
using UnityEngine.Experimental.Rendering;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();
        private int m_RenderQueue = -1;

        // Blank placeholder (missing art, a renderer without a material).
        internal Material()
        {
        }

        public Material(Shader shader)
        {
            name = shader != null ? shader.name : "";
        }

        // A copy of the source's properties (a null source gives a blank material).
        public Material(Material source)
        {
            if (source is null) return;
            m_RenderQueue = source.m_RenderQueue;
            foreach (var pair in source.m_Properties) m_Properties[pair.Key] = pair.Value is Array array ? array.Clone() : pair.Value;
            name = source.name;
        }

        /// <summary>
        /// When no queue is set, Unity reports the shader's own queue; this stub reports 2000
        /// whatever the shader.
        /// </summary>
        public int renderQueue { get => m_RenderQueue < 0 ? 2000 : m_RenderQueue; set => m_RenderQueue = value; }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }

        private T Get<T>(string name, T fallback) => m_Properties.TryGetValue(name, out object v) && v is T t ? t : fallback;

        public void SetColor(string name, Color value) => m_Properties[name] = value;
        public Color GetColor(string name) => Get(name, name == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f));
        public void SetFloat(string name, float value) => m_Properties[name] = value;
        public void SetVector(string name, Vector4 value) => m_Properties[name] = value;
        public void SetTexture(string name, Texture value) => m_Properties[name] = value;
        /// <summary>
        /// The sub-element is ignored, and the texture is stored just as the plain overload stores
        /// it.
        /// </summary>
        public void SetTexture(string name, RenderTexture value, RenderTextureSubElement element) => m_Properties[name] = value;
        public Texture GetTexture(string name) => Get<Texture>(name, null);
        public void SetTextureScale(string name, Vector2 value) => m_Properties[name + "_ST.scale"] = value;
        public Vector2 GetTextureScale(string name) => Get(name + "_ST.scale", Vector2.one);
        public void SetColorArray(string name, Color[] values) => m_Properties[name] = (Color[])values.Clone();
        public void SetColorArray(string name, List<Color> values) => m_Properties[name] = values.ToArray();
        public void SetFloatArray(string name, float[] values) => m_Properties[name] = (float[])values.Clone();
        public void SetFloatArray(string name, List<float> values) => m_Properties[name] = values.ToArray();
    }

    // ------------------------------------------------------------------------------------------------

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, object> s_Globals = new Dictionary<string, object>();

        internal Shader()
        {
        }

        // Every shader name is known: Find gives one shared placeholder per name.
        public static Shader Find(string name)
        {
            if (name == null) return null;
            // Unity gives null for a shader it cannot find, but here any non-null name yields a
            // shader.
            if (!s_Shaders.TryGetValue(name, out Shader shader) || shader == null)
            {
                shader = new Shader { name = name };
                s_Shaders[name] = shader;
            }
            return shader;
        }

        public static void SetGlobalFloat(string name, float value) => s_Globals[name] = value;
        public static void SetGlobalColor(string name, Color value) => s_Globals[name] = value;
        public static void SetGlobalMatrix(string name, Matrix4x4 value) => s_Globals[name] = value;
        public static void SetGlobalTexture(string name, RenderTexture value, RenderTextureSubElement element) => s_Globals[name] = value;

        // Host side: forget global properties and shaders.
        internal static void ResetState()
        {
            s_Globals.Clear();
            s_Shaders.Clear();
        }
    }

    // ------------------------------------------------------------------------------------------------

    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector3[] m_Normals = new Vector3[0];
        private Vector2[] m_Uv = new Vector2[0];
        private int[] m_Triangles = new int[0];
        private Bounds m_Bounds;

        public Mesh()
        {
        }

        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set
            {
                m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
                RecalculateBounds();
            }
        }

        public Vector3[] normals { get => (Vector3[])m_Normals.Clone(); set => m_Normals = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])m_Uv.Clone(); set => m_Uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        /// <summary>
        /// Unity rejects triangle indices beyond the vertex count and recalculates bounds when
        /// triangles are assigned; this stub stores any indices and leaves bounds alone.
        /// </summary>
        public int[] triangles { get => (int[])m_Triangles.Clone(); set => m_Triangles = value == null ? new int[0] : (int[])value.Clone(); }
        public int vertexCount => m_Vertices.Length;
        public Bounds bounds { get => m_Bounds; set => m_Bounds = value; }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_Normals = new Vector3[0];
            m_Uv = new Vector2[0];
            m_Triangles = new int[0];
            m_Bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                m_Bounds = new Bounds();
                return;
            }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
            m_Bounds = b;
        }

        // Renderers without a mesh are taken as a unit cube, the usual tile and prop shape.
        internal static Bounds DefaultBounds => new Bounds(Vector3.zero, Vector3.one);
    }

    // ------------------------------------------------------------------------------------------------

    public class Texture : Object
    {
        private int m_Width = 2;
        private int m_Height = 2;

        internal Texture()
        {
        }

        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
    }

    public sealed class Texture2D : Texture
    {
        internal Texture2D()
        {
        }
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        ARGB64 = 10,
    }

    public sealed class RenderTexture : Texture
    {
        private bool m_Created;

        internal RenderTexture()
        {
        }

        /// <summary>
        /// The depth and format arguments are ignored, so only width and height are kept; Create
        /// below allocates nothing and only marks the texture as created.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }

        public RenderTexture(int width, int height, GraphicsFormat colorFormat, GraphicsFormat depthStencilFormat)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture active { get; set; }


        public bool Create()
        {
            m_Created = true;
            return true;
        }

        public bool IsCreated() => m_Created;

        public void Release()
        {
            m_Created = false;
        }
    }

    // ------------------------------------------------------------------------------------------------

    public sealed class Sprite : Object
    {
        internal Sprite()
        {
        }
    }
}
