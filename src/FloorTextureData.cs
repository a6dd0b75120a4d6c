/*
 * Serializable settings for a floor texture. They cover colour bands with offsets, a water toggle
 * and threshold, tiling, offsets and rotation, noise and distortion scales, edge width, white and
 * black noise offsets, and a palette reference. The shown code only holds defaults and inspector
 * ranges.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FloorTextureData
{

    public List<float> Offsets = new List<float>();

    /// <summary>
    /// Five preset greys from white to black, hidden from the inspector. Offsets is a separate
    /// list.
    /// </summary>
    [HideInInspector]
    public List<Color> Colors = new List<Color>()
    {
        new Color(1, 1, 1, 1),
        new Color(0.75f, 0.75f, 0.75f, 1),
        new Color(0.5f, 0.5f, 0.5f, 1),
        new Color(0.1f, 0.1f, 0.1f, 1),
        new Color(0f, 0f, 0f, 1)
    };

    public bool WaterLevel;

    [Range(-10f, 20f)]
    public float WaterThreshold = 20f;

    [Range(0f, 2f)]
    public float GlobalTilings = 1;

    public Vector4 GlobalTilingOffset = new Vector4(1, 1, 0, 0);
    public Vector4 PerlinTilingOffset = new Vector4(1, 1, 0, 0);

    public float Rotation;

    [Header("Noise Steps Settings")]
    public float ColorNoiseScale = -4.27f;
    public float ColorDistortionScale = 2f;
    [Range(0f, 1f)]
    public float DistortionStrength = 0.78f;
    [Range(-2f, 2f)]
    public float GlobalOffsets = 0f ;

    [Header("Edges")]
    [Range(0.001f, 0.012f)]
    public float EdgeWidth = 0.003f;

    [Header("White Noise")]
    public Vector2 WhiteNoiseOffset = Vector2.zero;

    [Header("Black Noise")]
    public Vector2 BlackNoiseOffset = Vector2.zero;

    public WorldPalette palette;
    private Color m_OceanColor = Color.blue;
}
