// The services' and debug tools' jobs (issue 11, jobs 32-37), run through the start's own scene
// building and its script commands: achievements, haptics, music and sound, input devices and
// glyphs, the debug panel and expo mode. Saves are made with the game's SaveManager.
using System;
using System.Collections.Generic;
using System.Linq;
using ClockStone;
using MoreMountains.NiceVibrations;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static TestApp;

/// <summary>
/// Shares the "Host" collection, so these tests run one at a time with the other job tests over the
/// static App and Host.
/// </summary>
[Collection("Host")]
public class ServiceJobTests
{
    // ----------------------------------------------------------------------
    private static string Level => App.Game.LevelMgr.CurrentLevel.Data.name;

    /// <summary>A save with the named levels completed (and the first faster-solution slots filled).</summary>
    private string Save(string[] completed, params string[] fasterSolved)
    {
        string dir = NewSaveDir();
        Boot(dir);
        foreach (string name in completed.Concat(fasterSolved))
        {
            App.Save.SetLevelCompleted(Resources.Load<LevelData>("Levels/" + name));
        }
        foreach (string name in fasterSolved)
        {
            App.Save.SaveLevelForFasterSolution(Resources.Load<LevelData>("Levels/" + name));
        }
        // The queue is cleared so the menu does not play these completions on the next boot.
        App.Save.ClearLevelsQueue();
        App.Save.Uninitialize();
        return dir;
    }

    private static readonly string[] World1 = { "LVL_W1_L1", "LVL_W1_L2", "LVL_W1_L3" };
    private static readonly string[] Worlds = { "LVL_W1_L1", "LVL_W1_L2", "LVL_W1_L3", "LVL_W2_L1", "LVL_W2_L2", "LVL_W2_L3" };

    /// <summary>Drags the pointer over the given grid cells ("x y") with button 0 held.</summary>
    private void Drag(params string[] cells)
    {
        Run("mousetile " + cells[0], "mousedown 0", "frames 5");
        foreach (string cell in cells.Skip(1))
        {
            Run("mousetile " + cell, "frames 5");
        }
        Run("mouseup 0", "frames 5");
    }

    /// <summary>
    /// Runs a fixed number of frames instead of waiting for the level to finish, 1200 unless a
    /// caller asks for another count.
    /// </summary>
    private void Execute(int frames = 1200)
    {
        Run("press GAME_B_EXECUTE", "frames " + frames);
    }

    private void PlaceSemaphore(string cell)
    {
        // Switches to the semaphore tool, then clicks the cell, with 5 frames between steps.
        Run("press GAME_B_SEMAPHORE", "frames 5", "mousetile " + cell, "frames 5", "mousedown 0", "frames 5", "mouseup 0", "frames 5");
    }

    /// <summary>Lays level 1-3's rails and semaphore and runs it.</summary>
    private void SolveLevel13()
    {
        Drag("3 2");
        Drag("4 1");
        Drag("2 1");
        // The semaphore goes on cell (2, 1), where the third Drag laid a rail.
        PlaceSemaphore("2 1");
        Execute();
    }

    // ----------------------------------------------------------------------
    [Fact]
    public void Job32_WinningAWorldItsBonusAndTheCreditsLevel_ReportTheirAchievements()
    {
        // With 1-1 and 1-2 done, the bonus 1-2A is open; winning it reports the world's bonus
        // achievement but not the world's own.
        Boot(Save(new[] { "LVL_W1_L1", "LVL_W1_L2" }));
        Run("device mouse", "click 1-2A", "frames 150");
        Drag("1 1");
        Drag("3 1");
        Execute();
        Assert.True(AchievementService.IsUnlocked("ACH_WORLD_World1_BONUS"));
        Assert.False(AchievementService.IsUnlocked("ACH_WORLD_World1"));

        Run("click 1-3", "frames 150");
        // 1-3 is world 1's last level, so winning it opens the story scene and reports the world
        // achievement.
        SolveLevel13();
        Assert.Equal("story", SceneManager.GetActiveScene().name);
        Assert.True(AchievementService.IsUnlocked("ACH_WORLD_World1"));

        Boot(Save(Worlds));
        // With all six levels done, the credits are scrolled down for 3000 frames and the "<3"
        // button opens the credits level.
        Run("press MENU_B_CREDITS_OPEN", "frames 120", "axis CREDITS_SCROLLVERTICAL -1", "frames 3000", "axis CREDITS_SCROLLVERTICAL 0", "click <3", "frames 200");
        Drag("2 1", "3 1", "4 1");
        Execute();
        Assert.True(AchievementService.IsUnlocked("ACH_CREDITS_LEVEL"));
    }

