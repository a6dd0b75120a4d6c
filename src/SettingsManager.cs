/*
 * The player's settings, kept in the settings file through SaveManager. The constructor loads
 * every value and applies it: volumes to the audio manager, the language to LocalizationManager,
 * quality, V-sync and frame rate to the engine, resolution and window mode to the screen on a
 * desktop. Each setter saves its value and applies it at once, except resolution and window mode,
 * which wait for ApplyChanges and go back to the applied values on ResetVisuals.
 */
using System.Collections.Generic;
using LanreTec;
using UnityEngine;

/// <summary>
/// Holds two copies of resolution and window mode: the pending ones the settings panel edits, and
/// the applied ones that are saved and sent to the screen; every other value has one field.
/// </summary>
public class SettingsManager
{
    // ----------------------------------
    // KEYS
    // ----------------------------------
    private const string RESOLUTION_KEY = "settings_resolution";
    /// <summary>
    /// Each key names a value in the SaveManager.SETTINGS file; renaming one leaves the old saved
    /// value unread, so that setting falls back to its Load default.
    /// </summary>
    private const string WINDOW_MODE_KEY = "settings_window_mode";
    private const string QUALITY_KEY = "settings_quality";
    private const string VSYNC_KEY = "settings_vsync";
    private const string GAME_UI_SCALE_KEY = "settings_game_ui_scale";
    private const string MUSIC_VOLUME_KEY = "settings_music_volume";
    private const string SFX_VOLUME_KEY = "settings_sfx_volume";
    private const string LANGUAGE_KEY = "settings_language";
    private const string REDUCE_MOTION_KEY = "settings_reduce_motion";
    private const string COLOR_ACCESSIBILITY_KEY = "settings_color_accessibility";
    private const string FOCUS_MODE_KEY = "settings_focus_mode";
    private const string HINTS_KEY = "settings_hints";
    private const string BATTERY_SAVER_KEY = "settings_battery_saver";
    private const string GAME_REVIEWED_KEY = "settings_game_reviewed";
    private const string DEBUG_EXPO_MODE_KEY = "settings_debug_expo_mode";
    private const string DEBUG_UNLOCK_ALL_KEY = "settings_debug_unlock_all";

    /// <summary>
    /// Localization keys of the window modes, indexed by the FullScreenMode value.
    /// </summary>
    private static readonly string[] WINDOW_MODE_KEYS = { "window_mode_exclusive_fullscreen", "window_mode_fullscreen_window", "window_mode_maximized_window", "window_mode_windowed" };
    /// <summary>
    /// Localization keys of the quality levels, indexed by EQuality.
    /// </summary>
    private static readonly string[] QUALITY_KEYS = { "quality_low", "quality_medium", "quality_high" };

    /// <summary>
    /// UI scale in percent: x the minimum, y the maximum; the panel steps it by 10.
    /// </summary>
    public static Vector2Int GAME_UI_SCALE_RANGE = new Vector2Int(50, 150);
    /// <summary>
    /// The scale at which GetGameUIReferenceResolution returns exactly
    /// GAME_UI_REFERENCE_RESOLUTION, and the value used when nothing is saved.
    /// </summary>
    private const int DEFAULT_GAME_UI_SCALE = 100;
    private static readonly Vector2 GAME_UI_REFERENCE_RESOLUTION = new Vector2(1920f, 1080f);

    /// <summary>
    /// Also the volume both channels start at when nothing is saved.
    /// </summary>
    public const int MAX_VOLUME = 10;
    /// <summary>
    /// Frame-rate caps are used only off desktop; see ApplyFrameRate.
    /// </summary>
    private const int BATTERY_SAVER_FRAME_RATE = 30;
    private const int DEFAULT_FRAME_RATE = 60;

    // ----------------------------------
    // VARIABLES
    // ----------------------------------
    private readonly SaveManager m_Save;
    private readonly AudioManager m_Audio;

