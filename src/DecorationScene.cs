using LanreTec;
using UnityEngine;

#if UNITY_EDITOR
using UnityEditor.SceneManagement;
using UnityEditor;
#endif

public class DecorationScene : CachedMonoBehaviour
{
    public Transform DecorationFloor;
    public FloorTextureUtil FloorTextureUtil;

    [SerializeField] private ShadowCapture m_ShadowCapture;
    [SerializeField] private LineRenderer m_RiverRenderer;

    [SerializeField] private Material m_RiverMaterial;

    public GameObject RiverPrefab;

    public ShadowCapture ShadowCapture
    {
        get
        {
            return m_ShadowCapture;
        }
    }

    public void Initialize(WorldPalette palette, FloorTextureData floorTextureData = null)
    {
        FloorTextureUtil.Initialize(palette, floorTextureData);

        InitializeRiver(palette);

        if (m_ShadowCapture != null && !m_ShadowCapture.enabled)
            m_ShadowCapture.enabled = true;
    }

    public void InitializeRiver(WorldPalette palette)
    {
        //----------------------
        // River
        if (m_RiverRenderer != null)
        {
            if (m_RiverRenderer.sharedMaterial == null)
                m_RiverRenderer.sharedMaterial = m_RiverMaterial;

            var mat = new Material(m_RiverRenderer.sharedMaterial);

            mat.SetColor("_WaterColor", palette.RiverColors.RChannel);
            mat.SetColor("_FoamColor1", palette.RiverColors.GChannel);
            mat.SetColor("_SandColor", palette.RiverColors.BChannel);

            m_RiverRenderer.material = mat;
        }
    }

    public void SetRiver(LineRenderer line)
    {
        m_RiverRenderer = line;
    }

    [ContextMenu("Repair River")]
    public void RepairRiverReference()
    {
        var r = gameObject.GetComponentInChildren<LineRenderer>();

        if (r != null)
            SetRiver(r);
    }

    public void ChangeDecorationFlags(HideFlags flag)
    {
    }
}