    [Fact]
    public void Job32_AnEarlySemaphoreAndAThirdFasterSolution_ReportTheirAchievements()
    {
        // Two faster-solution slots are already filled, so a faster win of 2-1A is the third.
        Boot(Save(Worlds, "LVL_W2_L2", "LVL_W1_L2B"));
        Run("device mouse", "click 2-1A", "frames 150");
        Drag("1 1", "2 1", "3 1");
        Drag("5 1");
        // The faster-solution achievement must not be reported before the run.
        Assert.False(AchievementService.IsUnlocked("ACH_FASTER_SOLUTION"));
        PlaceSemaphore("3 1");
        Execute();
        // Take(2) checks the first two achievements in the order they were reported: the early
        // semaphore first, then the faster solution.
        Assert.Equal(new[] { "ACH_SEMAPHORE_EARLY", "ACH_FASTER_SOLUTION" }, AchievementService.Unlocked.Take(2));
    }

    [Fact]
    public void Job32_WrongOrderXCarAndTunnelCrash_ReportTheirAchievementsOnFailing()
    {
        // The three 2-1 bonus levels are completed too, so 2-1B, 2-1C and 2-1D can be opened from
        // the map.
        string[] done = Worlds.Concat(new[] { "LVL_W2_L1A", "LVL_W2_L1B", "LVL_W2_L1C" }).ToArray();
        Boot(Save(done));
        Run("device mouse", "click 2-1B", "frames 150");
        Drag("2 1", "3 1", "4 1", "5 1", "6 1", "7 1", "8 1");
        Execute();
        // Comparing the whole list checks that the failed run of 2-1B reported this achievement
        // and no other.
        Assert.Equal(new[] { "ACH_CONNECT_WRONG_ORDER" }, AchievementService.Unlocked);

        Run("press GAME_B_MENU", "frames 150", "press GAME_B_MENU", "frames 150", "click 2-1C", "frames 150");
        Drag("0 0", "1 0", "2 0", "3 0", "4 0");
        Drag("5 0", "6 0", "6 1", "7 1", "8 1");
        Execute();
        Assert.Equal(new[] { "ACH_CONNECT_WRONG_ORDER", "ACH_TUNNEL_CRASH" }, AchievementService.Unlocked);

        Run("press GAME_B_MENU", "frames 150", "press GAME_B_MENU", "frames 150", "click 2-1D", "frames 150");
        Drag("1 1");
        Drag("3 1");
        Execute();
        // Last() is checked here because the list already holds the two achievements from the
        // earlier runs.
        Assert.Equal("ACH_CONNECT_X_CAR", AchievementService.Unlocked.Last());
    }

    [Fact]
    public void Job33_OnMobile_EachGameEventPlaysItsHaptic()
    {
        // mobile: true makes the host act as a mobile device, where the haptics play.
        Boot(Save(Worlds), mobile: true);
        Run("device touch", "click 1-2A", "frames 150");
        Drag("1 1");
        // The clear after a drawn rail plays the clear haptic, and the rail is then drawn again.
        Run("press GAME_B_CLEAR", "frames 30");
        Drag("1 1");
        Drag("3 1");
        Execute();
        Run("click 1-3", "frames 150");
        SolveLevel13();
        // The story exit leads back to the menu, where 2-2 is opened for the last run.
        Run("press STORY_EXIT_TO_MENU", "frames 200", "click 2-2", "frames 150");
        Drag("2 1");
        Drag("4 1");
        Execute();

        // Assert.Contains is checked for each name, so neither the order nor repeats of the played
        // haptics matter.
        List<string> played = MMVibrationManager.Played.ToList();
        // Button click, rail, clear, win, station and semaphore placing, switch, pressure plate.
        foreach (string haptic in new[] { "Selection", "LightImpact", "Warning", "Success", "MediumImpact", "SoftImpact", "HeavyImpact" })
        {
            Assert.Contains(haptic, played);
        }
    }