    /// <summary>
    /// m_Resolution and m_WindowMode are the pending choice, the m_Applied pair what was last
    /// applied and saved; ApplyChanges copies pending to applied, and ResetVisuals copies the other
    /// way.
    /// </summary>
    private string m_Resolution;
    private string m_AppliedResolution;
    private int m_WindowMode;
    private int m_AppliedWindowMode;
    private EQuality m_Quality;
    private int m_VSync;
    private int m_GameUIScale;
    private int m_MusicVolume;
    private int m_SFXVolume;
    private string m_Language;
    private bool m_IsReduceMotionOn;
    private bool m_IsColorAccessibilityOn;
    private bool m_FocusMode;
    private bool m_IsHintsOn;
    private bool m_BatterySaver;
    private bool m_HasGameBeenReviewed;
    private bool m_DEBUG_ExpoMode;
    private bool m_DEBUG_UnlockAll;

    /// <summary>
    /// Filled on the first read of AvailableResolutions and never rebuilt, so later changes to
    /// Screen.resolutions are not seen.
    /// </summary>
    private List<Resolution> m_AvailableResolutions;

    // ----------------------------------------------------------------------
    public SettingsManager(SaveManager save, AudioManager audio)
    {
        m_Save = save;
        m_Audio = audio;

        // Load must come first: Apply only pushes the fields that Load filled.
        Load();
        Apply();
    }

    // ----------------------------------
    // DISPLAY
    // ----------------------------------
    /// <summary>
    /// "WxH", e.g. "1920x1080"; kept until ApplyChanges.
    /// </summary>
    public string Resolution
    {
        get { return m_Resolution; }
        // Stores any string without checking or saving it; Str2Res turns a malformed one into 0x0,
        // which ApplyDisplay ignores.
        set { m_Resolution = value; }
    }

    public List<Resolution> AvailableResolutions
    {
        get
        {
            if (m_AvailableResolutions == null)
            {
                m_AvailableResolutions = new List<Resolution>();
                // Screen.resolutions can list one size several times, once per refresh rate; the
                // first entry of each width and height is kept, so the list holds each size once.
                foreach (Resolution t_resolution in Screen.resolutions)
                {
                    if (m_AvailableResolutions.FindIndex(r => r.width == t_resolution.width && r.height == t_resolution.height) < 0)
                    {
                        m_AvailableResolutions.Add(t_resolution);
                    }
                }
            }
            return m_AvailableResolutions;
        }
    }

    /// <summary>
    /// The matching entry of AvailableResolutions, so IndexOf finds it; a new one when none matches.
    /// </summary>
    public Resolution Str2Res(string text)
    {
        // '1920x1080' splits into 1920 and 1080; text with no 'x' or with more than one gives a
        // part count other than two and leaves both at 0, as does a part that TryParse rejects.
        string[] t_parts = string.IsNullOrEmpty(text) ? new string[0] : text.Split('x');
        int t_width = 0;
        int t_height = 0;
        if (t_parts.Length == 2)
        {
            int.TryParse(t_parts[0], out t_width);
            int.TryParse(t_parts[1], out t_height);
        }

        int t_index = AvailableResolutions.FindIndex(r => r.width == t_width && r.height == t_height);
        if (t_index >= 0)
        {
            return AvailableResolutions[t_index];
        }

        // Only width and height are set; for unparsable text both are 0.
        Resolution t_resolution = new Resolution();
        t_resolution.width = t_width;
        t_resolution.height = t_height;
        return t_resolution;
    }

    public string Res2Str(Resolution resolution)
    {
        // The inverse of Str2Res: 1280 by 720 gives '1280x720'.
        return resolution.width + "x" + resolution.height;
    }

    /// <summary>
    /// A FullScreenMode value, 0 to 3; kept until ApplyChanges.
    /// </summary>
    public int WindowMode
    {
        get { return m_WindowMode; }
        // Four keys give the range 0 to 3, the FullScreenMode values ExclusiveFullScreen to
        // Windowed; 7 becomes 3 and -1 becomes 0, so GetWindowModeKey can index WINDOW_MODE_KEYS
        // without a check.
        set { m_WindowMode = Mathf.Clamp(value, 0, WINDOW_MODE_KEYS.Length - 1); }
    }

