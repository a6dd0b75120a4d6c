/*
 * Maps game events to named audio entries and plays them through the ClockStone AudioController.
 * Initialization creates the controller from a Resources prefab when none exists, then starts a
 * theme chosen from the save state. Each Play method turns an enum value, index or flag into a
 * string audio ID, and unknown enum values fall back to a default ID. The car or trolley riding
 * loop is kept in a field so the pitch methods can change it for fast-forward and slow motion
 * until StopCarRidingSFX clears it. The volume methods scale an integer setting by 0.1 before
 * applying it to a whole category.
 */
using ClockStone;
using UnityEngine;

public class AudioManager : LanreTec.AModule
{
    /// <summary>
    /// Loaded with Resources.Load, so the prefab has to sit at this relative path under a Resources
    /// folder.
    /// </summary>
    private const string AUDIO_CONTROLLER_PATH = "Audio/AudioController";
    /// <summary>
    /// Category names handed to SetCategoryVolume; the volume methods only reach audio filed under
    /// categories with exactly these names.
    /// </summary>
    private const string MUSIC_CATEGORY = "Themes";
    private const string SFX_CATEGORY = "SFX";

    /// <summary>
    /// Theme IDs selected by PlayTheme: index 0 is the menu theme and indices 1 to 12 are the world
    /// themes.
    /// </summary>
    private const string THEME_MENU = "ThemeMenu";
    private const string THEME_WORLD_1 = "ThemeWorld1";
    private const string THEME_WORLD_2 = "ThemeWorld2";
    private const string THEME_WORLD_3 = "ThemeWorld3";
    private const string THEME_WORLD_4 = "ThemeWorld4";
    private const string THEME_WORLD_5 = "ThemeWorld5";
    private const string THEME_WORLD_6 = "ThemeWorld6";
    private const string THEME_WORLD_7 = "ThemeWorld7";
    private const string THEME_WORLD_8 = "ThemeWorld8";
    private const string THEME_WORLD_9 = "ThemeWorld9";
    private const string THEME_WORLD_10 = "ThemeWorld10";
    private const string THEME_WORLD_11 = "ThemeWorld11";
    private const string THEME_WORLD_12 = "ThemeWorld12";

    /// <summary>
    /// Audio IDs returned by the switch in PlayUISFX, one per EUISFX case.
    /// </summary>
    private const string UI_REGULAR_BUTTON = "RegularButton";
    private const string UI_UNDO_BUTTON = "UndoButton";
    private const string UI_CLEAR_BUTTON = "ClearButton";
    private const string UI_PLAY_BUTTON = "PlayButton";
    private const string UI_FAST_FORWARD_BUTTON = "FastForwardButton";
    private const string UI_SLOW_MOTION_BUTTON = "SlowMotionButton";
    private const string UI_CANCEL_BUTTON = "CancelButton";
    private const string UI_BUILD_SYSTEM_SWITCH_BUILD = "BuildSystemSwitchBuild";
    private const string UI_BUILD_SYSTEM_SWITCH_DESTROY = "BuildSystemSwitchDestroy";
    private const string UI_BUILD_SYSTEM_SEMAPHORE = "BuildSystemSemaphoreButton";
    private const string UI_FAST_FORWARD_CANCEL_BUTTON = "FastForwardCancelButton";
    private const string UI_SLOW_MOTION_CANCEL_BUTTON = "SlowMotionCancelButton";
    private const string UI_GRID_MOVE = "GridMove";

    /// <summary>
    /// Audio IDs returned by the switch in PlayMenuUISFX.
    /// </summary>
    private const string MENU_UI_LEVEL_SELECT_BUTTON = "LevelSelectButton";
    private const string MENU_UI_REGULAR_BUTTON = "RegularMenuButton";
    private const string MENU_UI_LOCKED_LEVEL_BUTTON = "LockedLevelButton";
    private const string MENU_UI_WORLD_SELECT = "WorldSelect";
    private const string MENU_UI_LEVEL_SELECT_MOVE = "LevelSelectMove";
    private const string MENU_UI_LEVEL_SELECT_COMPLETE = "LevelSelectComplete";
    private const string MENU_UI_INACTIVE_BUTTON = "InactiveButton";
    private const string MENU_UI_OUT_OF_BOUNDS_WORLD = "OutOfBoundsWorld";

