using LanreTec;
using Cinemachine.Utility;
using UnityEngine;
using UnityEngine.Rendering;

#if UNITY_EDITOR

using UnityEditor.SceneManagement;
using UnityEditor;

#endif

public class ShadowManager : MonoBehaviour
{
    public const int SHADOW_UPDATE_DELAY = 4;

    static Vector2Int QUALITY_SIZE_LOW    = new Vector2Int(2, 2);
    static Vector2Int QUALITY_SIZE_MEDIUM = new Vector2Int(1024, 1024);
    static Vector2Int QUALITY_SIZE_HIGH   = new Vector2Int(4096, 4096);

    float      m_CustomShadowsBias   = 0.0001f;
    float      m_CustomShadowsCutoff = 0.5f;

    [SerializeField] private Bounds m_ShadowOOB = new Bounds(Vector3.zero, Vector3.positiveInfinity);

    RenderTexture  m_StaticShadowMap;
    RenderTexture  m_DynamicShadowMap;
    RenderTexture  m_MergedShadowMap;

    ShadowCapture  m_ShadowCapture;
    CommandBuffer  m_MergeBuffer;
    Material       m_MergeMaterial;
    bool           m_IsInitialized;

    int    m_ShadowUpdateFrame = SHADOW_UPDATE_DELAY + 1;

    void Update()
    {
        if (m_ShadowUpdateFrame <= SHADOW_UPDATE_DELAY)
        {
            if (m_ShadowUpdateFrame == 0)
            {
                StartCapturingShadows();
            }

            if (m_ShadowUpdateFrame >= SHADOW_UPDATE_DELAY)
            {
                FinishCapturingShadows();
            }
        }
        m_ShadowUpdateFrame++;
    }

    public void Initialize(ShadowCapture capture, bool force)
    {
        m_ShadowCapture = capture;

        if (!m_IsInitialized || force)
        {
            var quality = CheckCurrentQuality();

            if (m_IsInitialized)
            {
                m_StaticShadowMap.Release();
                m_DynamicShadowMap.Release();
                m_MergedShadowMap.Release();
            }

            m_StaticShadowMap  = PrepareTexture(quality, UnityEngine.Experimental.Rendering.GraphicsFormat.None, UnityEngine.Experimental.Rendering.GraphicsFormat.D16_UNorm);
            m_DynamicShadowMap = PrepareTexture(quality, UnityEngine.Experimental.Rendering.GraphicsFormat.None, UnityEngine.Experimental.Rendering.GraphicsFormat.D16_UNorm);
            m_MergedShadowMap  = PrepareTexture(quality, UnityEngine.Experimental.Rendering.GraphicsFormat.R16_UNorm, quality == EQuality.Low ? UnityEngine.Experimental.Rendering.GraphicsFormat.D16_UNorm : UnityEngine.Experimental.Rendering.GraphicsFormat.None);
        }

        m_CustomShadowsBias   = 0.0005f;
        m_CustomShadowsCutoff = 0.3f;

        m_IsInitialized = true;
    }

    RenderTexture PrepareTexture(EQuality quality, UnityEngine.Experimental.Rendering.GraphicsFormat color, UnityEngine.Experimental.Rendering.GraphicsFormat depth)
    {
        Vector2Int resolution = QUALITY_SIZE_LOW;
        switch (quality)
        {
            case EQuality.Low:
                resolution = QUALITY_SIZE_LOW;
                break;
            case EQuality.Medium:
                resolution = QUALITY_SIZE_MEDIUM;
                break;
            case EQuality.High:
                resolution = QUALITY_SIZE_HIGH;
                break;
        }

        RenderTexture texture =  new RenderTexture(resolution.x, resolution.y, color, depth);

        RenderTexture.active = texture;
        GL.Clear(true, true, Color.black);
        RenderTexture.active = null;

        return texture;
    }

    EQuality CheckCurrentQuality()
    {
        EQuality quality = EQuality.High;

        if (Application.isPlaying && AppManager.Instance != null && AppManager.Instance.Settings != null)
        {
            quality = AppManager.Instance.Settings.Quality;
        }

        return quality;
    }

    public void RequestShadowCapture()
    {
        m_ShadowUpdateFrame = 0;
    }

    public void StartCapturingShadows()
    {
        if (CanCaptureShadows())
        {
           m_ShadowCapture.PrepareStaticCapture(m_StaticShadowMap);

            UpdateCameraSize();

            UpdateMatrix();
        }
    }

