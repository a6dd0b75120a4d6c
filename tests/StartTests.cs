// The start: from an empty save the intro opens the first level; from a save holding a completed
// level it opens the main menu. Both run through the start's own scene building.
using System;
using System.IO;
using LanreTec;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[Collection("Host")]
public class StartTests
{
    // ----------------------------------------------------------------------
    private static string NewSaveDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "start-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    private static void StartApp(string saveDir)
    {
        Host.Reset();
        Host.PersistentDataPath = saveDir;
        Host.SetPlatform(RuntimePlatform.WindowsPlayer, false, false);
        Start.Scenes.Register();
        SceneManager.LoadScene(0);
        Host.RunFrames(120);
    }

    // ----------------------------------------------------------------------
    [Fact]
    public void EmptySaveOpensTheFirstLevel()
    {
        StartApp(NewSaveDir());

        Assert.Equal("game", SceneManager.GetActiveScene().name);
        Level level = ASISingleton<AppManager>.Instance.Game.LevelMgr.CurrentLevel;
        Assert.NotNull(level);
        Assert.Equal("LVL_W1_L1", level.Data.name);
        Assert.Equal(0, Host.ExceptionCount);
    }

    [Fact]
    public void SaveWithACompletedLevelOpensTheMenu()
    {
        string dir = NewSaveDir();
        StartApp(dir);
        SaveManager save = ASISingleton<AppManager>.Instance.Save;
        save.SetLevelCompleted(ASISingleton<AppManager>.Instance.Game.LevelMgr.CurrentLevel.Data);
        save.Uninitialize();

        StartApp(dir);

        Assert.Equal("menu", SceneManager.GetActiveScene().name);
        Assert.NotNull(ASISingleton<AppManager>.Instance.Menu);
        Assert.Equal(0, Host.ExceptionCount);
    }
}
