// Stands in for Unity's engine API: Camera (real projection maths from its Transform pose, nothing is
// drawn), Screen, Resolution, FullScreenMode, QualitySettings and Light.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        [SerializeField] private bool m_Orthographic;
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private float m_FieldOfView = 60f;
        [SerializeField] private float m_NearClipPlane = 0.3f;
        [SerializeField] private float m_FarClipPlane = 1000f;
        [SerializeField] private int m_CullingMask = -1;
        private RenderTexture m_TargetTexture;
        private float m_Aspect = -1f;
        private bool m_HasProjection;
        private Matrix4x4 m_Projection;
        private readonly List<KeyValuePair<CameraEvent, CommandBuffer>> m_CommandBuffers = new List<KeyValuePair<CameraEvent, CommandBuffer>>();

        // The enabled camera tagged "MainCamera", else the first enabled camera that draws to the screen.
        public static Camera main
        {
            get
            {
                Camera fallback = null;
                foreach (Camera camera in Object.FindObjectsOfType<Camera>())
                {
                    if (camera == null || !camera.enabled || !camera.gameObject.activeInHierarchy) continue;
                    if (camera.gameObject.CompareTag("MainCamera")) return camera;
                    // Unity's Camera.main has no fallback: it returns null when no enabled camera
                    // is tagged MainCamera.
                    if (fallback == null && camera.m_TargetTexture == null) fallback = camera;
                }
                return fallback;
            }
        }

        public bool orthographic { get => m_Orthographic; set => m_Orthographic = value; }
        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public int cullingMask { get => m_CullingMask; set => m_CullingMask = value; }
        public RenderTexture targetTexture { get => m_TargetTexture; set => m_TargetTexture = value; }

        public int pixelWidth => m_TargetTexture != null ? m_TargetTexture.width : Screen.width;
        public int pixelHeight => m_TargetTexture != null ? m_TargetTexture.height : Screen.height;

        public float aspect
        {
            get { return m_Aspect > 0f ? m_Aspect : (float)pixelWidth / Math.Max(1, pixelHeight); }
            set { m_Aspect = value; }
        }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (m_HasProjection) return m_Projection;
                if (m_Orthographic)
                {
                    float h = m_OrthographicSize, w = h * aspect;
                    return Matrix4x4.Ortho(-w, w, -h, h, m_NearClipPlane, m_FarClipPlane);
                }
                return Matrix4x4.Perspective(m_FieldOfView, aspect, m_NearClipPlane, m_FarClipPlane);
            }
            set
            {
                m_Projection = value;
                m_HasProjection = true;
            }
        }

        // Camera space looks down -Z (OpenGL convention); the Transform's scale is ignored.
        public Matrix4x4 worldToCameraMatrix => cameraToWorldMatrix.inverse;
        public Matrix4x4 cameraToWorldMatrix => Matrix4x4.TRS(transform.position, transform.rotation, new Vector3(1f, 1f, -1f));

        // ------------------------------------------------------------------
        // Screen (pixels), viewport (0..1) and world points; z is the distance in front of the camera.

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 cam = worldToCameraMatrix.MultiplyPoint3x4(position);
            Vector3 ndc = projectionMatrix.MultiplyPoint(cam);
            return new Vector3((ndc.x + 1f) * 0.5f, (ndc.y + 1f) * 0.5f, -cam.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Matrix4x4 inverseProjection = projectionMatrix.inverse;
            Vector3 near = inverseProjection.MultiplyPoint(new Vector3(position.x * 2f - 1f, position.y * 2f - 1f, -1f));
            Vector3 cam;
            if (m_Orthographic)
            {
                cam = new Vector3(near.x, near.y, -position.z);
            }
            else
            {
                float scale = position.z / -near.z;
                cam = near * scale;
            }
            return cameraToWorldMatrix.MultiplyPoint3x4(cam);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));
        public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
        public Vector3 ViewportToScreenPoint(Vector3 position) => new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);

        // The ray starts on the near plane; orthographic rays run along the camera's forward.
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane));
            Vector3 direction = m_Orthographic ? transform.forward : origin - transform.position;
            return new Ray(origin, direction);
        }

        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));

        // ------------------------------------------------------------------

        public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            // Buffers are only recorded here and never run, whereas Unity executes them at the
            // given camera event.
            m_CommandBuffers.Add(new KeyValuePair<CameraEvent, CommandBuffer>(evt, buffer));
        }

        public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            m_CommandBuffers.Remove(new KeyValuePair<CameraEvent, CommandBuffer>(evt, buffer));
        }
    }

    // ------------------------------------------------------------------------------------------------

    public enum FullScreenMode
    {
        ExclusiveFullScreen = 0,
        FullScreenWindow = 1,
        MaximizedWindow = 2,
        Windowed = 3
    }

    public struct Resolution : IEquatable<Resolution>
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public bool Equals(Resolution other) => width == other.width && height == other.height && refreshRate == other.refreshRate;
        public override bool Equals(object other) => other is Resolution r && Equals(r);
        public override int GetHashCode() => width ^ (height << 12) ^ (refreshRate << 24);
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    // ------------------------------------------------------------------------------------------------

    // The simulated display: 1920x1080 unless the start or a test says otherwise; SetResolution records the change.
    public static class Screen
    {
        private static readonly Resolution[] s_Resolutions =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };

        private static int s_Width = 1920;
        private static int s_Height = 1080;
        private static FullScreenMode s_Mode = FullScreenMode.FullScreenWindow;

        public static int width => s_Width;
        public static int height => s_Height;
        /// <summary>
        /// A fixed list of three 60 Hz modes, whereas Unity reports the modes the monitor supports.
        /// </summary>
        public static Resolution[] resolutions => (Resolution[])s_Resolutions.Clone();
        public static FullScreenMode fullScreenMode { get => s_Mode; set => s_Mode = value; }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            // The new size shows in width and height at once, whereas Unity applies a resolution
            // switch only when the current frame has finished.
            s_Width = width;
            s_Height = height;
            s_Mode = fullscreenMode;
        }

        // Host side: back to 1920x1080 full-screen window.
        internal static void ResetState()
        {
            SetResolution(1920, 1080, FullScreenMode.FullScreenWindow);
        }
    }

    // ------------------------------------------------------------------------------------------------

    public static class QualitySettings
    {
        /// <summary>
        /// Three fixed level names, whereas in Unity the levels and their names come from the
        /// project's quality settings.
        /// </summary>
        private static readonly string[] s_Names = { "Low", "Medium", "High" };
        private static int s_Level = 2;

        public static int vSyncCount { get; set; } = 1;

        public static int GetQualityLevel() => s_Level;

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            // applyExpensiveChanges is ignored and only the stored level changes; in Unity that
            // flag decides whether expensive changes such as anti-aliasing are applied
            // immediately.
            s_Level = Mathf.Clamp(index, 0, s_Names.Length - 1);
        }

        internal static void ResetState()
        {
            s_Level = 2;
            vSyncCount = 1;
        }
    }

    // ------------------------------------------------------------------------------------------------

    public sealed class Light : Behaviour
    {
    }

    // ------------------------------------------------------------------------------------------------

    // Host.Reset calls this: Random's seed, Screen, QualitySettings and Shader globals go back to their start values.
    internal static class EngineState
    {
        internal static void Reset()
        {
            Random.InitState(0);
            Screen.ResetState();
            QualitySettings.ResetState();
            Shader.ResetState();
        }
    }
}
