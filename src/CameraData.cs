/*
 * Stores a serializable camera offset and zoom values. Save overwrites the offset and, when given
 * one, the zoom, while Reset and ResetZoom return the stored values to zero.
 */
using LanreTec;
using System;
using UnityEngine;

[Serializable]
public class CameraData
{
    public Vector3 CameraOffset { get { return m_CameraOffset; } }
    public float CameraZoomInBound { get { return m_CameraZoomInBound; } }
    public float CameraZoomOutBound { get { return m_CameraZoomOutBound; } }
    /// <summary>
    /// Returns the zoom passed to Save, which stays zero until Save receives a nonzero zoom after a
    /// reset.
    /// </summary>
    public float CameraDefaultZoom { get { return m_CameraZoomOffset; } }

    [SerializeField]
    private Vector3 m_CameraOffset = Vector2.zero;
    [SerializeField]
    private float m_CameraZoomInBound = 0;
    [SerializeField]
    private float m_CameraZoomOutBound = 0;
    [SerializeField]
    private float m_CameraZoomOffset = 0;

    public void Save(LevelData level, Vector3 offset, float zoom = 0)
    {
        m_CameraOffset = offset;

        // Zero means keep the stored zoom, so Save(level, offset) changes only the offset, while
        // passing 2.5 replaces the zoom with 2.5.
        if (zoom != 0)
            m_CameraZoomOffset = zoom;
    }

    public void Reset(LevelData level, bool autosave = true)
    {
        m_CameraOffset = Vector3.zero;
        ResetZoom();
    }

    public void ResetZoom()
    {
        m_CameraZoomOffset = 0;
        m_CameraZoomInBound = 0;
        m_CameraZoomOutBound = 0;
    }
}