    /// <summary>
    /// Audio IDs returned by the switch in PlayLevelFlowSFX.
    /// </summary>
    private const string LF_LEVEL_ENTER = "LevelEnter";
    private const string LF_LEVEL_EXIT = "LevelExit";
    private const string LF_LEVEL_COMPLETE = "LevelComplete";
    private const string LF_LEVEL_FAIL = "LevelFail";

    /// <summary>
    /// Car variants, chosen by the ID-taking methods whenever ID is anything other than -1.
    /// </summary>
    private const string SFX_CAR_RIDING = "CarRiding";
    private const string SFX_CAR_DERAIL = "CarDerail";
    private const string SFX_CAR_CRASH = "CarCrash";

    /// <summary>
    /// Trolley variants, chosen when ID is -1; derail and crash both use the same trolley crash
    /// sound.
    /// </summary>
    private const string SFX_TROLLEY_RIDE = "TrolleyRiding";
    private const string SFX_TROLLEY_CRASH = "TrolleyCrash";

    private const string SFX_RAIL_BUILD = "RailBuild";
    private const string SFX_RAIL_DESTROY = "RailDestroy";
    private const string SFX_TRIPLE_BUILD = "TripleRailBuild";

    private const string SFX_SEMAPHORE_BUILD = "SemaphoreBuild";
    private const string SFX_SEMAPHORE_DESTROY = "SemaphoreDestroy";

    private const string SFX_TRIPLE_DIR_CHANGE = "TripleRailDirectionChange";
    private const string SFX_TRIPLE_DIR_CHANGE_BY_RAIL = "TripleRailDirectionChangeByRail";
    private const string SFX_SWITCH_RAIL_PASS = "SwitchRailPass";
    private const string SFX_COLORED_RAIL_DIR_CHANGE = "ColoredRailChange";
    private const string SFX_RAIL_BUTTON_PASS = "RailButtonPass";

    private const string SFX_BARRIER_OPEN = "BarrierOpen";
    private const string SFX_BARRIER_CLOSE = "BarrierClose";
    private const string SFX_BARRIER_FAIL_CLOSE = "BarrierFailClose";
    private const string SFX_SEMAPHORE_OPEN = "SemaphoreOpen";

    private const string SFX_TUNNEL_ENTER = "TunnelEnter";
    private const string SFX_TUNNEL_EXIT = "TunnelExit";
    private const string SFX_TUNNEL_CRASH = "TunnelCrash";

    private const string SFX_LOCOMOTIVE_CONNECT_CORRECT = "LocomotiveConnectCorrect";
    private const string SFX_LOCOMOTIVE_CONNECT_WRONG = "LocomotiveConnectWrong";

    private const string SFX_STATIONS_ARRIVE = "Arrive";
    private const string SFX_STATIONS_DEPARTURE = "Departure";
    private const string SFX_STATIONS_GET_ON = "GetOn";

    private const string STORY_CARD_SWIPE = "StoryCardSwipe";
    private const string STORY_EXIT = "StoryExit";
    private const string STORY_PETTING = "Petting";

    /// <summary>
    /// Pitches applied to the stored riding loop: 0.7 for slow motion, 1 for normal speed and 1.85
    /// for fast-forward.
    /// </summary>
    private float m_SlowedDownCarPitch = 0.7f;
    private float m_NormalCarPitch = 1f;
    private float m_SpedUpCarPitch = 1.85f;
    /// <summary>
    /// Object returned by the last PlayCarRidingSFX call; null before any ride starts and after a
    /// stop succeeds, which the pitch methods check before use.
    /// </summary>
    private AudioObject m_CarRidingAudioObject;

    /// <summary>
    /// Creates the controller only when no instance exists, so a controller that is already present
    /// is reused instead of duplicated before any music is requested.
    /// </summary>
    protected override void HandleInitialization()
    {
        if (!AudioController.DoesInstanceExist())
        {
            GameObject audioControllerPrefab = Resources.Load<GameObject>(AUDIO_CONTROLLER_PATH);
            Instantiate(audioControllerPrefab);
        }

        // When save is null the else branch plays the menu theme; only an existing save for which
        // IsSaveEmpty(false) is true starts the world 1 theme instead.
        var save = LanreTec.ASISingleton<AppManager>.Instance.Save;

        if (save != null && save.IsSaveEmpty(false))
            this.PlayTheme(1);
        else
            this.PlayTheme(0);
    }

