// The menu's social buttons and settings (issue 9, jobs 9-16), run through the start's own scene
// building and the settings UI: clicks on the named UI objects as the start's script gives them, or
// Rewired actions for keyboard and gamepad.
using System.Reflection;
using ClockStone;
using Rewired;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static TestApp;

/// <summary>
/// Shares the "Host" collection, so these tests run one at a time with the other job tests over the
/// static App and Host.
/// </summary>
[Collection("Host")]
public class SettingsJobTests
{
    // Rewired actions of the menu (RewiredConsts.Action).
    private const int SELECT = 17, OPTIONS = 19, CONFIRM = 20, CANCEL = 21, TAB_PREV = 28, TAB_NEXT = 29, DOWN = 31, LEFT = 32;

    // ----------------------------------------------------------------------
    private static SettingsForm Form => App.Menu.UIMgr.SettingsForm;

    /// <summary>A save that opens the menu: the first level completed, with its input (and world 2's first level, for the review button).</summary>
    private static string MenuSave(bool world2 = false)
    {
        string dir = NewSaveDir();
        Boot(dir);
        LevelData first = App.Game.LevelMgr.LevelSelectData.Worlds[0].FirstLevel;
        App.Save.SetLevelCompleted(first);
        App.Save.SaveUserInput(first, first.LevelSolution);
        if (world2)
        {
            App.Save.SetLevelCompleted(App.Game.LevelMgr.LevelSelectData.Worlds[1].FirstLevel);
        }
        // The completions are taken off the queue, and the save is uninitialized before the
        // directory is handed back for booting again.
        App.Save.ClearLevelsQueue();
        App.Save.Uninitialize();
        return dir;
    }

    // ----------------------------------------------------------------------
    [Fact]
    public void Job09_SocialButtonsOpenTheirAddresses_ReviewStaysHiddenOnceUsed()
    {
        string dir = MenuSave(world2: true);
        Boot(dir, mobile: true);
        // Cleared first, so the count below covers only these three clicks.
        Host.OpenedUrls.Clear();
        Click("BottomLeftPanel/m_SocialDiscordButton", 5);
        Click("BottomLeftPanel/m_SocialTwitterButton", 5);
        Click("BottomLeftPanel/m_SocialFacebookButton", 5);
        Assert.Equal(3, Host.OpenedUrls.Count);
        Assert.StartsWith("https://discord.gg/", Host.OpenedUrls[0]);

        Assert.True(Active("BottomLeftPanel/m_ReviewButton"));
        Click("BottomLeftPanel/m_ReviewButton", 5);
        // One click on the review button hides it, and the second boot on the same directory shows
        // it stays hidden.
        Assert.False(Active("BottomLeftPanel/m_ReviewButton"));

        Boot(dir, mobile: true);
        Assert.False(Active("BottomLeftPanel/m_ReviewButton"));
        Assert.Equal(0, Host.ExceptionCount);
    }

    [Fact]
    public void Job10_SettingsOpenMoveAndClose_ByPointerAndByKeys()
    {
        Boot(MenuSave());
        StubInput.SetActiveController(ControllerType.Mouse);
        Click("TopLeftPanel/m_SettingsButton", 5);
        Assert.True(Active("SettingsForm/DisplayPanel"));
        Click("SoundsCategoryButton/m_Button", 5);
        Assert.True(Active("SettingsForm/SoundsPanel") && !Active("SettingsForm/DisplayPanel"));
        Click("SettingsForm/m_Close/m_Button", 5);
        Assert.False(Form.gameObject.activeSelf);

        StubInput.SetActiveController(ControllerType.Joystick);
        Run("frames 2");
        // On a joystick, the options action opens the form with the navigation marker shown.
        Press(OPTIONS, 2);
        Assert.True(Active("SettingsForm/DisplayPanel") && Active("m_SettingNavCtrl/m_Marker"));
        // Going back from the display tab lands on the other tab, so the tabs wrap around.
        Press(TAB_PREV, 2);
        Assert.True(Active("SettingsForm/OtherPanel"));
        Press(TAB_NEXT, 2);
        Press(DOWN, 2);
        // Forward again to display, then down one step selects the window-mode shuffle.
        Assert.Same(Host.Find("m_WindowModeShuffle").GetComponent<AUISettingsButton>(), Form.SettingNavCtrl.CurrentSelection);
        Press(CANCEL, 2);
        Assert.False(Form.gameObject.activeSelf);
        // The options action must still work after the form was closed with cancel.
        Press(OPTIONS, 2); // the settings open again after a close
        Assert.True(Form.gameObject.activeSelf);
        Assert.Equal(0, Host.ExceptionCount);
    }