    public void FinishCapturingShadows()
    {
        if (CanCaptureShadows())
        {
            m_ShadowCapture.PrepareDynamicCapture(m_DynamicShadowMap);

            if (m_MergeBuffer != null)
            {
                m_ShadowCapture.Camera.RemoveCommandBuffer(CameraEvent.AfterForwardOpaque, m_MergeBuffer);
                m_MergeBuffer.Release();
                Destroy(m_MergeMaterial);
            }

            CommandBuffer buffer = new CommandBuffer();
            buffer.name = "MergeShadows";
            Material mergeMaterial = new Material(Shader.Find("Hidden/MergeShadows"));
            mergeMaterial.SetTexture("_StaticTex", m_StaticShadowMap, RenderTextureSubElement.Depth);
            buffer.Blit(BuiltinRenderTextureType.CameraTarget, m_MergedShadowMap, mergeMaterial);

            m_ShadowCapture.Camera.AddCommandBuffer(CameraEvent.AfterForwardOpaque, buffer);
            m_MergeBuffer = buffer;
            m_MergeMaterial = mergeMaterial;
        }

       
        if (m_MergedShadowMap != null)
        {
            Shader.SetGlobalTexture("_CustomShadowsTex", m_MergedShadowMap, RenderTextureSubElement.Color);
            Shader.SetGlobalTexture("_CustomShadowsSamp", m_MergedShadowMap, RenderTextureSubElement.Color);
            Shader.SetGlobalFloat("_ShadowMapTexelSize", 0.5f / m_MergedShadowMap.width);

            Shader.SetGlobalFloat("_CustomShadowsCutoff", m_CustomShadowsCutoff);
        }
    }

    bool CanCaptureShadows()
    {
        return m_IsInitialized && m_ShadowCapture != null && CheckCurrentQuality() != EQuality.Low;
    }

    public void ClearDynamicShadows()
    {
        m_DynamicShadowMap.Release();
        m_MergedShadowMap.Release();
    }

    void UpdateMatrix()
    {
        if (!m_ShadowCapture)
        {
            Debug.LogError("ShadowCamera is NULL!");
            return;
        }

        Matrix4x4 shadowMatrix = m_ShadowCapture.Camera.projectionMatrix * m_ShadowCapture.Camera.worldToCameraMatrix;

        Matrix4x4 textureScaleAndBias = Matrix4x4.identity;
        textureScaleAndBias.m00 = 0.5f;
        textureScaleAndBias.m03 = 0.5f;
        textureScaleAndBias.m11 = 0.5f;
        textureScaleAndBias.m13 = 0.5f;
        textureScaleAndBias.m22 = -0.5f;
        textureScaleAndBias.m23 = 0.5f + m_CustomShadowsBias;
        shadowMatrix = textureScaleAndBias * shadowMatrix;

        Shader.SetGlobalMatrix("_CustomShadowsMatrix", shadowMatrix);
    }

    void UpdateCameraSize()
    {
        Vector3 shadowDir = m_ShadowCapture.transform.forward;
        Vector3 shadowRight = m_ShadowCapture.transform.right;
        Vector3 shadowUp = m_ShadowCapture.transform.up;

        shadowRight.y = 0;
        shadowUp.y = 0;
        Vector3 boundsMax = m_ShadowOOB.max;

        Vector3 cornerPP = 2f * boundsMax;
        Vector3 cornerMP = 2f * new Vector3(-boundsMax.x, boundsMax.y, boundsMax.z);
        Vector3 cornerPM = 2f * new Vector3(boundsMax.x, -boundsMax.y, boundsMax.z);
        Vector3 cornerMM = 2f * new Vector3(-boundsMax.x, -boundsMax.y, boundsMax.z);

        float shadowHeight = Mathf.Max(Mathf.Max(Mathf.Abs(Vector3.Dot(shadowUp, cornerPP)), Mathf.Abs(Vector3.Dot(shadowUp, cornerPM))), Mathf.Max(Mathf.Abs(Vector3.Dot(shadowUp, cornerMP)), Mathf.Abs(Vector3.Dot(shadowUp, cornerMM))));

        float shadowWidth = Mathf.Max(Mathf.Max(Mathf.Abs(Vector3.Dot(shadowRight, cornerPP)), Mathf.Abs(Vector3.Dot(shadowRight, cornerPM))), Mathf.Max(Mathf.Abs(Vector3.Dot(shadowRight, cornerMP)), Mathf.Abs(Vector3.Dot(shadowRight, cornerMM))));

        m_ShadowCapture.Camera.orthographicSize = Mathf.Max(shadowHeight, shadowWidth) * 0.5f;

        if (!shadowDir.IsNaN())
        {
            m_ShadowCapture.transform.position = m_ShadowOOB.center + (-shadowDir) * 10f;
        }
    }

    public void AddShadowBounds(Bounds bounds)
    {
        m_ShadowOOB.Encapsulate(bounds);
    }

    public void SetShadowBounds(Bounds bounds)
    {
        m_ShadowOOB = new Bounds(bounds.center, Vector3.zero);
        m_ShadowOOB.Encapsulate(bounds);
    }
}