    /// <summary>
    /// Nothing to release here; the controller and any playing audio are left as they are.
    /// </summary>
    protected override void HandleUninitialization()
    {
        return;
    }

    /// <summary>
    /// Indices outside 0 to 12, such as -1 or 13, fall back to the menu theme.
    /// </summary>
    public void PlayTheme(int index)
    {
        string theme;

        switch (index)
        {
            case 0: theme = THEME_MENU; break;
            case 1: theme = THEME_WORLD_1; break;
            case 2: theme = THEME_WORLD_2; break;
            case 3: theme = THEME_WORLD_3; break;
            case 4: theme = THEME_WORLD_4; break;
            case 5: theme = THEME_WORLD_5; break;
            case 6: theme = THEME_WORLD_6; break;
            case 7: theme = THEME_WORLD_7; break;
            case 8: theme = THEME_WORLD_8; break;
            case 9: theme = THEME_WORLD_9; break;
            case 10: theme = THEME_WORLD_10; break;
            case 11: theme = THEME_WORLD_11; break;
            case 12: theme = THEME_WORLD_12; break;
            default: theme = THEME_MENU; break;
        }

        // Music is started only when nothing plays or a different ID plays, so asking again for
        // the current theme leaves the track running instead of restarting it.
        AudioObject currentTheme = AudioController.GetCurrentMusic();
        if (currentTheme == null || currentTheme.audioID != theme)
        {
            AudioController.PlayMusic(theme, 1f, 0f, 0f);
        }
    }

    public void PlayGameMusicSFX()
    {
        return;
    }

    public void StopGameMusicSFX()
    {
        return;
    }

    /// <summary>
    /// Unlisted EUISFX values play the regular button sound; the AudioObject returned by Play is
    /// discarded, so these sounds cannot be adjusted later.
    /// </summary>
    public void PlayUISFX(EUISFX type)
    {
        string sfx;

        switch (type)
        {
            case EUISFX.RegularButton: sfx = UI_REGULAR_BUTTON; break;
            case EUISFX.UndoButton: sfx = UI_UNDO_BUTTON; break;
            case EUISFX.ClearButton: sfx = UI_CLEAR_BUTTON; break;
            case EUISFX.PlayButton: sfx = UI_PLAY_BUTTON; break;
            case EUISFX.FastForwardButton: sfx = UI_FAST_FORWARD_BUTTON; break;
            case EUISFX.SlowMotionButton: sfx = UI_SLOW_MOTION_BUTTON; break;
            case EUISFX.CancelButton: sfx = UI_CANCEL_BUTTON; break;
            case EUISFX.BuildSystemSwitchBuild: sfx = UI_BUILD_SYSTEM_SWITCH_BUILD; break;
            case EUISFX.BuildSystemSwitchDestroy: sfx = UI_BUILD_SYSTEM_SWITCH_DESTROY; break;
            case EUISFX.BuildSystemSemaphore: sfx = UI_BUILD_SYSTEM_SEMAPHORE; break;
            case EUISFX.FastForwardCancelButton: sfx = UI_FAST_FORWARD_CANCEL_BUTTON; break;
            case EUISFX.SlowMotionCancelButton: sfx = UI_SLOW_MOTION_CANCEL_BUTTON; break;
            case EUISFX.GridMove: sfx = UI_GRID_MOVE; break;
            default: sfx = UI_REGULAR_BUTTON; break;
        }

        AudioController.Play(sfx);
    }

    /// <summary>
    /// Unlisted EMenuUISFX values fall back to the regular menu button sound.
    /// </summary>
    public void PlayMenuUISFX(EMenuUISFX type)
    {
        string sfx;

        switch (type)
        {
            case EMenuUISFX.LevelSelectButton: sfx = MENU_UI_LEVEL_SELECT_BUTTON; break;
            case EMenuUISFX.RegularButton: sfx = MENU_UI_REGULAR_BUTTON; break;
            case EMenuUISFX.LockedLevelButton: sfx = MENU_UI_LOCKED_LEVEL_BUTTON; break;
            case EMenuUISFX.WorldSelect: sfx = MENU_UI_WORLD_SELECT; break;
            case EMenuUISFX.LevelSelectMove: sfx = MENU_UI_LEVEL_SELECT_MOVE; break;
            case EMenuUISFX.LevelSelectComplete: sfx = MENU_UI_LEVEL_SELECT_COMPLETE; break;
            case EMenuUISFX.InactiveButton: sfx = MENU_UI_INACTIVE_BUTTON; break;
            case EMenuUISFX.OutOfBoundsWorld: sfx = MENU_UI_OUT_OF_BOUNDS_WORLD; break;
            default: sfx = MENU_UI_REGULAR_BUTTON; break;
        }

        AudioController.Play(sfx);
    }