    [Fact]
    public void Job11_DisplaySettingsApply_AreKept_AndTheGameSceneReadsQualityAndUIScale()
    {
        string dir = MenuSave();
        Boot(dir);
        Click("TopLeftPanel/m_SettingsButton", 5);
        Click("m_ResolutionShuffle/m_LeftShuffleButton", 5);
        Click("m_WindowModeShuffle/m_RightShuffleButton", 5); // skips the maximized window
        // Resolution and window mode are only chosen here; the screen stays at 1920 until Apply.
        Assert.Equal(1920, Screen.width); // waits for Apply
        Click("m_ApplyChangesButton/m_Button", 5);
        Assert.Equal(1600, Screen.width);
        Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
        // Quality, vsync and UI scale need no Apply: vsync is already off right after the click.
        Click("m_QualityShuffle/m_LeftShuffleButton", 5);
        Click("m_VSync/m_Button", 5);
        Click("m_GameUIScaleShuffle/m_RightShuffleButton", 5);
        Assert.Equal(0, QualitySettings.vSyncCount);

        Boot(dir);
        Assert.Equal(1600, Screen.width);
        // One step left from the default quality gives Medium after the second boot.
        Assert.Equal((int)EQuality.Medium, QualitySettings.GetQualityLevel());
        Click("TopLeftPanel/m_SettingsButton", 5);
        Assert.Equal("1600x900", Text("m_ResolutionShuffle/m_Value"));
        Assert.Equal("110%", Text("m_GameUIScaleShuffle/m_Value"));
        Assert.True(Active("m_VSync/m_DiabledMark"));
        Assert.Equal("Off", Text("m_VSync/m_LocText"));
        // A change made and closed without Apply is dropped, so the value shows 1600x900 again and
        // Apply stays inactive.
        Click("m_ResolutionShuffle/m_LeftShuffleButton", 5); // dropped on closing without Apply
        Click("SettingsForm/m_Close/m_Button", 5);
        Click("TopLeftPanel/m_SettingsButton", 5);
        Assert.Equal("1600x900", Text("m_ResolutionShuffle/m_Value"));
        Assert.False(Host.Find("m_ApplyChangesButton").GetComponent<AUISettingsButton>().IsMainButtonActive);
        Click("SettingsForm/m_Close/m_Button", 5);

        Click("1-1", 120);
        Assert.Equal("game", SceneManager.GetActiveScene().name);
        // The 110% UI scale divides the reference width: 1920 / 1.1 ≈ 1745.5, and the canvas scale
        // factor is 1600 × 1.1 / 1920 ≈ 0.917.
        Assert.Equal(1920f / 1.1f, Host.Find("GameUI").GetComponent<CanvasScaler>().referenceResolution.x, 1);
        Assert.Equal(1600f * 1.1f / 1920f, Host.Find("GameUI").GetComponent<Canvas>().scaleFactor, 3);
        // With Medium quality the main camera uses fast approximate antialiasing.
        Assert.Equal(PostProcessLayer.Antialiasing.FastApproximateAntialiasing, Host.Find("Main Camera").GetComponent<PostProcessLayer>().antialiasingMode);
        Assert.Equal(0, Host.ExceptionCount);
    }