    public string GetWindowModeKey()
    {
        return WINDOW_MODE_KEYS[m_WindowMode];
    }

    public EQuality Quality
    {
        get { return m_Quality; }
        set
        {
            m_Quality = value;
            // Saved as its int value, which also picks the engine's quality level by index, so
            // EQuality's order must match QUALITY_KEYS and the project's quality levels.
            m_Save.Save(QUALITY_KEY, (int)m_Quality, SaveManager.SETTINGS);
            QualitySettings.SetQualityLevel((int)m_Quality);
        }
    }

    public string GetQualityKey()
    {
        return QUALITY_KEYS[(int)m_Quality];
    }

    /// <summary>
    /// 0 off, 1 on.
    /// </summary>
    public int VSync
    {
        get { return m_VSync; }
        set
        {
            m_VSync = value;
            m_Save.Save(VSYNC_KEY, m_VSync, SaveManager.SETTINGS);
            // vSyncCount 0 leaves frames unsynced, and 1 waits for every vertical blank.
            QualitySettings.vSyncCount = m_VSync;
        }
    }

    /// <summary>
    /// UI scale in percent, within GAME_UI_SCALE_RANGE.
    /// </summary>
    public int GameUIScale
    {
        get { return m_GameUIScale; }
        set
        {
            // Out-of-range values are clamped before saving: 200 becomes 150 and 30 becomes 50.
            m_GameUIScale = Mathf.Clamp(value, GAME_UI_SCALE_RANGE.x, GAME_UI_SCALE_RANGE.y);
            m_Save.Save(GAME_UI_SCALE_KEY, m_GameUIScale, SaveManager.SETTINGS);
        }
    }

    public string GameUIScaleText => m_GameUIScale + "%";

    /// <summary>
    /// A larger UI scale gives a smaller reference resolution, so the canvas scaler draws the UI
    /// bigger: 100% gives 1920x1080, 150% gives 1280x720.
    /// </summary>
    public Vector2 GetGameUIReferenceResolution()
    {
        // The int constant divided by a float gives float division; at 120% the factor is 100 /
        // 120, giving 1600x900, and at 50% it is 2, giving 3840x2160.
        return GAME_UI_REFERENCE_RESOLUTION * (DEFAULT_GAME_UI_SCALE / (float)m_GameUIScale);
    }

    public void ApplyChanges()
    {
        // The applied pair must be set before ApplyDisplay, which reads only those fields.
        m_AppliedResolution = m_Resolution;
        m_AppliedWindowMode = m_WindowMode;
        m_Save.Save(RESOLUTION_KEY, m_AppliedResolution, SaveManager.SETTINGS);
        m_Save.Save(WINDOW_MODE_KEY, m_AppliedWindowMode, SaveManager.SETTINGS);

        ApplyDisplay();
    }

    /// <summary>
    /// Drops the resolution and window mode chosen but not applied.
    /// </summary>
    public void ResetVisuals()
    {
        // Nothing is saved, because the file already holds the applied values.
        m_Resolution = m_AppliedResolution;
        m_WindowMode = m_AppliedWindowMode;
    }

    // ----------------------------------
    // SOUND
    // ----------------------------------
    /// <summary>
    /// 0 to 10.
    /// </summary>
    public int MusicVolume
    {
        get { return m_MusicVolume; }
        set
        {
            // Clamped to 0 to MAX_VOLUME before saving and before the audio manager gets it: 12
            // becomes 10.
            m_MusicVolume = Mathf.Clamp(value, 0, MAX_VOLUME);
            m_Save.Save(MUSIC_VOLUME_KEY, m_MusicVolume, SaveManager.SETTINGS);
            m_Audio.UpdateMusicVolume(m_MusicVolume);
        }
    }

