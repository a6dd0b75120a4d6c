// Playing a level (issue 10, jobs 23-28), run through the start's own scene building and driven by
// the start's own script commands: execute, speed, cancel and crash recovery, winning, leaving for
// the menu, and the level solution's Save and Load buttons.
using System;
using System.Collections.Generic;
using System.IO;
using LanreTec;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static TestApp;

/// <summary>
/// Shares the "Host" collection with the other job tests, so none of them runs while these use the
/// static App and Host.
/// </summary>
[Collection("Host")]
public class PlayJobTests
{
    // ----------------------------------------------------------------------
    private static Level Current => App.Game.LevelMgr.CurrentLevel;
    private static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>
    /// Null while a run is going; the OnLevelFinished handler sets it to true for a win and false
    /// for a crash.
    /// </summary>
    private bool? m_Finished;

    private void StartApp()
    {
        // A fresh save boots straight into a level, which DrawRails can edit without an Open
        // first.
        Boot(NewSaveDir());
        Run("device mouse");
    }

    private void Open(string level)
    {
        // Loads the level asset from Resources by name; the 120 frames cover the level's
        // transition in.
        App.Game.Flow.SafeLoadLevel(Resources.Load<LevelData>("Levels/" + level));
        Run("frames 120");
    }

    /// <summary>Starts the run with the given script line and counts the frames until it ends.</summary>
    private int Execute(string how, params string[] during)
    {
        // Cleared first, so a result from an earlier run can't end this one's wait.
        m_Finished = null;
        AEventBinder binder = new AEventBinder();
        // The binding lives only for this run; Unbind removes it so later runs aren't reported
        // through a stale handler.
        binder.Bind<bool>(App.Game.ActionManager.OnLevelFinished, won => m_Finished = won);
        Run(how);
        Run(during);
        // Waits up to 3000 frames for the level to finish; if it never does, m_Finished stays null
        // and the asserts on it that follow fail.
        int frames = RunUntil(() => m_Finished != null, 3000);
        binder.Unbind();
        return frames;
    }

    private void DrawRails()
    {
        // A press on tile (1, 1), a move to (2, 1) and a release lay one rail, which the later
        // checks see as RailCount 1.
        Run("mousetile 1 1", "mousedown 0", "frames 5", "mousetile 2 1", "frames 5", "mouseup 0", "frames 5");
    }

    // ----------------------------------------------------------------------
    [Fact]
    public void Execute_EveryShippedLevelsSolutionWins_AWrongTrackCrashes()
    {
        // Covers every level JSON under the resources root, and asserts at least one was found so
        // the loop can't pass with nothing to check.
        string[] files = Directory.GetFiles(Path.Combine(Resources.Root, "Levels"), "*.json");
        Assert.NotEmpty(files);
        foreach (string file in files)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            // Each level gets a fresh save, so its completion can only come from this run.
            StartApp();
            Open(name);
            Assert.Equal(name, Current.Data.name);
            Run("click LevelSolutionUI/m_LoadButton", "frames 2");
            // Levels whose names end in "1" run through the execute button and the others through
            // the execute action, so both ways of starting are played.
            Execute(name.EndsWith("1") ? "click m_ExecuteButton" : "press GAME_B_EXECUTE");
            Assert.True(m_Finished, name);
            Assert.True(App.Save.IsLevelCompleted(Resources.Load<LevelData>("Levels/" + name)), name);
        }

