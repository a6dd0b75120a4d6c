/*
 * Tells the code which platform the app runs on, from the engine's platform values, and holds the
 * achievement manager that reports to the platform's achievement service.
 */
using LanreTec;
using UnityEngine;

public class PlatformManager : AModule
{
    /// <summary>
    /// Debug flag that hides the input glyphs for trailer capture; only honoured in development
    /// builds and the editor.
    /// </summary>
    [SerializeField] private bool m_TrailerMode = false;

    public AchievementManager AchievementManager { get; private set; }

    public bool IsMobile => Application.isMobilePlatform;
    public bool IsDesktop => !IsMobile;
    /// <summary>
    /// A Linux player running under Steam; the Steam API is absent here, so never true.
    /// </summary>
    public bool IsSteamDeck => Application.platform == RuntimePlatform.LinuxPlayer && SteamManager.Initialized;
    public bool IsEditorOrNotMobile => Application.isEditor || !IsMobile;
    public bool IsDevelopmentBuildOrEditor => Debug.isDebugBuild || Application.isEditor;
    public bool IsTrailerMode => m_TrailerMode && IsDevelopmentBuildOrEditor;

    // ----------------------------------------------------------------------
    protected override void HandleInitialization()
    {
        if (AchievementManager == null)
        {
            AchievementManager = new AchievementManager();
        }
    }
}