    [Fact]
    public void Job12_SoundVolumesChangeTheAudioController_AndAreKept()
    {
        string dir = MenuSave();
        Boot(dir);
        Click("TopLeftPanel/m_SettingsButton", 5);
        Click("SoundsCategoryButton/m_Button", 5);
        // One left click takes music to 9; on the joystick, down selects the SFX shuffle and left
        // takes it to 9 as well.
        Click("m_MusicShuffle/m_LeftShuffleButton", 5);
        StubInput.SetActiveController(ControllerType.Joystick);
        Press(DOWN, 2);
        Press(LEFT, 30);
        // Both categories must hold the value AudioObject.InverseTransformVolume gives for 0.9.
        Assert.Equal(AudioObject.InverseTransformVolume(0.9f), AudioController.GetCategoryVolume("Themes"), 4);
        Assert.Equal(AudioObject.InverseTransformVolume(0.9f), AudioController.GetCategoryVolume("SFX"), 4);

        Boot(dir);
        Assert.Equal(AudioObject.InverseTransformVolume(0.9f), AudioController.GetCategoryVolume("SFX"), 4);
        Click("TopLeftPanel/m_SettingsButton", 5);
        // After booting again the form shows 9 for both sliders, read back from the save.
        Assert.Equal("9", Text("m_MusicShuffle/m_Value"));
        Assert.Equal("9", Text("m_SFXShuffle/m_Value"));
        Assert.Equal(0, Host.ExceptionCount);
    }

    [Fact]
    public void Job13_ChoosingALanguageChangesTheTexts_AndIsKept()
    {
        string dir = MenuSave();
        Boot(dir);
        StubInput.SetActiveController(ControllerType.Keyboard);
        Press(OPTIONS, 2);
        // The English label is kept so the language change can be seen on the same text.
        string english = Text("m_QualityShuffle/m_LocText");
        // Two steps forward reach the language tab, and one step down selects its second entry.
        Press(TAB_NEXT, 2);
        Press(TAB_NEXT, 2);
        Press(DOWN, 2); // the second language: Polish
        Press(SELECT, 2);
        Assert.NotEqual(english, Text("m_QualityShuffle/m_LocText"));

        Boot(dir);
        Assert.Equal(LocalizationCodes.POLISH, LocalizationManager.Language);
        Click("TopLeftPanel/m_SettingsButton", 5);
        Assert.NotEqual(english, Text("m_QualityShuffle/m_LocText"));
        // The vsync label shows the Polish text after the second boot, so the language was loaded
        // from the save.
        Assert.Equal("Wł.", Text("m_VSync/m_LocText"));
        Click("LanguageCategoryButton/m_Button", 5);
        // The first language button puts back the English label captured before.
        Click("LanguagePanel/LanguageButton(Clone)/m_Button", 5); // the first: English
        Assert.Equal(english, Text("m_QualityShuffle/m_LocText"));
        Assert.Equal(0, Host.ExceptionCount);
    }

    /// <summary>What the first level shows of the accessibility settings: colour symbol, decoration, hint button, reduce-motion fade.</summary>
    private static string PlayFirstLevel()
    {
        // Joins four values with spaces: whether the locomotive's colour symbol is shown, whether
        // a Tree(Clone) is present, the hint container's local y and whether the fade sprite is
        // shown.
        Click("1-1", 120);
        return Active("Locomotive:4,1/m_ColorAccessibilityObject") + " " + (Host.Find("Tree(Clone)") != null) + " "
            + Host.Find("HintButton/m_AnimContainer").transform.localPosition.y + " " + Host.Find("m_FadeAnimation/m_Sprite").activeSelf;
    }

    [Fact]
    public void Job14_AccessibilityChangesTheGame()
    {
        string dir = MenuSave();
        Boot(dir);
        // With default settings: no colour symbol, the tree decoration present, the hint button at
        // y 0, and the fade shown.
        Assert.Equal("False True 0 True", PlayFirstLevel());

        Boot(dir);
        Click("TopLeftPanel/m_SettingsButton", 5);
        Click("AccessibilityCategoryButton/m_Button", 5);
        Click("m_ReduceMotionToggle/m_Button", 5);
        Click("m_ColorAccessibilityToggle/m_Button", 5);
        StubInput.SetActiveController(ControllerType.Keyboard);
        // The keyboard steps turn two more accessibility settings over, and cancel closes the
        // form, giving the second result string.
        Press(DOWN, 2);
        Press(DOWN, 2);
        Press(SELECT, 2);
        Press(DOWN, 2);
        Press(SELECT, 2);
        Press(CANCEL, 30);
        // Every value has changed: symbol shown, no tree, hint at y 200, and no fade.
        Assert.Equal("True False 200 False", PlayFirstLevel());
        Assert.Equal(0, Host.ExceptionCount);
    }

