/*
 * Builds the floor's material from a palette and noise settings. Initialize can first load saved
 * settings. In play mode with app settings present, it allocates a render texture sized by the
 * quality setting, then calls SetFloorMaterial. SetFloorMaterial loads colors and default offsets
 * through Prepare, and SetMaterialParameters makes a configured copy of the floor material. When
 * the render texture exists, that copy is drawn once into it and replaced by a material that
 * samples the texture; otherwise the copy stays on the renderer with shadows on.
 * GetFloorTextureData and the CopyData overloads move the same settings between this component and
 * a data object.
 */
using System.Collections.Generic;
using UnityEngine;
using LanreTec;
using System;

public class FloorTextureUtil : MonoBehaviour
{
    public Renderer FloorRenderer;

    public bool WaterLevel = false;

    [Range(-10,20)]
    public float WaterThreshold = 20;

    [Range(0, 2)]
    public float GlobalTilings = 1;

    public Vector4 GlobalTilingOffset = new Vector4(1, 1, 0, 0);
    /// <summary>
    /// x and y are tiling; z and w are multiplied by 0.1 and added to a centering offset in
    /// SetMaterialParameters.
    /// </summary>
    public Vector4 PerlinTilingOffset = new Vector4(1, 1, 0, 0);
    /// <summary>
    /// In degrees; SetMaterialParameters turns it into a 2x2 rotation matrix packed into
    /// _RotationData.
    /// </summary>
    public float Rotation;

    [Header("Noise Steps Settings")]
    public float ColorNoiseScale = -4.27f;
    public float ColorDistortionScale = 2f;
    [Range(0f, 1f)]
    public float DistortionStrength = .78f;


    [Header("Edges")]
    [Range(0.001f, 0.012f)]
    public float EdgeWidth = 0.003f;

    [Header("White Noise")]
    public Vector2 WhiteNoiseOffset = Vector2.zero;

    [Header("Black Noise")]
    public Vector2 BlackNoiseOffset = Vector2.zero;

    [Range(-2, 2)]
    public float GlobalOffsets = 0;

    /// <summary>
    /// Band positions, one per color except the last; Prepare fills evenly spaced defaults only
    /// when the list is empty, and GlobalOffsets is added to each before upload.
    /// </summary>
    public List<float> Offsets = new List<float>();
    /// <summary>
    /// Blue unless Prepare is told to use the palette's ocean color.
    /// </summary>
    private Color m_OceanColor = Color.blue;
    [HideInInspector]
    public List<Color> Colors = new List<Color>
            {
                new Color(1, 1, 1, 1),
                new Color(0.75f, 0.75f, 0.75f, 1),
                new Color(.5f, .5f, .5f, 1),
                new Color(.1f, .1f, .1f, 1),
                new Color(0, 0, 0, 1)
            };

    [Header("Floor Materials")]
    public Material perlinMaterial;
    public Material renderTextureMaterial;

    /// <summary>
    /// Created only in play mode when app settings exist; while it is null, SetFloorMaterial keeps
    /// the live noise material on the renderer.
    /// </summary>
    private RenderTexture m_RT;
    private Material m_FloorMaterial;

    static Vector2Int QUALITY_SIZE_LOW = new Vector2Int(2048, 2048);
    static Vector2Int QUALITY_SIZE_MEDIUM = new Vector2Int(4096, 2048);
    static Vector2Int QUALITY_SIZE_HIGH = new Vector2Int(4096, 4096);

    public WorldPalette palette;

    /// <summary>
    /// Saved settings are copied before the texture and material are built so that both use them.
    /// The palette argument is stored last, replacing any palette copied from floorTextureData.
    /// </summary>
    public void Initialize(WorldPalette palette, FloorTextureData floorTextureData = null)
    {
        if (floorTextureData != null)
        {
            CopyData(floorTextureData);
        }

        if (Application.isPlaying && AppManager.Instance != null && AppManager.Instance.Settings != null)
        {
            PrepareTexture(AppManager.Instance.Settings.Quality);
        }

        SetFloorMaterial(palette);
        this.palette = palette;
    }

    /// <summary>
    /// Frees the render texture and the baked material this component created.
    /// </summary>
    void OnDestroy()
    {
        if (m_RT != null)
        {
            m_RT.Release();
        }
        m_RT = null;
        if (m_FloorMaterial != null)
        {
            Destroy(m_FloorMaterial);
        }
    }

    [ContextMenu("UpdateFloor")]
    
    public void UpdateFloor()
    {
        SetFloorMaterial(palette);
    }

    public void Prepare(WorldPalette palette, bool usePaletteOceanColor)
    {
        GetColorsFromPalette(palette);

        if (Offsets.Count == 0)
        {
            // Counts one fewer than Colors but divides by the full count: 5 colors give offsets 0,
            // 0.2, 0.4, 0.6. A list that is already filled is kept even if the palette's color
            // count changed.
            int colorCount = Colors.Count - 1;
            for (int i = 0; i < colorCount; i++)
            {
                Offsets.Add((float)i / Colors.Count);
            }
        }

        if (usePaletteOceanColor)
        {
            // Raises each channel to the power 2.2, so 0.5 becomes about 0.218; alpha is 1.
            m_OceanColor = new Color(Mathf.Pow(palette.OceanColor.r, 2.2f), Mathf.Pow(palette.OceanColor.g, 2.2f), Mathf.Pow(palette.OceanColor.b, 2.2f));
        }
        else
        {
            m_OceanColor = Color.blue;
        }
    }

