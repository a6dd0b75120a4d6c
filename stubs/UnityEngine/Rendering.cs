// Stands in for Unity's engine API: renderers, mesh filter, particle system, animator, gizmos, GL,
// Graphics, UnityEngine.Rendering (command buffers), GraphicsFormat and the post-processing stack.
// They keep their state and draw nothing.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private Material[] m_Materials;
        private bool m_Instanced;
        private MaterialPropertyBlock m_PropertyBlock;

        // A renderer always has a material, as in a real scene: a blank one when none was given.
        public Material sharedMaterial
        {
            get
            {
                if (m_Materials == null || m_Materials.Length == 0) m_Materials = new[] { new Material { name = "Default-Material" } };
                return m_Materials[0];
            }
            set
            {
                if (m_Materials == null || m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
                m_Instanced = false;
            }
        }

        // The renderer's own copy of its material, made on first use.
        public Material material
        {
            get
            {
                MakeInstances();
                return m_Materials[0];
            }
            set
            {
                sharedMaterial = value;
                m_Instanced = true;
            }
        }

        private void MakeInstances()
        {
            Material first = sharedMaterial;
            if (m_Instanced) return;
            for (int i = 0; i < m_Materials.Length; i++)
            {
                Material source = m_Materials[i];
                if (source is null) continue;
                m_Materials[i] = new Material(source) { name = source.name + " (Instance)" };
            }
            m_Instanced = true;
        }

        // World-space box: the mesh's bounds (or a unit cube) under the Transform.
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds;
                return Physics.TransformBounds(transform.localToWorldMatrix, local);
            }
        }

        internal virtual Bounds LocalBounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                Mesh mesh = filter != null ? filter.sharedMesh : null;
                return mesh != null && mesh.vertexCount > 0 ? mesh.bounds : Mesh.DefaultBounds;
            }
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            properties.CopyFrom(m_PropertyBlock);
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null)
            {
                m_PropertyBlock = null;
                return;
            }
            m_PropertyBlock = new MaterialPropertyBlock();
            m_PropertyBlock.CopyFrom(properties);
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        private readonly Dictionary<int, float> m_BlendShapeWeights = new Dictionary<int, float>();

        public void SetBlendShapeWeight(int index, float value) => m_BlendShapeWeights[index] = value;
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Vector2 m_Size = Vector2.one;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
        public Vector2 size { get => m_Size; set => m_Size = value; }

        /// <summary>
        /// The local box comes from size alone and ignores the sprite, unlike Unity, where a sprite
        /// drawn in simple mode takes its bounds from the sprite itself.
        /// </summary>
        internal override Bounds LocalBounds => new Bounds(Vector3.zero, new Vector3(m_Size.x, m_Size.y, 0f));
    }

    public sealed class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] m_Positions = new Vector3[0];

        public int positionCount
        {
            get { return m_Positions.Length; }
            set
            {
                Vector3[] resized = new Vector3[Math.Max(0, value)];
                Array.Copy(m_Positions, resized, Math.Min(m_Positions.Length, resized.Length));
                m_Positions = resized;
            }
        }

        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
        public Vector3 GetPosition(int index) => m_Positions[index];

        public void SetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, m_Positions.Length);
            Array.Copy(positions, m_Positions, n);
        }
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
    }

    // ------------------------------------------------------------------------------------------------

    public sealed class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;
        private bool m_Instanced;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set
            {
                m_Mesh = value;
                m_Instanced = false;
            }
        }

        // The filter's own mesh, created (or copied) on first use.
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null)
                {
                    m_Mesh = new Mesh { name = "" };
                }
                else if (!m_Instanced)
                {
                    // Only vertices, normals, uv and triangles reach the copy, unlike Unity, whose
                    // instance duplicates the whole mesh with its other channels and submeshes.
                    Mesh copy = new Mesh { name = m_Mesh.name + " Instance" };
                    copy.vertices = m_Mesh.vertices;
                    copy.normals = m_Mesh.normals;
                    copy.uv = m_Mesh.uv;
                    copy.triangles = m_Mesh.triangles;
                    m_Mesh = copy;
                }
                m_Instanced = true;
                return m_Mesh;
            }
            set
            {
                m_Mesh = value;
                m_Instanced = true;
            }
        }
    }

    // ------------------------------------------------------------------------------------------------

    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();

        public void SetColor(string name, Color value) => m_Properties[name] = value;
        public void SetFloat(string name, float value) => m_Properties[name] = value;

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            m_Properties.Clear();
            if (other == null) return;
            foreach (var pair in other.m_Properties) m_Properties[pair.Key] = pair.Value;
        }
    }

    // ------------------------------------------------------------------------------------------------

    public sealed class ParticleSystem : Component
    {
        public int particleCount { get; private set; }

        /// <summary>
        /// Play and Stop do nothing here, unlike Unity, where they start and stop emission;
        /// particleCount changes only through Emit and Clear.
        /// </summary>
        public void Play()
        {
        }

        public void Stop()
        {
        }

        public void Clear() => particleCount = 0;
        /// <summary>
        /// The count grows by whatever is passed, with no cap and no particles dying over time,
        /// unlike Unity, which limits emission to the system's maximum particle count and removes
        /// particles when their lifetime ends.
        /// </summary>
        public void Emit(int count) => particleCount += count;

        public struct MainModule
        {
            public MinMaxGradient startColor { get; set; }
        }

        public struct MinMaxGradient
        {
            /// <summary>
            /// The color is dropped and the result holds nothing, unlike Unity, where the gradient
            /// keeps it as a constant color.
            /// </summary>
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient();
        }
    }

    // ------------------------------------------------------------------------------------------------

    public sealed class Animator : Behaviour
    {
        private readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();

        public void SetBool(string name, bool value) => m_Parameters[name] = value;
    }

    // ------------------------------------------------------------------------------------------------

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }

    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
        }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum CameraEvent
    {
        AfterForwardOpaque = 9,
    }

    public enum BuiltinRenderTextureType
    {
        None = 0,
        CameraTarget = 2,
    }

    public enum RenderTextureSubElement
    {
        Color = 0,
        Depth = 1,
    }

    public struct RenderTargetIdentifier
    {
        private readonly BuiltinRenderTextureType m_Type;
        private readonly Texture m_Texture;

        public RenderTargetIdentifier(BuiltinRenderTextureType type)
        {
            m_Type = type;
            m_Texture = null;
        }

        public RenderTargetIdentifier(Texture texture)
        {
            m_Type = BuiltinRenderTextureType.None;
            m_Texture = texture;
        }

        public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type) => new RenderTargetIdentifier(type);
        public static implicit operator RenderTargetIdentifier(RenderTexture texture) => new RenderTargetIdentifier(texture);

        public override string ToString() => m_Texture is null ? m_Type.ToString() : m_Texture.name;
    }

    public sealed class CommandBuffer : IDisposable
    {
        private readonly List<string> m_Commands = new List<string>();

        public string name { get; set; } = "";

        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest, Material mat)
        {
            m_Commands.Add("Blit " + source + " -> " + dest);
        }

        public void Release() => m_Commands.Clear();
        public void Dispose() => Release();
    }
}

namespace UnityEngine.Experimental.Rendering
{
    public enum GraphicsFormat
    {
        None = 0,
        R16_UNorm = 17,
        D16_UNorm = 90,
    }
}

namespace UnityEngine.Rendering.PostProcessing
{
    public sealed class PostProcessLayer : MonoBehaviour
    {
        /// <summary>
        /// Unity's enum also has TemporalAntialiasing, which this stub lacks.
        /// </summary>
        public enum Antialiasing
        {
            None,
            FastApproximateAntialiasing,
            SubpixelMorphologicalAntialiasing,
        }

        public Antialiasing antialiasingMode = Antialiasing.None;
    }

    public sealed class PostProcessProfile : ScriptableObject
    {
    }

    public sealed class PostProcessVolume : MonoBehaviour
    {
        [SerializeField] private PostProcessProfile m_Profile;

        /// <summary>
        /// The getter returns the assigned profile itself, unlike the real volume, whose profile
        /// getter makes and returns the volume's own copy of the shared profile.
        /// </summary>
        public PostProcessProfile profile { get => m_Profile; set => m_Profile = value; }
    }
}
