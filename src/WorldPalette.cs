/*
 * Colour settings for a world, stored as an asset. It holds level-select colours, selection marker
 * colours, floor colours, a post-processing profile, three-channel colour sets for rails, objects
 * and decoration, reduce-motion fade colours, story colours, river settings and decoration passes.
 * Palette_ColorChannels holds three colours and writes them to shader properties, either on a
 * material or through a renderer's property block. GetColorChannelsFromInt picks an entry from the
 * tunnel list or the connectable list, depending on tile type.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

[System.Serializable]
public class Palette_ColorChannels
{
    public const string KEYWORD_R = "_RChannel";
    public const string KEYWORD_G = "_GChannel";
    public const string KEYWORD_B = "_BChannel";

    public Color RChannel = new Color(0f, 1f, 1f, 1f);
    public Color GChannel = new Color(1f, 0f, 1f, 1f);
    public Color BChannel = new Color(1f, 1f, 0f, 1f);

    public Palette_ColorChannels()
    {
    }

    /// <summary>
    /// Puts one colour in all three channels, as CarCrashVFXChannels does with grey.
    /// </summary>
    public Palette_ColorChannels(Color c)
    {
        RChannel = c;
        GChannel = c;
        BChannel = c;
    }

    public Palette_ColorChannels(Color r, Color g, Color b)
    {
        RChannel = r;
        GChannel = g;
        BChannel = b;
    }

    /// <summary>
    /// Ignores a null material. Setting colours on a material changes every renderer that shares
    /// it.
    /// </summary>
    public void SetMaterialData(Material mat)
    {
        if (mat != null)
        {
            mat.SetColor(KEYWORD_R, RChannel);
            mat.SetColor(KEYWORD_G, GChannel);
            mat.SetColor(KEYWORD_B, BChannel);
        }
    }

    public void SetMaterialData(Renderer renderer, MaterialPropertyBlock mpb)
    {
        if (renderer != null)
        {
            // Reads the renderer's current block first so that properties already in it survive,
            // then writes the block back with the three colours added.
            renderer.GetPropertyBlock(mpb);
            mpb.SetColor(KEYWORD_R, RChannel);
            mpb.SetColor(KEYWORD_G, GChannel);
            mpb.SetColor(KEYWORD_B, BChannel);
            renderer.SetPropertyBlock(mpb);
        }
    }
}

[System.Serializable]
public class RiverSettings
{
    [Range(0, 1)]
    public float RiverProbability;

    [Range(0.01f, 2f)]
    public float Width = 0.1f;
    [Range(0.01f, 100f)]
    public float MaxOffset = 1f;
    /// <summary>
    /// This Range sits on an int field, so the inspector slider clamps it to whole values from 1 to
    /// 50.
    /// </summary>
    [Range(1f, 50f)]
    public int numberOfRiverPoints = 10;
}

[System.Serializable]
public class Palette_LevelSelect
{
    //General
    public Color LockedBGColor = Color.black;
    public Color DefaultTextColor = Color.white;
    public Color UnlockedTextColor = Color.black;
    public Color CompleteTextColor = Color.white;
    public Color WrongInputTextColor = Color.red;

    //Locked
    [Header("Locked Colors")]
    public Color BaseLockedColor = Color.white;
    public Color BonusLockedColor = Color.white;
    //Unlocked
    [Header("Unlocked Colors")]
    public Color BaseLeftUnlockedColor = Color.white;
    public Color BaseRightUnlockedColor = Color.green;
    public Color BonusLeftUnlockedColor = Color.white;
    public Color BonusRightUnlockedColor = Color.green;
    //Complete
    [Header("Complete Colors")]
    public Color BaseCompleteColor = Color.green;
    public Color BonusCompleteColor = Color.green;

    [Header("World DLC Colors")]
    public Color DLCBackgroundModifier = Color.clear;
    public Color DLCStarIconColor = Color.white;
}

[System.Serializable]
public class Palette_ReduceMotionAccessibility
{
    public Color FullColor = Color.white;
    public Color FadedColor = Color.white;
}

[System.Serializable]
public class Palette_SelectionMarker
{
    public Color SelectionColor = Color.yellow;
    public Color PlaceColor = Color.green;
    public Color RemoveColor = Color.red;
}

/// <summary>
/// Adds an entry to the editor's asset Create menu that makes new palette assets with this default
/// file name.
/// </summary>
[CreateAssetMenu(fileName = "pal_NewPalette", menuName = "TrainConnector/New World Palette", order = 4)]
public class WorldPalette : ScriptableObject
{
    [Header("Level Palette")]
    public Palette_LevelSelect LevelSelect;
    public Palette_SelectionMarker SelectionMarker;
    //the World
    [Header("World")]
    public Color[] FloorColors;

    public PostProcessProfile PostProcessProfile;
    //Rails
    [Header("Rails")]
    public Palette_ColorChannels RailDefaultChannels;
    public Palette_ColorChannels RailPlankIndestructibleChannels;
    //Objects(Car, Passenger, Locomotive and Station)
    [Header("Objects")]
    public Palette_ColorChannels CarChannels;
    public Palette_ColorChannels CarChannels2;
    public Palette_ColorChannels LocomotiveSteamChannels;
    public Palette_ColorChannels StationChannels;
    public Palette_ColorChannels StationChannels2;


    [Header("Reduce Motion Accessibility")]
    public Palette_ReduceMotionAccessibility ReduceMotionChannels;

    //Decoration
    [Header("Decoration")]
    public Palette_ColorChannels RiverColors;
    public Palette_ColorChannels PassengerChannels;

    /// <summary>
    /// Unity does not serialize Dictionary fields, so these variants are not saved with the asset.
    /// </summary>
    public Dictionary<ETileType, GameObject> PrefabVariants;

    public RiverSettings RiverSettings;

    //Conveniance function
    public Palette_ColorChannels GetColorChannelsFromInt(int id, ETileType type)
    {
        // A Tunnel id looks only in TunnelChannels. For example, id 2 needs at least 3 entries
        // there. A missing id does not fall back to ConnectableChannels.
        if (type == ETileType.Tunnel)
        {
            if (id >= 0 && id < TunnelChannels.Count)
                return TunnelChannels[id];
        }
        else if (id >= 0 && id < ConnectableChannels.Count)
            return ConnectableChannels[id];

        // A negative or out-of-range id gets a fresh default set, never null.
        return new Palette_ColorChannels();
    }

    [Header("Story Palette")]
    public Color StoryBGColor = Color.white;
    public Color ShadowColor = Color.black;
    public Color GridColor = Color.green;
    public Color CloudColor = Color.white;
    public Color OceanColor = Color.blue;
    public Color OceanWaveColor = Color.white;
    public Color CloudsOverlayColor = Color.white;
    public Color SwitchRailColor = Color.grey;

    [Tooltip("Color of Car label when car connected in wrong order")]
    public Color CarLabelErrorColor = Color.red;

    public Color HintColor = Color.white;

    public Palette_ColorChannels CarCrashVFXChannels = new Palette_ColorChannels(Color.gray);

    //Ex: TunnelChannels[ID]
    public List<Palette_ColorChannels> TunnelChannels = new List<Palette_ColorChannels>();
    //Ex: ConnectableChannels[ID]
    public List<Palette_ColorChannels> ConnectableChannels = new List<Palette_ColorChannels>();

    [Header("Decoration Generation")]
    public List<DecorationPass> DecorationPasses = new List<DecorationPass>();

    #region Debug
    [SerializeField, Range(0f, 2f)]
    private float m_CurrentR = 1f;
    #endregion
}