    /// <summary>
    /// Unlisted ELevelFlowSFX values fall back to the level enter sound.
    /// </summary>
    public void PlayLevelFlowSFX(ELevelFlowSFX type)
    {
        string sfx;

        switch (type)
        {
            case ELevelFlowSFX.LevelEnter: sfx = LF_LEVEL_ENTER; break;
            case ELevelFlowSFX.LevelExit: sfx = LF_LEVEL_EXIT; break;
            case ELevelFlowSFX.LevelComplete: sfx = LF_LEVEL_COMPLETE; break;
            case ELevelFlowSFX.LevelFail: sfx = LF_LEVEL_FAIL; break;
            default: sfx = LF_LEVEL_ENTER; break;
        }

        AudioController.Play(sfx);
    }

    /// <summary>
    /// An ID of -1 starts the trolley loop and any other value, including the default 0, starts the
    /// car loop; a second call overwrites the field, so pitch changes reach only the newest loop.
    /// </summary>
    public void PlayCarRidingSFX(int ID = 0)
    {
        m_CarRidingAudioObject = AudioController.Play(ID != -1 ? SFX_CAR_RIDING : SFX_TROLLEY_RIDE);
    }

    /// <summary>
    /// Both IDs are stopped because the field does not record which loop was started; the field is
    /// cleared if either Stop call returns true, and the zero argument means no fade-out.
    /// </summary>
    public void StopCarRidingSFX()
    {
        if (AudioController.Stop(SFX_CAR_RIDING, 0f))
        {
            m_CarRidingAudioObject = null;
        }
        if (AudioController.Stop(SFX_TROLLEY_RIDE, 0f))
        {
            m_CarRidingAudioObject = null;
        }
    }

    /// <summary>
    /// Does nothing when no riding loop is stored; the pitch stays at 1.85 until NormalCarSound or
    /// SlowMotionCarSound changes it.
    /// </summary>
    public void FastForwardCarSound()
    {
        if (m_CarRidingAudioObject != null)
        {
            m_CarRidingAudioObject.pitch = m_SpedUpCarPitch;
        }
    }

    /// <summary>
    /// Returns the stored loop to pitch 1, for example after fast-forward or slow motion ends.
    /// </summary>
    public void NormalCarSound()
    {
        if (m_CarRidingAudioObject != null)
        {
            m_CarRidingAudioObject.pitch = m_NormalCarPitch;
        }
    }

    /// <summary>
    /// Sets the stored loop to pitch 0.7; it is a no-op if StopCarRidingSFX has already cleared the
    /// field.
    /// </summary>
    public void SlowMotionCarSound()
    {
        if (m_CarRidingAudioObject != null)
        {
            m_CarRidingAudioObject.pitch = m_SlowedDownCarPitch;
        }
    }

    /// <summary>
    /// ID -1 plays the trolley crash sound; any other ID plays the car derail sound.
    /// </summary>
    public void PlayCarDerailSFX(int ID = 0)
    {
        AudioController.Play(ID != -1 ? SFX_CAR_DERAIL : SFX_TROLLEY_CRASH);
    }

    /// <summary>
    /// Same ID rule as PlayCarDerailSFX, so a trolley produces the same crash sound from either
    /// method.
    /// </summary>
    public void PlayCarCrashSFX(int ID = 0)
    {
        AudioController.Play(ID != -1 ? SFX_CAR_CRASH : SFX_TROLLEY_CRASH);
    }

    public void PlayRailBuildSFX()
    {
        AudioController.Play(SFX_RAIL_BUILD);
    }

    public void PlayRailDestroySFX()
    {
        AudioController.Play(SFX_RAIL_DESTROY);
    }

    public void PlayTripleRailBuildSFX()
    {
        AudioController.Play(SFX_TRIPLE_BUILD);
    }

    public void PlaySemaphoreBuildSFX()
    {
        AudioController.Play(SFX_SEMAPHORE_BUILD);
    }

    public void PlaySemaphoreDestroySFX()
    {
        AudioController.Play(SFX_SEMAPHORE_DESTROY);
    }

