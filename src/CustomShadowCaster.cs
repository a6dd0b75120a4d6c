/*
 * Keeps a list of mesh renderers for a shadow caster, warns at start if the list is empty, and
 * reports the combined world bounds of the renderers still present.
 */
using System.Collections.Generic;
using UnityEngine;

public class CustomShadowCaster : MonoBehaviour
{
    [SerializeField] private bool m_IsStatic = true;
    [SerializeField] private bool m_UseMeshAsParent = true;
    [SerializeField, LanreTec.ReadOnly] private List<MeshRenderer> m_Renderers = new List<MeshRenderer>();

    public bool IsGenerated
    {
        get
        {
            // Counts list entries, including any renderer that has since been destroyed.
            return m_Renderers.Count > 0;
        }
    }

    private void Start()
    {
        if (!IsGenerated)
        {
            Debug.LogWarning("Empty shadow caster: " + gameObject.name);
        }
    }

    public Bounds GetShadowBounds()
    {
        Bounds bounds = new Bounds();
        bool found = false;

        for (int i = 0; i < m_Renderers.Count; i++)
        {
            MeshRenderer renderer = m_Renderers[i];
            if (renderer != null)
            {
                // The first live renderer seeds the bounds, because encapsulating into a default
                // Bounds would also pull in the origin.
                if (found)
                    bounds.Encapsulate(renderer.bounds);
                else
                    bounds = renderer.bounds;
                found = true;
            }
        }

        // If no renderer is live, the result is a zero-size box at the origin.
        return bounds;
    }
}