    /// <summary>
    /// 0 to 10.
    /// </summary>
    public int SFXVolume
    {
        get { return m_SFXVolume; }
        set
        {
            m_SFXVolume = Mathf.Clamp(value, 0, MAX_VOLUME);
            m_Save.Save(SFX_VOLUME_KEY, m_SFXVolume, SaveManager.SETTINGS);
            m_Audio.UpdateSFXVolume(m_SFXVolume);
        }
    }

    // ----------------------------------
    // LANGUAGE
    // ----------------------------------
    public string Language
    {
        get { return m_Language; }
        set
        {
            // The raw value is stored and saved; LocalizationManager maps null or empty to its
            // default and raises OnLanguageChanged only when its language actually changes.
            m_Language = value;
            m_Save.Save(LANGUAGE_KEY, m_Language, SaveManager.SETTINGS);
            LocalizationManager.Language = m_Language;
        }
    }

    // ----------------------------------
    // ACCESSIBILITY AND OTHER
    // ----------------------------------
    public bool IsReduceMotionOn
    {
        get { return m_IsReduceMotionOn; }
        // This flag and the ones below only store and save; nothing in this class acts on them
        // after the save.
        set { m_IsReduceMotionOn = value; m_Save.Save(REDUCE_MOTION_KEY, value, SaveManager.SETTINGS); }
    }

    public bool IsColorAccessibilityOn
    {
        get { return m_IsColorAccessibilityOn; }
        set { m_IsColorAccessibilityOn = value; m_Save.Save(COLOR_ACCESSIBILITY_KEY, value, SaveManager.SETTINGS); }
    }

    public bool FocusMode
    {
        get { return m_FocusMode; }
        set { m_FocusMode = value; m_Save.Save(FOCUS_MODE_KEY, value, SaveManager.SETTINGS); }
    }

    public bool IsHintsOn
    {
        get { return m_IsHintsOn; }
        set { m_IsHintsOn = value; m_Save.Save(HINTS_KEY, value, SaveManager.SETTINGS); }
    }

    public bool BatterySaver
    {
        get { return m_BatterySaver; }
        set
        {
            m_BatterySaver = value;
            m_Save.Save(BATTERY_SAVER_KEY, value, SaveManager.SETTINGS);
            // Re-applies the cap at once; on desktop this changes nothing.
            ApplyFrameRate();
        }
    }

    public bool HasGameBeenReviewed
    {
        get { return m_HasGameBeenReviewed; }
        set { m_HasGameBeenReviewed = value; m_Save.Save(GAME_REVIEWED_KEY, value, SaveManager.SETTINGS); }
    }

    public bool DEBUG_ExpoMode
    {
        get { return m_DEBUG_ExpoMode; }
        set { m_DEBUG_ExpoMode = value; m_Save.Save(DEBUG_EXPO_MODE_KEY, value, SaveManager.SETTINGS); }
    }

    public bool DEBUG_UnlockAll
    {
        get { return m_DEBUG_UnlockAll; }
        set { m_DEBUG_UnlockAll = value; m_Save.Save(DEBUG_UNLOCK_ALL_KEY, value, SaveManager.SETTINGS); }
    }