    [Fact]
    public void Job15_BatterySaverOnMobile_ExpoToggleOnADevelopmentBuild()
    {
        Boot(MenuSave(), mobile: true, dev: true);
        Click("TopLeftPanel/m_SettingsButton", 5);
        Click("OtherCategoryButton/m_Button", 5);
        Click("m_BatterySaver/m_Button", 5);
        // On mobile the battery saver caps the frame rate at 30.
        Assert.Equal(30, Application.targetFrameRate);

        StubInput.SetActiveController(ControllerType.Joystick);
        // On the joystick, two steps down reach the expo toggle, select switches it on, and cancel
        // closes the form.
        Press(DOWN, 2);
        Press(DOWN, 2);
        Press(SELECT, 30);
        Press(CANCEL, 2);
        Assert.True(App.Settings.DEBUG_ExpoMode);
        // 300 seconds at 60 frames plus 120 frames for the restart makes 18120 frames.
        Run("frames " + (300 * 60 + 120)); // five idle minutes clear the save and restart
        Assert.Equal("game", SceneManager.GetActiveScene().name);
        Assert.False(App.Save.IsLevelCompleted(App.Game.LevelMgr.LevelSelectData.Worlds[0].FirstLevel));
        Assert.Equal(0, Host.ExceptionCount);
    }

    [Fact]
    public void Job16_ClearSaveWithConfirmation_KeepsSettings_AndLocksTheMap()
    {
        string dir = MenuSave();
        Boot(dir);
        LevelData first = App.Menu.LevelSelectData.Worlds[0].FirstLevel;
        Click("TopLeftPanel/m_SettingsButton", 5);
        Click("SoundsCategoryButton/m_Button", 5);
        Click("m_MusicShuffle/m_LeftShuffleButton", 5);
        Click("OtherCategoryButton/m_Button", 5);
        // The clear-save button first opens a confirmation panel; cancel on it must leave the
        // progress and the saved input alone.
        Click("m_ClearSave/m_Button", 5);
        Assert.True(Active("ClearSaveConfirmPanel"));
        Click("ClearSaveConfirmPanel/m_CancelButton/m_Button", 5);
        Assert.False(Active("ClearSaveConfirmPanel"));
        Assert.True(App.Save.IsLevelCompleted(first));
        Assert.NotEqual(string.Empty, App.Save.LoadUserInput(first));

        StubInput.SetActiveController(ControllerType.Keyboard);
        Press(TAB_PREV, 2);
        // On the keyboard, the tab before reaches the clear-save entry again, select opens the
        // confirmation and confirm clears.
        Press(SELECT, 30);
        Press(CONFIRM, 30);
        Assert.False(App.Save.IsLevelCompleted(first));
        Assert.Equal(string.Empty, App.Save.LoadUserInput(first));
        Press(CANCEL, 2);
        // m_IsUnlocked is a private field of UILevelButton, read through reflection.
        FieldInfo unlocked = typeof(UILevelButton).GetField("m_IsUnlocked", BindingFlags.Instance | BindingFlags.NonPublic);
        int locked = 0;
        foreach (UILevelButton button in Children<UILevelButton>("LevelButtons"))
        {
            if (button.Level != first)
            {
                // locked counts the buttons checked, so the check after the loop fails if the loop
                // checked none.
                locked += (bool)unlocked.GetValue(button) ? 0 : 1;
                Assert.False((bool)unlocked.GetValue(button));
            }
        }
        // Even after the clear, 1-1 itself stays unlocked.
        Assert.True(locked > 0 && (bool)unlocked.GetValue(Host.Find("1-1").GetComponent<UILevelButton>()));

        Boot(dir);
        // The music volume of 9 set before the clear survives it.
        Assert.Equal(9, App.Settings.MusicVolume);
        Assert.Equal(0, Host.ExceptionCount);
    }
}