    private void PrepareTexture(EQuality quality)
    {
        // These defaults apply to any quality value not listed below. Low uses 8-bit ARGB32;
        // Medium and High keep 16-bit ARGB64.
        Vector2Int resolution = QUALITY_SIZE_LOW;
        RenderTextureFormat format = RenderTextureFormat.ARGB64;

        switch (quality)
        {
            case EQuality.Low:
                resolution = QUALITY_SIZE_LOW;
                format = RenderTextureFormat.ARGB32;
                break;
            case EQuality.Medium:
                resolution = QUALITY_SIZE_MEDIUM;
                break;
            case EQuality.High:
                resolution = QUALITY_SIZE_HIGH;
                break;
        }

        m_RT = new RenderTexture(resolution.x, resolution.y, 0, format);
    }

    public void SetFloorMaterial(WorldPalette palette, bool usePaletteOceanColor = false)
    {
        // Reset to the noise material first, because SetMaterialParameters copies the renderer's
        // current shared material and would otherwise copy a baked material from an earlier call.
        FloorRenderer.sharedMaterial = perlinMaterial;

        Prepare(palette, usePaletteOceanColor);

        var mat = SetMaterialParameters();

        if (Application.isPlaying && mat && m_RT != null)
        {
            // The noise is drawn with shadows off across the whole render texture, and the
            // temporary material is destroyed since only the texture is kept.
            mat.SetFloat("_UseShadows", 0);
            Graphics.Blit(null, m_RT, mat);
            Destroy(mat);

            // The baked material takes the palette's ocean color as is, without the 2.2 power
            // applied in Prepare.
            var newMat = new Material(renderTextureMaterial);
            newMat.SetColor("_OuterWaterColor", palette.OceanColor);
            newMat.SetColor("_WaveColor", palette.OceanWaveColor);
            newMat.SetFloat("_Water", WaterLevel ? 1f : 0f);
            newMat.mainTexture = m_RT;

            // The previous baked material is destroyed so each call leaves only one.
            if (m_FloorMaterial != null)
            {
                Destroy(m_FloorMaterial);
            }
            m_FloorMaterial = newMat;
            FloorRenderer.sharedMaterial = newMat;
        }
        else if(mat)
        {
            // In edit mode, or with no render texture, the live noise material stays on the
            // renderer with shadows enabled.
            mat.SetFloat("_UseShadows", 1);
        }
    }

    internal FloorTextureData GetFloorTextureData()
    {
        // Offsets is copied into a new list, so later edits on either side stay apart. Colors and
        // the ocean color are not included.
        return new FloorTextureData()
        {
            WaterLevel = this.WaterLevel,
            WaterThreshold = this.WaterThreshold,
            GlobalTilings = this.GlobalTilings,
            GlobalTilingOffset = this.GlobalTilingOffset,
            PerlinTilingOffset = this.PerlinTilingOffset,
            Rotation = this.Rotation,
            ColorNoiseScale = this.ColorNoiseScale,
            ColorDistortionScale = this.ColorDistortionScale,
            DistortionStrength = this.DistortionStrength,
            EdgeWidth = this.EdgeWidth,
            WhiteNoiseOffset = this.WhiteNoiseOffset,
            BlackNoiseOffset = this.BlackNoiseOffset,
            GlobalOffsets = this.GlobalOffsets,
            Offsets = new List<float>(this.Offsets),
            palette = this.palette,
        };
    }

    public void CopyData(FloorTextureUtil floorTextureUtil)
    {
        // Unlike the FloorTextureData overload, this one leaves palette untouched.
        this.WaterLevel = floorTextureUtil.WaterLevel;
        this.WaterThreshold = floorTextureUtil.WaterThreshold;
        this.GlobalTilings = floorTextureUtil.GlobalTilings;
        this.GlobalTilingOffset = floorTextureUtil.GlobalTilingOffset;
        this.PerlinTilingOffset = floorTextureUtil.PerlinTilingOffset;
        this.Rotation = floorTextureUtil.Rotation;
        this.ColorNoiseScale = floorTextureUtil.ColorNoiseScale;
        this.ColorDistortionScale = floorTextureUtil.ColorDistortionScale;
        this.DistortionStrength = floorTextureUtil.DistortionStrength;
        this.EdgeWidth = floorTextureUtil.EdgeWidth;
        this.WhiteNoiseOffset = floorTextureUtil.WhiteNoiseOffset;
        this.BlackNoiseOffset = floorTextureUtil.BlackNoiseOffset;
        this.GlobalOffsets = floorTextureUtil.GlobalOffsets;
        this.Offsets = new List<float>(floorTextureUtil.Offsets);
    }

