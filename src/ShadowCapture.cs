/*
 * Drives a camera that renders a single layer into a render texture. Static capture renders once,
 * while dynamic capture keeps rendering every frame.
 */
using UnityEngine;


[RequireComponent(typeof(Camera))]
public class ShadowCapture : MonoBehaviour
{
    [SerializeField] private Camera m_Camera = null;
    
    private bool m_IsStatic;
    private const string MASK_STATIC = "CustomShadowCaster_Static";
    private const string MASK_DYNAMIC = "CustomShadowCaster";

    public Camera Camera
    {
        get
        {
            return m_Camera;
        }
    }

    private void Awake()
    {
        if (m_Camera == null)
        {
            m_Camera = GetComponent<Camera>();
        }
    }

    private void OnPreRender()
    {
        if (m_Camera.targetTexture == null)
        {
            // Disables the camera when no texture is assigned, so it stops rendering without a
            // target.
            m_Camera.enabled = false;
        }
    }

    private void OnPostRender()
    {
        // A static capture renders one frame and the camera then turns itself off. A dynamic
        // capture stays on.
        if (m_IsStatic)
        {
            m_Camera.enabled = false;
        }
    }

    public void PrepareStaticCapture(RenderTexture rt)
    {
        PrepareCapture(MASK_STATIC, rt);
        m_IsStatic = true;
    }

    public void PrepareDynamicCapture(RenderTexture rt)
    {
        PrepareCapture(MASK_DYNAMIC, rt);
        m_IsStatic = false;
    }

    private void PrepareCapture(string mask, RenderTexture rt)
    {
        m_Camera.enabled = true;
        m_Camera.targetTexture = rt;
        // The culling mask holds only the named layer; for example, layer 9 gives 1 << 9, which is
        // 512.
        m_Camera.cullingMask = 1 << LayerMask.NameToLayer(mask);
    }
}
