/*
 * Rail tile that, when its special action fires, toggles every button-attachable object sharing
 * its group ID. The attached list is rebuilt from the level on initialization, after load and
 * after forced rail data, and emptied on uninitialization. The button is placed to suit straight
 * or corner rails, and the press effects are tinted with the group color.
 */
using System.Collections.Generic;
using LanreTec;
using UnityEngine;

/// <summary>
/// Pressure Plate Tile - Toggles all attached objects sharing its group ID
/// </summary>
public class PressurePlateTile : ARailTile
{
    [SerializeField]
    private List<IButtonAttachable> m_AttachedObjects = new List<IButtonAttachable>();
    [SerializeField]
    protected MeshRenderer m_PlateRenderer;
    [SerializeField]
    protected MeshRenderer m_PlateBaseRenderer;

    [SerializeField]
    private Transform m_ButtonParent;

    [SerializeField]
    private Transform m_CornerRailPlateTransform;
    [SerializeField]
    private Transform m_StraightRailPlateTransform;
    [Space]
    [SerializeField]
    private ParticleSystem m_ButtonPressVFX;
    [SerializeField]
    private ParticleSystemRenderer m_ButtonPressVFXRenderer;

    [SerializeField]
    private ParticleSystem m_ButtonPressSquareVFX;
    [SerializeField]
    private ParticleSystemRenderer m_ButtonPressSquareVFXRenderer;

    protected override void HandleInitialization(WorldPalette palette, TileList tileList, bool playerTile = false, Level level = null)
    {
        base.HandleInitialization(palette,tileList) ;


        UpdateConnections();
        UpdatePlateTransform();


        if (Application.isPlaying && palette != null)
        {
            // This runs only in play mode with a palette. Each effect renderer gets a copied
            // material, so the group's R channel tints this plate's effects alone.
            Palette_ColorChannels c = palette.GetColorChannelsFromInt(Data.GroupID,Data.Type);
            if(m_ButtonPressVFXRenderer!=null){
                m_ButtonPressVFXRenderer.material = new Material(m_ButtonPressVFXRenderer.material);
                m_ButtonPressVFXRenderer.material.color = c.RChannel;
            }
            if (m_ButtonPressSquareVFXRenderer != null)
            {
                m_ButtonPressSquareVFXRenderer.material = new Material(m_ButtonPressSquareVFXRenderer.material);
                m_ButtonPressSquareVFXRenderer.material.color = c.RChannel;
            }
        }
    }

    public void UpdatePlateTransform()
    {
        // Only Straight and Corner have a plate position; other variants leave the button where it
        // is.
        if (Data.RailVariant == ERailVariant.Straight)
        {
            m_ButtonParent.localPosition = m_StraightRailPlateTransform.localPosition;
            m_ButtonParent.localRotation = m_StraightRailPlateTransform.localRotation;
        }
        else if(Data.RailVariant == ERailVariant.Corner)
        {
            m_ButtonParent.localPosition = m_CornerRailPlateTransform.localPosition;
            m_ButtonParent.localRotation = m_CornerRailPlateTransform.localRotation;
        }

    }

    protected override void HandleInitializeAfterLoad()
    {
        base.HandleInitializeAfterLoad();
        UpdateConnections();
    }
    protected override void HandleUninitialization(bool playerTile = false)
    {
        // The list is emptied first, so a press after this toggles nothing until UpdateConnections
        // runs again.
        m_AttachedObjects.Clear();
        base.HandleUninitialization();
    }

    protected override void HandleUpdatePairings(Palette_ColorChannels c)
    {
        base.HandleUpdatePairings(c);
        // Reading material gives an instance, and that one colored material is then shared by the
        // plate and its base.
        Material mat = m_PlateRenderer.material;
        c.SetMaterialData(mat);
        m_PlateRenderer.material = mat;
        m_PlateBaseRenderer.material = mat;

    }
    protected override void HandleRailDataForced()
    {
        base.HandleRailDataForced();
        UpdateConnections();
    }

    public override void HandleSpecialActions()
    {
        base.HandleSpecialActions();
        // Each press toggles every attached object once; an empty list makes the press toggle
        // nothing, while the vibration and effect still play.
        ToggleObjects();
        ASISingleton<AppManager>.Instance.Vibrations.PressurePlateVibration();

        if (m_ButtonPressVFX != null)
        {
            // Stopping first restarts the effect even if it is still playing from an earlier
            // press.
            m_ButtonPressVFX.Stop();
            m_ButtonPressVFX.Play();
        }
    }

    /// <summary>
    /// Iterates through attached objects and triggers the action
    /// </summary>
    private void ToggleObjects()
    {
        for (int i = 0; i < m_AttachedObjects.Count; i++)
        {
            m_AttachedObjects[i].HandleToggle();
        }
    }

    /// <summary>
    /// Updates the Attached Objects list on reading new data
    /// </summary>
    protected void UpdateConnections()
    {
        m_AttachedObjects.Clear();
        List<IButtonAttachable> attachables = Level.GetButtonAttachables();
        foreach (IButtonAttachable bt in attachables)
        {
            // Each object decides whether it matches: a plate barrier needs only an equal group
            // ID, while a normal rail must also be Triple and have a non-negative ID.
            if (bt.CanBeAttached(Data.GroupID))
            {
                AddButtonAttachable(bt);
            }
        }
    }


    /// <summary>
    /// Add obj to the list
    /// </summary>
    /// <param name="bt"></param>
    public void AddButtonAttachable(IButtonAttachable bt)
    {
        // The Contains check keeps one press from toggling the same object twice.
        if (!m_AttachedObjects.Contains(bt))
        {
            m_AttachedObjects.Add(bt);
        }
    }

}