    private void CopyData(FloorTextureData floorTextureData)
    {
        this.WaterLevel = floorTextureData.WaterLevel;
        this.WaterThreshold = floorTextureData.WaterThreshold;
        this.GlobalTilings = floorTextureData.GlobalTilings;
        this.GlobalTilingOffset = floorTextureData.GlobalTilingOffset;
        this.PerlinTilingOffset = floorTextureData.PerlinTilingOffset;
        this.Rotation = floorTextureData.Rotation;
        this.ColorNoiseScale = floorTextureData.ColorNoiseScale;
        this.ColorDistortionScale = floorTextureData.ColorDistortionScale;
        this.DistortionStrength = floorTextureData.DistortionStrength;
        this.EdgeWidth = floorTextureData.EdgeWidth;
        this.WhiteNoiseOffset = floorTextureData.WhiteNoiseOffset;
        this.BlackNoiseOffset = floorTextureData.BlackNoiseOffset;
        this.GlobalOffsets = floorTextureData.GlobalOffsets;
        this.Offsets = new List<float>(floorTextureData.Offsets);
        this.palette = floorTextureData.palette;
    }

    public void GetColorsFromPalette(WorldPalette palette)
    {
        // A null palette or one with no floor colors falls back to five grays from white to black.
        if (palette != null && palette.FloorColors.Length > 0)
        {
            Colors = new List<Color>(palette.FloorColors);
        }
        else
        {
            Colors = new List<Color>
            {
                new Color(1, 1, 1, 1),
                new Color(.75f, .75f, .75f, 1),
                new Color(.5f, .5f, .5f, 1),
                new Color(.1f, .1f, .1f, 1),
                new Color(0, 0, 0, 1)
            };
        }
    }

    [ContextMenu("SetMaterialParameters")]
    public Material SetMaterialParameters()
    {
        Shader.SetGlobalFloat("_UnderWaterThreshold", WaterThreshold);

        Material mat = null;
        // Ensures there is a material to copy when none is assigned.
        if(FloorRenderer.sharedMaterial == null)
        {
            FloorRenderer.sharedMaterial = perlinMaterial;
        }

        Vector2 globalTilingOffset = new Vector2(GlobalTilingOffset.x * GlobalTilings, GlobalTilingOffset.y * GlobalTilings);
        // Centers the tiled pattern under the usual uv * xy + zw convention: tiling 2 gives -0.5,
        // and UV 0.5 maps to 0.5 * 2 - 0.5 = 0.5.
        Vector2 perlinOff = new Vector2((PerlinTilingOffset.x - 1) * -0.5f, (PerlinTilingOffset.y - 1) * -0.5f);

        mat = new Material(FloorRenderer.sharedMaterial);
        mat.SetFloat("_Scale", ColorNoiseScale);
        mat.SetFloat("_Scale3", ColorDistortionScale);
        mat.SetFloat("_DistortionStrength", DistortionStrength);
        mat.SetFloat("_EdgeWidth", EdgeWidth);
        mat.SetVector("_GlobalTilingOffset", new Vector4(globalTilingOffset.x, globalTilingOffset.y, GlobalTilingOffset.z, GlobalTilingOffset.w));
        mat.SetVector("_PerlinTilingOffset", new Vector4(PerlinTilingOffset.x, PerlinTilingOffset.y, perlinOff.x + PerlinTilingOffset.z * 0.1f, perlinOff.y + PerlinTilingOffset.w * 0.1f));
        mat.SetVector("_WhiteNoiseOffset", new Vector4(WhiteNoiseOffset.x, WhiteNoiseOffset.y, 0, 0));
        mat.SetVector("_BlackNoiseOffset", new Vector4(BlackNoiseOffset.x, BlackNoiseOffset.y, 0, 0));


        float rotationRadians = Mathf.Deg2Rad * Rotation;
        float cos = Mathf.Cos(rotationRadians);
        float sin = Mathf.Sin(rotationRadians);
        // Row-major 2x2 rotation: 90 degrees gives (0, -1, 1, 0).
        Vector4 rotationData = new Vector4(cos, -sin,sin, cos);

        mat.SetVector("_RotationData", rotationData);

        mat.SetFloat("_Water", WaterLevel ? 1f : 0f);
        mat.SetColor("_OceanColor", m_OceanColor);

        // Prepare(null, false) also resets Colors to grays and the ocean to blue. From
        // SetFloorMaterial, Offsets is already filled, so this runs only when this method is
        // called directly with an empty list.
        if (Offsets.Count <= 0)
        {
            Prepare(null, false);
        }

        List<float> offsetTest = new List<float>();

        // Offsets 0, 0.2, 0.4, 0.6 with GlobalOffsets 0.1 are sent as 0.1, 0.3, 0.5, 0.7; the
        // stored list is unchanged.
        for(int i =0; i < Offsets.Count; i++)
        {
            offsetTest.Add(Offsets[i] + GlobalOffsets);
        }

        mat.SetFloatArray("Offsets", offsetTest);
        mat.SetColorArray("Colors", Colors);

        // Also assigned to the renderer and returned, so SetFloorMaterial can bake from it or keep
        // it.
        FloorRenderer.material = mat;
        return mat;
    }
}