        StartApp();
        // The single drawn rail is the wrong track for the level the fresh save opens, so the run
        // must crash and, even 200 frames later, leave the level not completed.
        DrawRails();
        Execute("press GAME_B_EXECUTE");
        Assert.False(m_Finished);
        Run("frames 200");
        Assert.False(App.Save.IsLevelCompleted(Current.Data));
        Assert.Equal(0, Host.ExceptionCount);
    }

    [Fact]
    public void ExecutionSpeed_ChangesTheFramesOfARun_NotItsEnd()
    {
        int[] frames = new int[3];
        // Three runs of the same level: no speed change, the action "press 8" given twice, and one
        // click on the decrease button.
        string[][] speed = { new string[0], new[] { "press 8", "press 8" }, new[] { "click ExeSpeedPanel/m_DecreaseButton" } };
        for (int i = 0; i < 3; i++)
        {
            StartApp();
            Open("LVL_W1_L3");
            Run("click LevelSolutionUI/m_LoadButton", "frames 2");
            frames[i] = Execute("press GAME_B_EXECUTE", speed[i]);
            Assert.True(m_Finished);
        }
        // If the plain run takes 600 frames, the faster one must take under 300 and the slower one
        // over 900, while every run still wins.
        Assert.True(frames[1] < frames[0] / 2, string.Join(",", frames));
        Assert.True(frames[2] > frames[0] * 3 / 2, string.Join(",", frames));
        Assert.Equal(0, Host.ExceptionCount);
    }

    [Fact]
    public void CancelARun_AndBuildAgainAfterACrash_KeepsTheGrid()
    {
        StartApp();
        DrawRails();
        // SaveUserInput gives the grid as a string, so equal strings mean the player's layout is
        // unchanged.
        string grid = Current.SaveUserInput();
        Vector3 start = Current.Cars[0].transform.position;

        // After 20 frames of the run the first car must have left its start; cancelling puts it
        // back and leaves the grid as drawn.
        Run("click m_ExecuteButton", "frames 20");
        Assert.NotEqual(start, Current.Cars[0].transform.position);
        Run("click m_CancelButton", "frames 10");
        Assert.Equal(start, Current.Cars[0].transform.position);
        Assert.Equal(grid, Current.SaveUserInput());

        Run("device gamepad");
        Execute("press GAME_B_EXECUTE");
        Assert.False(m_Finished);
        // After the crash, the clear action goes back to building with the grid, its one rail and
        // the car as they were before the run.
        Run("frames 30", "press GAME_B_CLEAR", "frames 10");
        Assert.Equal(grid, Current.SaveUserInput());
        Assert.Equal(1, Current.RailCount);
        Assert.Equal(start, Current.Cars[0].transform.position);

        // The same grid runs again and crashes again, so building after a crash left nothing
        // behind that changes the result.
        Execute("press GAME_B_EXECUTE");
        Assert.False(m_Finished);
        Assert.Equal(0, Host.ExceptionCount);
    }

    [Fact]
    public void WinALevel_SavesTheProgress_LoadsTheNext_ToastsTheBonus_OpensTheStory()
    {
        StartApp();
        Open("LVL_W1_L2");
        // The level data is kept here because Current moves on to the next level after the win.
        LevelData won = Current.Data;
        Run("click LevelSolutionUI/m_LoadButton", "frames 2");
        Execute("press GAME_B_EXECUTE");
        Run("frames 60");
        // 60 frames after the win the unlock toaster names the bonus level the win opened.
        Assert.Contains("1-2A", Host.Find("m_UnlockToaster/m_Label").GetComponent<TMPro.TMP_Text>().text);
        Run("frames 300");
        Assert.True(App.Save.IsLevelCompleted(won));
        // The won level is also left on the levels queue, for the menu to play its completion.
        Assert.True(App.Save.IsLevelOnQueue(won));
        Assert.Equal("LVL_W1_L3", App.Save.LastUnlocked);
        Assert.Equal("LVL_W1_L3", Current.Data.name);
        // This win used up all its rails, so it doesn't count as a faster solution.
        Assert.False(App.Save.HasLevelBeenSolvedFaster(won));

        // A level that allows it, won with a rail left over.
        Open("LVL_W2_L2");
        LevelData faster = Current.Data;
        Run("click LevelSolutionUI/m_LoadButton", "frames 2");
        // The loaded solution of LVL_W2_L2 leaves one rail unplaced, which makes the win count as
        // faster.
        Assert.Equal(1, Current.RailCount);
        Execute("click m_ExecuteButton");
        Run("frames 300");
        Assert.True(App.Save.HasLevelBeenSolvedFaster(faster));
        Assert.Equal("LVL_W2_L3", Current.Data.name);

        // The world's last level opens its story postcard.
        Open("LVL_W1_L3");
        Run("click LevelSolutionUI/m_LoadButton", "frames 2");
        Execute("press GAME_B_EXECUTE");
        Run("frames 300");
        // LVL_W1_L3 is world 1's last level, so its win leads to the story scene instead of a next
        // level.
        Assert.Equal("story", Scene);
        Assert.Equal(0, Host.ExceptionCount);
    }

    [Fact]
    public void WinALevelOfNoWorld_WithReducedMotion_FadesOut()
    {
        StartApp();
        App.Settings.IsReduceMotionOn = true;
        // A copy of the level asset made with Instantiate is not in any world, which the GetWorld
        // null check below confirms.
        App.Game.Flow.SafeLoadLevel(UnityEngine.Object.Instantiate(Resources.Load<LevelData>("Levels/LVL_W1_L1")));
        Run("frames 120");
        Assert.Null(App.Game.LevelMgr.LevelSelectData.GetWorld(Current.Data));
        Run("click LevelSolutionUI/m_LoadButton", "frames 2");
        Execute("press GAME_B_EXECUTE");
        Assert.True(m_Finished);
        Run("frames 150");
        // With reduced motion on and no world to go on to, the win ends in the fade animation's
        // sprite being shown.
        Assert.True(Host.Find("m_FadeAnimation/m_Sprite").activeSelf);
        Assert.Equal(0, Host.ExceptionCount);
    }

    [Fact]
    public void LeaveForTheMenu_KeepsWhatThePlayerBuilt()
    {
        StartApp();
        DrawRails();
        string grid = Current.SaveUserInput();

        // Leaving for the menu through the keyboard's menu action must keep the drawn grid in the
        // save.
        Run("device keyboard", "press GAME_B_MENU", "frames 200");
        Assert.Equal("menu", Scene);
        // Opening 1-1 again from the map must bring back the same grid, with its one rail.
        Run("click 1-1", "frames 200");
        Assert.Equal("game", Scene);
        Assert.Equal("LVL_W1_L1", Current.Data.name);
        Assert.Equal(grid, Current.SaveUserInput());
        Assert.Equal(1, Current.RailCount);
        Assert.Equal(0, Host.ExceptionCount);
    }

    [Fact]
    public void SaveAndLoadTheLevelSolution_AndAnUnfitSolutionSaysWhy()
    {
        StartApp();
        DrawRails();
        string grid = Current.SaveUserInput();
        // Save writes the drawn grid into the level data's LevelSolution, and Clear empties the
        // grid, so the load below has something to bring back.
        Run("click LevelSolutionUI/m_SaveButton", "click m_ClearButton", "frames 30");
        Assert.Equal(grid, Current.Data.LevelSolution);
        Assert.NotEqual(grid, Current.SaveUserInput());

        Run("click LevelSolutionUI/m_LoadButton", "frames 2");
        Assert.Equal(grid, Current.SaveUserInput());
        Assert.Equal(1, Current.RailCount);

        // A solution that writes out the fixed rail and the locomotive as they stand loads too.
        Current.Data.LevelSolution = Current.Data.LevelStructure.Replace("|R$,,;E!$,,;E!$,,;E!$,,;", "|R$,,;R!$,,;R!$,,;R!$,,;");
        Run("click LevelSolutionUI/m_LoadButton", "frames 2");
        Assert.Equal(0, Current.RailCount);

        List<string> warnings = new List<string>();
        // The logger is swapped to collect warnings while the unfit solution loads, and restored
        // in the finally block.
        Action<LogType, string> log = Host.Log;
        Host.Log = (type, text) => { if (type == LogType.Warning) warnings.Add(text); };
        try
        {
            Current.Data.LevelSolution = "D;D;|D;D;";
            Run("click LevelSolutionUI/m_LoadButton", "frames 2");
        }
        finally
        {
            Host.Log = log;
        }
        // The unfit solution is reported with a "wrong size" warning, and the level then reports
        // three rails.
        Assert.Contains(warnings, w => w.Contains("wrong size"));
        Assert.Equal(3, Current.RailCount);
        Assert.Equal(0, Host.ExceptionCount);
    }
}