    // ----------------------------------------------------------------------
    private void Load()
    {
        // The resolution used when none is saved is the current screen size, written in Res2Str's
        // 'WxH' form.
        string t_screen = Screen.width + "x" + Screen.height;
        string t_systemLanguage = LocalizationCodes.GetCodeForLanguage(Application.systemLanguage);

        // Pending and applied start equal, so ResetVisuals right after construction changes
        // nothing.
        m_AppliedResolution = m_Resolution = m_Save.Load(RESOLUTION_KEY, t_screen, SaveManager.SETTINGS);
        // Saved ints are clamped so a stale or edited file cannot push an index past
        // WINDOW_MODE_KEYS or QUALITY_KEYS; the defaults are FullScreenWindow (1) and High.
        m_AppliedWindowMode = m_WindowMode = Mathf.Clamp(m_Save.Load(WINDOW_MODE_KEY, (int)FullScreenMode.FullScreenWindow, SaveManager.SETTINGS), 0, WINDOW_MODE_KEYS.Length - 1);
        m_Quality = (EQuality)Mathf.Clamp(m_Save.Load(QUALITY_KEY, (int)EQuality.High, SaveManager.SETTINGS), 0, QUALITY_KEYS.Length - 1);
        // V-sync defaults to 1, on.
        m_VSync = m_Save.Load(VSYNC_KEY, 1, SaveManager.SETTINGS);
        m_GameUIScale = Mathf.Clamp(m_Save.Load(GAME_UI_SCALE_KEY, DEFAULT_GAME_UI_SCALE, SaveManager.SETTINGS), GAME_UI_SCALE_RANGE.x, GAME_UI_SCALE_RANGE.y);
        m_MusicVolume = m_Save.Load(MUSIC_VOLUME_KEY, MAX_VOLUME, SaveManager.SETTINGS);
        m_SFXVolume = m_Save.Load(SFX_VOLUME_KEY, MAX_VOLUME, SaveManager.SETTINGS);
        // The system language's code is the default when no language is saved.
        m_Language = m_Save.Load(LANGUAGE_KEY, t_systemLanguage, SaveManager.SETTINGS);
        m_IsReduceMotionOn = m_Save.Load(REDUCE_MOTION_KEY, false, SaveManager.SETTINGS);
        m_IsColorAccessibilityOn = m_Save.Load(COLOR_ACCESSIBILITY_KEY, false, SaveManager.SETTINGS);
        m_FocusMode = m_Save.Load(FOCUS_MODE_KEY, false, SaveManager.SETTINGS);
        m_IsHintsOn = m_Save.Load(HINTS_KEY, true, SaveManager.SETTINGS);
        m_BatterySaver = m_Save.Load(BATTERY_SAVER_KEY, false, SaveManager.SETTINGS);
        m_HasGameBeenReviewed = m_Save.Load(GAME_REVIEWED_KEY, false, SaveManager.SETTINGS);
        m_DEBUG_ExpoMode = m_Save.Load(DEBUG_EXPO_MODE_KEY, false, SaveManager.SETTINGS);
        m_DEBUG_UnlockAll = m_Save.Load(DEBUG_UNLOCK_ALL_KEY, false, SaveManager.SETTINGS);
    }

    private void Apply()
    {
        // Audio is skipped when no AudioManager was passed in.
        if (m_Audio != null)
        {
            m_Audio.UpdateMusicVolume(m_MusicVolume);
            m_Audio.UpdateSFXVolume(m_SFXVolume);
        }

        LocalizationManager.Language = m_Language;

        // The quality level is set before vSyncCount because each engine quality level carries its
        // own V-sync setting; the other order would let the level overwrite the saved V-sync.
        QualitySettings.SetQualityLevel((int)m_Quality);
        QualitySettings.vSyncCount = m_VSync;
        ApplyFrameRate();
        ApplyDisplay();
    }

    private void ApplyDisplay()
    {
        // Resolution and window mode are only applied on desktop; on other platforms the screen is
        // left as the platform sets it.
        if (IsDesktop())
        {
            Resolution t_resolution = Str2Res(m_AppliedResolution);
            // A 0 by 0 result from Str2Res, from missing or malformed text, skips the call.
            if (t_resolution.width > 0 && t_resolution.height > 0)
            {
                // The stored int casts straight to FullScreenMode, and the clamp keeps it within
                // that enum's four values.
                Screen.SetResolution(t_resolution.width, t_resolution.height, (FullScreenMode)m_AppliedWindowMode);
            }
        }
    }

    private void ApplyFrameRate()
    {
        if (!IsDesktop())
        {
            // Off desktop the cap is 30 with battery saver on and 60 otherwise; this method never
            // sets the frame rate on desktop.
            Application.targetFrameRate = m_BatterySaver ? BATTERY_SAVER_FRAME_RATE : DEFAULT_FRAME_RATE;
        }
    }

    private bool IsDesktop()
    {
        PlatformManager t_platform = ASISingleton<AppManager>.Instance.Platform;
        // Without a PlatformManager the build counts as desktop.
        return t_platform == null || t_platform.IsDesktop;
    }
}