    private static void AssertVolumes(float music, float sfx)
    {
        // Both volumes are compared to 4 decimals.
        Assert.Equal(music, AudioController.GetCategoryVolume("Themes"), 4);
        Assert.Equal(sfx, AudioController.GetCategoryVolume("SFX"), 4);
    }

    [Fact]
    public void Job34_ThemesAndSoundsPlayOnTheirEvents_AtTheSettingsVolumes()
    {
        List<string> log = new List<string>();
        Action<LogType, string> keep = Host.Log;
        // Every log message is kept, and the original logger comes back in the finally block.
        Host.Log = (type, message) => log.Add(message);
        try
        {
            // With world 1 done, 2-1 is open for the play session below.
            string dir = Save(World1);
            Boot(dir);
            Assert.Equal("ThemeMenu", AudioController.GetCurrentMusic().audioID);
            // One left click on the music shuffle and two on the SFX shuffle give 0.9 and 0.8.
            Run("press MENU_B_OPTIONS", "frames 60", "click SoundsCategoryButton/m_Button", "frames 10",
                "click m_MusicShuffle/m_LeftShuffleButton", "frames 5", "click m_SFXShuffle/m_LeftShuffleButton", "frames 5",
                "click m_SFXShuffle/m_LeftShuffleButton", "frames 5");
            AssertVolumes(0.9f, 0.8f);

            // Booting again on the same directory must bring back the same two volumes from the
            // save.
            Boot(dir);
            AssertVolumes(0.9f, 0.8f);
            // Cleared so that only the sounds of the play session below are checked.
            log.Clear();
            Run("device mouse", "click 2-1", "frames 150");
            Assert.Equal("ThemeWorld2", AudioController.GetCurrentMusic().audioID);
            Drag("1 0");
            Drag("1 2", "2 2", "3 2");
            Execute();
            Run("press GAME_B_MENU", "frames 150");
            Assert.Equal("ThemeMenu", AudioController.GetCurrentMusic().audioID);
            string[] asked = { "LevelSelectButton", "LevelEnter", "RailBuild", "PlayButton", "TunnelEnter", "TunnelExit",
                "LocomotiveConnectCorrect", "LevelComplete", "LevelExit", "RegularButton" };
            // asked.Where keeps the ids in asked's own order, so the check is that each sound was
            // played at least once, not the order of the log.
            Assert.Equal(asked, asked.Where(id => log.Contains("[audio] play " + id)));
        }
        finally
        {
            Host.Log = keep;
        }
    }

    [Fact]
    public void Job35_EachDeviceSetsModeCursorMarkerAndGlyph()
    {
        Boot(NewSaveDir());
        InputManager input = App.Input;
        Image glyph = App.Game.UIMgr.BottomRightPanel.transform.Find("ExecuteGlyph/m_Image").GetComponent<Image>();
        Image cursor = App.Game.UIMgr.GameCursor.transform.Find("m_Image").GetComponent<Image>();
        // The marker is looked up again on every call, so each check sees where it stands at that
        // moment.
        Func<Vector3> marker = () => Host.Find("m_SelectionMarker").transform.position;

        Run("device mouse", "mousetile 2 1", "frames 5");
        Assert.Equal((EInputDevice.Mouse, EInputMode.Pointer, "glyph_mouse_left"), (input.CurrentDevice, input.CurrentMode, glyph.sprite.name));
        // With the mouse on tile (2, 1), the marker stands at (2, 0, -1) and the game cursor is
        // shown.
        Assert.Equal((new Vector3(2f, 0f, -1f), true), (marker(), cursor.enabled));

        Run("device keyboard", "frames 2", "axis MOVEHORIZONTAL 1", "frames 3", "axis MOVEHORIZONTAL 0", "frames 5");
        Assert.Equal((EInputDevice.Keyboard, EInputMode.Selection, "glyph_key_return"), (input.CurrentDevice, input.CurrentMode, glyph.sprite.name));
        // The horizontal axis held at 1 for 3 frames moves the marker one tile, from x 2 to 3, and
        // the keyboard hides the cursor.
        Assert.Equal((new Vector3(3f, 0f, -1f), false), (marker(), cursor.enabled));

        Run("device gamepad", "frames 2", "axis MOVEVERTICAL -1", "frames 3", "axis MOVEVERTICAL 0", "frames 5");
        Assert.Equal((EInputDevice.Gamepad, EInputMode.Selection, "glyph_pad_a"), (input.CurrentDevice, input.CurrentMode, glyph.sprite.name));
        // The vertical axis at -1 changes the marker's z from -1 to 0 while x stays at 3.
        Assert.Equal(new Vector3(3f, 0f, 0f), marker());

        Run("device touch", "frames 5");
        // Touch has no execute glyph, so the sprite itself is compared with null, and the marker's
        // pivot is hidden.
        Assert.Equal((EInputDevice.Touch, EInputMode.Pointer, null), (input.CurrentDevice, input.CurrentMode, glyph.sprite));
        Assert.False(Host.Find("m_SelectionMarker/m_Pivot").activeSelf);
    }

