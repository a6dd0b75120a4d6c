/*
 * Links a tunnel tile to one other tunnel with the same GroupID and returns the enter, exit or
 * start action for cars that use it. It also tints its renderer from the world palette, and plays
 * crash sound and particles when a level ends in failure while a car is on the tile. After load it
 * pairs itself and subscribes to the level-finished and cancel events. HandleTunnelCrash unbinds
 * itself the first time it runs, and a cancel request binds it again and clears the particles.
 */
using LanreTec;
using UnityEngine;

// This tile type is a tunnel that connects to another tunnel.
public class TunnelTile : ARailTile
{
    public TunnelTile Pair { get; private set; }
    public bool TunnelLocked { get; private set; }
    public bool TunnelCrashed { get; private set; }

    /// <summary>
    /// Holds this tile's event subscriptions, so the crash handler can be removed and added again
    /// independently of other tiles.
    /// </summary>
    private readonly AEventBinder m_Binder = new AEventBinder();

    [SerializeField] private MeshRenderer                 m_TunnelRenderer;
    [SerializeField] private ParticleSystem               m_TunnelCrashParticle;
    [SerializeField] private ParticleSystemRenderer       m_TunnelCrashParticlesRenderer;

    #region Initialization

    protected override void HandleInitializeAfterLoad ()
    {
        base.HandleInitializeAfterLoad();
        UpdateTunnelConnection();

        // OnLevelFinished passes a bool that HandleTunnelCrash reads as isComplete, where false
        // means the level failed.
        m_Binder.Bind<bool>(AppManager.Instance.Game.ActionManager.OnLevelFinished, HandleTunnelCrash );
        m_Binder.Bind(AppManager.Instance.Game.Flow.PlayState.forceCancelState.OnCancelRequested, HandleCancelRequested);
    }

    #endregion

    protected override void HandleInitialization (WorldPalette palette, TileList tileList, bool playerTile = false, Level level = default )
    {
        base.HandleInitialization(palette, tileList, playerTile, level);
    
        // Copies the shared material so the palette channels change only this tile's crash
        // particles, not every renderer using the same asset.
        var crashParticleMaterial = new Material(m_TunnelCrashParticlesRenderer.sharedMaterial);
        palette.CarCrashVFXChannels.SetMaterialData(crashParticleMaterial);
        m_TunnelCrashParticlesRenderer.material = crashParticleMaterial;
    }

    // Logic for interacting with this tile type. 
    public override AAction HandleCarAction(Car car, bool exiting)
    {
        // Handle leaving the tunnel.
        if (exiting)
        {
            AppManager.Instance.Audio.PlayTunnelExitSFX();
            // A car that is still starting gets TunnelStartAction instead of the normal exit
            // action, after the same exit sound.
            if(car.IsStarting)
            {
                return new TunnelStartAction(car, this);
            }
            return new TunnelExitAction(car, this);
        }

        // Handle entering the tunnel.
        AppManager.Instance.Audio.PlayTunnelEnterSFX();
        // Pair is the destination tunnel found by UpdateTunnelConnection.
        return new TunnelEnterAction(car, this, Pair);
    }

    /// <summary>
    /// Clears both flags and any leftover crash particles.
    /// </summary>
    public override void SetInitialState() 
    {
        SetTunnelLocked(false);
        SetTunnelCrashed(false);
        HideCrashParticles();
    }

    // Set up this tile and its connection to another tile.
    public void SetTunnelPair(TunnelTile t)
    {
        Pair = t;
    }

    public void SetTunnelLocked(bool set)
    {
        TunnelLocked = set;
    }

    public void SetTunnelCrashed(bool set)
    {
        TunnelCrashed = set;
    }

    #region Visual Updates

    // The tunnel entrance colors itself based on the color of the tunnel its connected to.
    public override void UpdatePairings(WorldPalette palette = null)
    {
        // Without a palette, default-constructed channels are applied.
        var channels = new Palette_ColorChannels();
        if(palette != null)
        {
            channels       = palette.GetColorChannelsFromInt(Data.GroupID, Data.Type);
        }

        HandleUpdatePairings(channels);
    }

    protected override void HandleUpdatePairings(Palette_ColorChannels c)
    {
        base.HandleUpdatePairings(c);
        
        // Per-tile material copy, for the same reason as the crash particle material.
        var tunnelMaterial = m_TunnelRenderer.material;
        c.SetMaterialData(tunnelMaterial);
        m_TunnelRenderer.material = tunnelMaterial;
    }

    protected override ETileDir GetStraightDir() { return DirHelper.GetDirFromRotation(Data.Rotation); }

    protected override void HandleRailDataForced()
    {
        base.HandleRailDataForced();
        // Pairing runs again after forced rail data, but it only changes anything while Pair is
        // still null.
        UpdateTunnelConnection();
    }

    #endregion

    // The tunnel grabs a reference to the other tunnel role when positioned.
    // This means at least two tunnels must be used in a level.
    private void UpdateTunnelConnection()
    {
        // Pairing is mutual and takes the first unpaired tunnel with the same GroupID. For
        // example, with tunnels A, B and C all in group 1, A and B pair with each other and C
        // stays unpaired, because both tiles' Pair checks then fail.
        if(Pair == null)
        {
            var list = Level.GetTilesOfType<TunnelTile>();
            for(var i = 0; i < list.Count; i++)
            {
                var t = list[i];
                if(t != null && t != this && Pair == null && t.Pair == null && Data.GroupID == t.Data.GroupID)
                // Check if the tiles have the same group id to determine which pair this tunnel connects to
                {
                    SetTunnelPair(t);
                    t.SetTunnelPair(this);
                }
            }
        }
    }

    #region Tunnel Crash State

    public void HandleTunnelCrash(bool isComplete)
    {
        // Unbinding first makes the effect fire at most once until HandleCancelRequested binds it
        // again.
        m_Binder.Unbind<bool>(AppManager.Instance.Game.ActionManager.OnLevelFinished, HandleTunnelCrash );

        // Only a failed level with a car on this tile plays the crash.
        if(!isComplete && CurrentCar != null)
        {
            AppManager.Instance.Audio.PlayTunnelCrashSFX();
            if(m_TunnelCrashParticle != null)
            {
                m_TunnelCrashParticle.Play();
            }
        }
    }

    private void HandleCancelRequested()
    {
        // Re-arms the crash handler that an earlier level finish removed.
        m_Binder.Bind<bool>(AppManager.Instance.Game.ActionManager.OnLevelFinished, HandleTunnelCrash );
        HideCrashParticles();
    }

    private void HideCrashParticles()
    {      
        if(m_TunnelCrashParticle != null)
        {
            m_TunnelCrashParticle.Stop();
            m_TunnelCrashParticle.Clear();
        }
    }

    #endregion
}
