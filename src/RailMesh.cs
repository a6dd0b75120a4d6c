using System.Collections.Generic;
using LanreTec;
using UnityEngine;

/// <summary>
/// Changes Materials within the mesh dependent to the type that is seleceted
/// </summary>
public class RailMesh:CachedMonoBehaviour
{
    [SerializeField]
    private MeshRenderer m_MetalRenderer;

    [SerializeField]
    private List<MeshRenderer> m_IndestructibleRenderers = new List<MeshRenderer>();

    [SerializeField]
    private MeshRenderer m_WoodRenderer;

    [SerializeField] 
    private MeshRenderer m_WoodOutline;

    [Space]
    [SerializeField]
    private GameObject m_IndestructibleParent;

    public void Initialize(bool isIndestructible)
    {
        SetIndestructible(isIndestructible);
    }

    /// <summary>
    /// Update renderer material; Order: Metal - Wood - Indestructible Pipes
    /// </summary>
    /// <param name="metalMat"></param>
    /// <param name="woodMat"></param>
    /// <param name="matIndestructible"></param>
    public void SetMaterials( Material metalMat, Material woodMat,Material matIndestructible)
    {
        m_MetalRenderer.material = metalMat;
        m_WoodRenderer.material = woodMat;

        for (int i = 0; i < m_IndestructibleRenderers.Count; i++)
        {
            MeshRenderer r = m_IndestructibleRenderers[i];
            if (r != null)
            {
                r.material = matIndestructible;
            }
        }

    }

    public void SetIndestructible(bool set)
    {
        m_WoodOutline.gameObject.SetActive(!set);
        m_WoodRenderer.gameObject.SetActive(!set);
        m_IndestructibleParent.SetActive(set);
    }

}