    /// <summary>
    /// True, the default, plays the player-triggered direction change; false plays the variant used
    /// when a rail triggers the change.
    /// </summary>
    public void PlayTripleRailDirChangeSFX(bool playerInput = true)
    {
        AudioController.Play(playerInput ? SFX_TRIPLE_DIR_CHANGE : SFX_TRIPLE_DIR_CHANGE_BY_RAIL);
    }

    public void PlaySwitchRailPassSFX()
    {
        AudioController.Play(SFX_SWITCH_RAIL_PASS);
    }

    public void PlayColoredRailDirChange()
    {
        AudioController.Play(SFX_COLORED_RAIL_DIR_CHANGE);
    }

    public void PlayButtonRailPassSFX()
    {
        AudioController.Play(SFX_RAIL_BUTTON_PASS);
    }

    /// <summary>
    /// True, the default, plays the opening sound; false plays the regular closing sound, while the
    /// failed close has its own method.
    /// </summary>
    public void PlayBarrierSFX(bool open = true)
    {
        AudioController.Play(open ? SFX_BARRIER_OPEN : SFX_BARRIER_CLOSE);
    }

    public void PlaySemaphoreOpen()
    {
        AudioController.Play(SFX_SEMAPHORE_OPEN);
    }

    public void PlayBarrierFailCloseSFX()
    {
        AudioController.Play(SFX_BARRIER_FAIL_CLOSE);
    }

    public void PlayTunnelEnterSFX()
    {
        AudioController.Play(SFX_TUNNEL_ENTER);
    }

    public void PlayTunnelExitSFX()
    {
        AudioController.Play(SFX_TUNNEL_EXIT);
    }

    public void PlayTunnelCrashSFX()
    {
        AudioController.Play(SFX_TUNNEL_CRASH);
    }

    public void PlayLocomotiveConnectCorrectSFX()
    {
        AudioController.Play(SFX_LOCOMOTIVE_CONNECT_CORRECT);
    }

    public void PlayLocomotiveConnectWrongSFX()
    {
        AudioController.Play(SFX_LOCOMOTIVE_CONNECT_WRONG);
    }

    public void PlayStationArrival()
    {
        AudioController.Play(SFX_STATIONS_ARRIVE);
    }

    public void PlayStationDeparture()
    {
        AudioController.Play(SFX_STATIONS_DEPARTURE);
    }

    public void PlayStationGetOn()
    {
        AudioController.Play(SFX_STATIONS_GET_ON);
    }

    /// <summary>
    /// Also fires the button-click vibration through the AppManager singleton, so swiping a card
    /// gives both sound and vibration.
    /// </summary>
    public void PlayStoryCardSwipe()
    {
        AudioController.Play(STORY_CARD_SWIPE);
        LanreTec.ASISingleton<AppManager>.Instance.Vibrations.ButtonClickVibration();
    }

    /// <summary>
    /// Pairs the exit sound with the same button-click vibration as the card swipe.
    /// </summary>
    public void PlayStoryExit()
    {
        AudioController.Play(STORY_EXIT);
        LanreTec.ASISingleton<AppManager>.Instance.Vibrations.ButtonClickVibration();
    }

    public void PlayStoryPetting()
    {
        AudioController.Play(STORY_PETTING);
    }

    /// <summary>
    /// Stops by audio ID and ignores the result, since no object for the petting sound is stored.
    /// </summary>
    public void StopStoryPetting()
    {
        AudioController.Stop(STORY_PETTING);
    }

    /// <summary>
    /// The setting is multiplied by 0.1 before InverseTransformVolume converts it, so 10 becomes
    /// 1.0 and 5 becomes 0.5 as the Themes category volume.
    /// </summary>
    public void UpdateMusicVolume(int value)
    {
        AudioController.SetCategoryVolume(MUSIC_CATEGORY, AudioObject.InverseTransformVolume(value * 0.1f));

        // If no music is playing and the new value is above zero, the menu theme starts so the
        // change can be heard.
        if (AudioController.GetCurrentMusic() == null && value > 0)
        {
            this.PlayTheme(0);
        }
    }

    /// <summary>
    /// Same 0.1 scaling for the SFX category; unlike the music version it starts nothing.
    /// </summary>
    public void UpdateSFXVolume(int value)
    {
        AudioController.SetCategoryVolume(SFX_CATEGORY, AudioObject.InverseTransformVolume(value * 0.1f));
    }
}
