/*
 * Hold the single app-wide instance that creates the game's subsystems and gives each scene's
 * manager its camera and lifetime. On first use it builds the platform, time, save, audio, input,
 * localization and vibration modules, then builds settings from the save and audio managers. Scene
 * managers register themselves. Each registration first makes sure initialization has run, shuts
 * down the manager it replaces, points input at the new camera, and only then initializes the new
 * manager. In development builds or the editor, an optional expo mode wipes the save and reloads
 * the first scene after five minutes without input.
 */
using UnityEngine;

using LanreTec;

public class AppManager : ASISingleton<AppManager>
{
    // ----------------------------------
    // MANAGERS
    // ----------------------------------
    public MenuManager Menu { get; private set; }
    public GameManager Game { get; private set; }
    public StoryManager Story { get; private set; }
    public CreditsManager Credits { get; private set; }
    public SaveManager Save { get; private set; }
    public SettingsManager Settings { get; private set; }
    public PlatformManager Platform { get; private set; }
    public InputManager Input { get; private set; }
    public AudioManager Audio { get; private set; }
    public TimeManager Time { get; private set; }
    public VibrationsManager Vibrations { get; private set; }

    // ----------------------------------
    // VARIABLES
    // ----------------------------------
    private float DEBUG_ExpoTimer;
    /// <summary>
    /// Idle time in seconds before expo mode resets the game: 300, five minutes.
    /// </summary>
    private const float DEBUG_EXPO_DELAY = 300f;
    private bool m_IsDebugUIOn;
    public bool IsDebugUIOn => m_IsDebugUIOn;
    
    // ----------------------------------
    // METHODS
    // ----------------------------------
    public void TurnOnDebug() {
        m_IsDebugUIOn = true;
    }
    
    // ----------------------------------------------------------------------
    private void OnDestroy()
    {
        // Uninitializing here releases the save manager and drops settings.
        TryUninitialize();
    }
    
    // ----------------------------------------------------------------------
    public void RegisterCredits( CreditsManager credits )
    {
        // TryInitialize runs first so that Input exists before SetMainCamera is called below.
        TryInitialize();
        
        // The old manager is shut down before it is replaced. Passing null shuts it down and
        // leaves the slot empty.
        if ( Credits != null )
        {
            Credits.Uninitialize();
        }
        
        Credits = credits;

        // register input to the correct camera before initializing the manager (initialize needs input manager!)
        if ( Credits != null )
        {
            Input.SetMainCamera( Credits.MainCamera );
            
            Credits.Initialize();
        }
    }
    
     public void RegisterStory( StoryManager story )
    {
        TryInitialize();
        
        if ( Story != null )
        {
            Story.Uninitialize();
        }
        
        Story = story;

        // register input to the correct camera before initializing the manager (initialize needs input manager!)
        if ( Story != null )
        {
            Input.SetMainCamera( Story.MainCamera );
            
            Story.Initialize();
        }
    }
    
    // ----------------------------------------------------------------------
    public void RegisterMenu( MenuManager menu )
    {
        TryInitialize();
        
        if ( Menu != null )
        {
            Menu.Uninitialize();
        }
        
        Menu = menu;

        // register input to the correct camera before initializing the manager (initialize needs input manager!)
        if ( Menu != null )
        {
            Input.SetMainCamera( Menu.MainCamera );
            
            Menu.Initialize();
        }
    }
    
    // ----------------------------------------------------------------------
    public void RegisterGame( GameManager game )
    {
        TryInitialize();
        
        if ( Game != null )
        {
            Game.Uninitialize();
        }
        
        Game = game;

        // register input to the correct camera before initializing the manager (initialize needs input manager!)
        if ( Game != null )
        {
            // The game's camera comes through its camera manager rather than a direct property.
            Input.SetMainCamera( Game.CameraMgr.MainCamera );
            
            Game.Initialize();
        }
    }
    
    // ----------------------------------------------------------------------
    protected override void HandleInitialization()
    {
        base.HandleInitialization();
        
        // Order matters here: settings is built last because its constructor takes the save and
        // audio managers.
        InitializePlatform();
        InitializeTime();
        InitializeSave();
        InitializeAudio();
        InitializeInput();
        InitializeLocalization();
        InitializeVibrations();
        
        InitializeSettings();
    }

    void Update()
    {
        DEBUG_UpdateExpoMode();
    }
    
    // --------------------------------------------------
    void DEBUG_UpdateExpoMode()
    {
        if (Platform.IsDevelopmentBuildOrEditor)
        {
            // Any held key or touch counts as activity and restarts the idle count, even while
            // expo mode is off.
            if ( UnityEngine.Input.anyKey || UnityEngine.Input.touchCount > 0 )
            {
                DEBUG_ResetExpoModeTimer();
            }
            else
            {
                if ( Settings != null && Settings.DEBUG_ExpoMode )
                {
                    // Unscaled time keeps the idle count running while the game is paused or
                    // slowed.
                    DEBUG_ExpoTimer += UnityEngine.Time.unscaledDeltaTime;
                    
                    if ( DEBUG_ExpoTimer > DEBUG_EXPO_DELAY )
                    {
                        // The save is cleared before scene 0 reloads, so the next session starts
                        // from a fresh game.
                        Save.ClearSaveData();
                        DEBUG_ExpoTimer = 0f;
                        UnityEngine.SceneManagement.SceneManager.LoadScene( 0 );
                    }
                }
            }
        }
    }

    // --------------------------------------------------
    public void DEBUG_ResetExpoModeTimer()
    {
        DEBUG_ExpoTimer = 0f;
    }

    // --------------------------------------------------
    public void DEBUG_ToggleExpoMode()
    {
        // Restarting the timer stops stale idle time from triggering a reset right after expo mode
        // is switched on.
        DEBUG_ResetExpoModeTimer();
        
        Settings.DEBUG_ExpoMode = !Settings.DEBUG_ExpoMode;
    }
    
    // ----------------------------------------------------------------------
    protected override void HandleUninitialization()
    {
        if ( Save != null )
        {
            // Only Save is uninitialized here; Settings is just dropped.
            Save.Uninitialize();
            Save = null;
        }

        if ( Settings != null )
        {
            Settings = null;
        }
        
        base.HandleUninitialization();
    }

    // ----------------------------------------------------------------------
    private void InitializePlatform()
    {
        // Each initializer creates its module only when it is absent, so repeated initialization
        // doesn't make duplicates.
        if ( Platform == null )
        {
            Platform = CreateChildModule<PlatformManager>();
        }
    }
    
    private void InitializeTime()
    {
        if ( Time == null )
        {
            Time = CreateChildModule<TimeManager>();
        }
    }
    
    private void InitializeAudio()
    {
        if ( Audio == null )
        {
            Audio = CreateChildModule<AudioManager>();
        }
    }

    private void InitializeInput()
    {
        if ( Input == null )
        {
            Input = CreateChildModule<InputManager>();
        }
    }
    
    private void InitializeSave()
    {
        if ( Save == null )
        {
            Save = new SaveManager();
        }
    }

    private void InitializeSettings()
    {
        if ( Settings == null )
        {
            Settings = new SettingsManager( Save, Audio );
        }
    }

    private void InitializeVibrations()
    {
        if ( Vibrations == null )
        {
            Vibrations = CreateChildModule<VibrationsManager>();
        }
    }
    
    private void InitializeLocalization()
    {
        // Localization data is read from a fixed asset path and is not stored on this manager.
        LocalizationManager.Read("Assets/Resources/Localization");
    }
}