    [Fact]
    public void Job36_DebugPanel_PrevNextAndTheBonusToggle()
    {
        Boot(Save(new[] { "LVL_W1_L1" }));
        Run("press MENU_B_CREDITS_OPEN", "frames 120");
        // Ten clicks on the credits logo turn the debug UI on, as the check after going back into
        // 1-1 shows.
        for (int i = 0; i < 10; i++)
        {
            Run("click m_LogoButton", "frames 2");
        }
        Run("press CREDITS_EXIT_TO_MENU", "frames 120", "click 1-1", "frames 150");
        Assert.True(App.IsDebugUIOn);

        Run("click m_NextLvlDebug", "frames 150");
        Assert.Equal("LVL_W1_L2", Level);
        // Two presses of execute: one starts a run, the next goes back to building before the
        // toggle is clicked.
        Run("press GAME_B_EXECUTE", "frames 60", "press GAME_B_EXECUTE", "frames 60"); // a run, and building again
        int clickSounds = 0;
        Action<LogType, string> keep = Host.Log;
        // Counts only the plain button sound, so the bonus toggle must play it exactly once.
        Host.Log = (type, message) => clickSounds += message == "[audio] play RegularButton" ? 1 : 0;
        try
        {
            Run("click m_BonusToggle", "frames 2");
        }
        finally
        {
            Host.Log = keep;
        }
        Assert.Equal(1, clickSounds);
        // With the bonus toggle on, next from 1-2 goes to 1-2B and then to 1-3, and previous goes
        // back to 1-2B.
        Run("click m_NextLvlDebug", "frames 150");
        Assert.Equal("LVL_W1_L2B", Level);
        Run("click m_NextLvlDebug", "frames 150");
        Assert.Equal("LVL_W1_L3", Level);
        Run("click m_PrevLvlDebug", "frames 150");
        Assert.Equal("LVL_W1_L2B", Level);
    }

    [Fact]
    public void Job37_ExpoMode_ClearsTheSaveAndRestartsAfter300IdleSeconds()
    {
        string dir = Save(World1);
        // dev: true marks a development build, so the options show the expo-mode toggle.
        Boot(dir, dev: true);
        Run("press MENU_B_OPTIONS", "frames 60", "click OtherCategoryButton/m_Button", "frames 30",
            "click m_ExpoModeToggle/m_Button", "frames 30", "press MENU_B_CANCEL", "frames 60");
        Assert.True(App.Settings.DEBUG_ExpoMode);

        // At 60 frames a second, 12000 frames are 200 idle seconds, and the key press restarts the
        // count; the 17400 frames after it are 290 seconds, so the menu and the save are still
        // there.
        Run("frames 12000", "key Space down", "frames 2", "key Space up", "frames 17400");
        Assert.Equal("menu", SceneManager.GetActiveScene().name);
        Assert.True(App.Save.IsLevelCompleted(Resources.Load<LevelData>("Levels/LVL_W1_L1")));

        // 900 more frames make 305 seconds since the key, past 300, so the save is cleared and the
        // game restarts in 1-1.
        Run("frames 900");
        Assert.Equal("game", SceneManager.GetActiveScene().name);
        Assert.Equal("LVL_W1_L1", Level);
        Assert.False(App.Save.IsLevelCompleted(Resources.Load<LevelData>("Levels/LVL_W1_L1")));
    }
}
