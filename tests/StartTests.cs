// The start: from an empty save the intro opens the first level; from a save holding a completed
// level it opens the main menu. Both run through the start's own scene building.
using LanreTec;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static TestApp;

[Collection("Host")]
public class StartTests
{
    // ----------------------------------------------------------------------
    [Fact]
    public void EmptySaveOpensTheFirstLevel()
    {
        Boot(NewSaveDir());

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
        Boot(dir);
        SaveManager save = ASISingleton<AppManager>.Instance.Save;
        save.SetLevelCompleted(ASISingleton<AppManager>.Instance.Game.LevelMgr.CurrentLevel.Data);
        save.Uninitialize();

        Boot(dir);

        Assert.Equal("menu", SceneManager.GetActiveScene().name);
        Assert.NotNull(ASISingleton<AppManager>.Instance.Menu);
        Assert.Equal(0, Host.ExceptionCount);
    }
}
