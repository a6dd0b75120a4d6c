// The main menu's jobs (issue 9, jobs 2-8), run through the start's own scene building: the saves
// are made with the game's SaveManager, the input goes in as the start's script gives it.
using System;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static TestApp;

/// <summary>
/// Every class in the "Host" collection shares the static App and Host, and xUnit runs tests of one
/// collection one at a time, so the tests never overlap on that state.
/// </summary>
[Collection("Host")]
public class MenuJobTests
{
    // ----------------------------------------------------------------------
    private static UILevelSelectPanel Map => App.Menu.UIMgr.LevelSelectPanel;
    /// <summary>
    /// Worlds are compared with Assert.Same, so a test passes only when the map holds this exact
    /// WorldData instance.
    /// </summary>
    private static WorldData World(int i) => App.Menu.LevelSelectData.Worlds[i];
    private static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>A save with the first levels of world 1 completed (the intro's first level is the last played).</summary>
    private static string SaveWithCompleted(int levels, bool keepQueue = false)
    {
        // Builds the save in its own fresh directory and hands the directory back for the caller
        // to Boot on again.
        string dir = NewSaveDir();
        Boot(dir);
        SaveManager save = App.Save;
        // GetLevelAt(i) counts from the start of world 1, so levels = 3 completes its first three
        // levels, which also opens world 2's first level, 2-1, for the tests.
        for (int i = 0; i < levels; i++)
        {
            save.SetLevelCompleted(App.Game.LevelMgr.LevelSelectData.Worlds[0].GetLevelAt(i));
        }
        // Completions are kept on the levels queue, and the menu plays that queue on its next
        // start; clearing it here lets a test see the map already settled, while keepQueue leaves
        // them to be played.
        if (!keepQueue)
        {
            save.ClearLevelsQueue();
        }
        // The save is uninitialized before the directory is returned, so the caller's next Boot
        // starts from what was written.
        save.Uninitialize();
        return dir;
    }

    /// <summary>
    /// Looks the button up by object name under the host, so it throws if the button or its
    /// m_ButtonSpriteRenderer child is absent.
    /// </summary>
    private static string Sprite(string button) => Host.Find(button + "/m_ButtonSpriteRenderer").GetComponent<Image>().sprite.name;
    /// <summary>
    /// The level name of the button under the selection marker, which only keyboard or gamepad play
    /// moves.
    /// </summary>
    private static string Marked => Map.ButtonSelectionMarker.CurrentButton.Level.name;

    // ----------------------------------------------------------------------
    [Fact]
    public void BackToTheMenuFromALevelAStoryAndTheCredits_ShowsTheWorldLastPlayed()
    {
        // With three levels done, 2-1 is open; playing it makes world 2 (index 1) the last played.
        Boot(SaveWithCompleted(3));
        Click("2-1");
        Assert.Equal("game", Scene);

        Click("m_MenuButton");
        Assert.Equal("menu", Scene);
        // Each return to the menu below, from the game, from a story and from the credits, must
        // land on that same world.
        Assert.Same(World(1), Map.CurrentWorld);

        Click("StoryButton(Clone)");
        Assert.Equal("story", Scene);
        Click("m_ExitButtonTopLeft");
        Assert.Equal("menu", Scene);
        Assert.Same(World(1), Map.CurrentWorld);

        Click("m_CreditsButton");
        Assert.Equal("credits", Scene);
        Click("ExitButton");
        Assert.Equal("menu", Scene);
        Assert.Same(World(1), Map.CurrentWorld);
        // The host counts every exception logged during the test, so this checks that the whole
        // round trip raised none.
        Assert.Equal(0, Host.ExceptionCount);
    }

    [Fact]
    public void Map_ShowsTheSavesLocks_BrowsesWorldsAndLevels_RefusesALockedLevel()
    {
        Boot(SaveWithCompleted(1));
        // A keyboard controller makes the map show the selection marker that Marked reads; the 10
        // frames let the map build.
        StubInput.SetActiveController(ControllerType.Keyboard);
        Run("frames 10");

        // Only 1-1 is done, so 1-2 is open, its bonus 1-2A and the next level 1-3 are still
        // locked.
        Assert.Equal("m_BaseCompleteSprite", Sprite("1-1"));
        Assert.Equal("m_BaseUnlockedSpriteLeft", Sprite("1-2"));
        Assert.Equal("m_BonusLockedSprite", Sprite("1-2A"));
        Assert.Equal("m_BaseLockedSprite", Sprite("1-3"));
        UIWorldButton[] worlds = Children<UIWorldButton>("TopPanel");
        // The ring colour marks the world's state: cyan for the selected, unlocked world 1, gray
        // for the locked world 2.
        Assert.Equal(Color.cyan, worlds[0].transform.Find("m_Ring").GetComponent<Image>().color); // selected, unlocked
        Assert.Equal(Color.gray, worlds[1].transform.Find("m_Ring").GetComponent<Image>().color); // locked
        Vector2[] places = Children<AUILevelSelectButton>("LevelButtons").Select(b => b.RectTransform.anchoredPosition).ToArray();
        // Distinct uses Vector2 equality, so any two buttons or postcards on the same anchored
        // position would bring the count below 13.
        Assert.Equal(13, places.Distinct().Count()); // each level button and postcard has a place of its own

        // Keyboard: from the last played level right to the next ones, up to the bonus level.
        Assert.Equal("LVL_W1_L1", Marked);
        // Action 14 with a positive axis moves the marker right, from 1-1 to 1-2; action 15 then
        // steps up to the bonus 1-2B and back down.
        Move(14, 1f);
        Assert.Equal("LVL_W1_L2", Marked);
        Move(15, 1f);
        Assert.Equal("LVL_W1_L2B", Marked);
        Move(15, -1f);
        Move(14, 1f);
        Assert.Equal("LVL_W1_L3", Marked);
        // 17 is the action SettingsJobTests names SELECT; pressed on the locked 1-3 it must leave
        // the menu open.
        Press(17);
        Assert.Equal("menu", Scene);

        // Next and previous world by action (the map slides there), by the shuffle buttons and by a world button.
        float world1X = Map.Panel.anchoredPosition.x;
        Press(22);
        Assert.Same(World(1), Map.CurrentWorld);
        Assert.Equal("LVL_W2_L1", Marked);
        Assert.True(Map.Panel.anchoredPosition.x < world1X - 100f);
        Press(23);
        Assert.Same(World(0), Map.CurrentWorld);
        // The last argument is a precision of one decimal, which allows for the slide easing to a
        // stop.
        Assert.Equal(world1X, Map.Panel.anchoredPosition.x, 1);
        // The 60 frames after each click let the slide finish before the world is checked.
        Click("TopPanel/m_RightShuffleButton", 60);
        Assert.Same(World(1), Map.CurrentWorld);
        Click("TopPanel/WorldButton(Clone)/m_Button", 60);
        Assert.Same(World(0), Map.CurrentWorld);
        Assert.Equal(0, Host.ExceptionCount);
    }

    [Fact]
    public void MapDrag_WithASecondFinger_NeitherJumpsNorKeepsDragMode()
    {
        // A first one-finger drag of 100 pixels left in 5 steps, and 60 frames for the map to
        // settle, come before the two-finger cases.
        Boot(SaveWithCompleted(1));
        GameObject drag = Host.Find("PanelDrag");
        Vector2 p = new Vector2(960f, 540f);
        StubEvents.Drag(drag, p, p + new Vector2(-100f, 0f), 5);
        Run("frames 60");

        // Begun with two fingers, one lifts: the drag moves the map from where it began.
        float x = Map.Panel.anchoredPosition.x;
        // Two fingers are put down and one is lifted before the drag starts, so the drag runs on a
        // single finger.
        Host.Input.SetTouch(0, p);
        Host.Input.SetTouch(1, p);
        Run("frames 1");
        Host.Input.ReleaseTouch(1);
        StubEvents.Drag(drag, p, p + new Vector2(50f, 0f), 5);
        // A drag of 50 pixels to the right must move the map by at least 1 and at most 50 units
        // from x, so it neither jumps nor stays still.
        Assert.InRange(Map.Panel.anchoredPosition.x, x + 1f, x + 50f);

        // Ended with a second finger down: drag mode ends, so the map slides to the next world.
        Host.Input.ReleaseTouch(0);
        Run("frames 60");
        Host.Input.SetTouch(0, p);
        Run("frames 1");
        // The second finger comes down after the first, right before the drag, and both are lifted
        // after it.
        Host.Input.SetTouch(1, p);
        StubEvents.Drag(drag, p, p + new Vector2(-50f, 0f), 5);
        Host.Input.ReleaseTouch(0);
        Host.Input.ReleaseTouch(1);
        // If drag mode were still on, the shuffle click would not take the map to world 2.
        Click("TopPanel/m_RightShuffleButton", 60);
        Assert.Same(World(1), Map.CurrentWorld);
        Assert.Equal(0, Host.ExceptionCount);
    }

    [Fact]
    public void StartALevelFromTheMap_OpensItAndSavesItAsLastPlayed()
    {
        Boot(SaveWithCompleted(1));
        Click("1-2");

        Assert.Equal("game", Scene);
        Assert.Equal("LVL_W1_L2", App.Game.LevelMgr.CurrentLevel.Data.name);
        // The save's LastPlayed is written as soon as the level is started, with no run or win
        // needed.
        Assert.Equal("LVL_W1_L2", App.Save.LastPlayed);
        Assert.Equal(0, Host.ExceptionCount);
    }

    [Fact]
    public void NewCompletions_PlayInTurn_ThenTheNextUnlockedLevelIsHighlighted()
    {
        // keepQueue leaves the three completions queued, so the menu plays them once it starts.
        string dir = SaveWithCompleted(3, keepQueue: true);
        int sounds = 0;
        bool pulsed = false;
        // The host's logger is swapped for a counter of LevelSelectComplete messages, one for each
        // completion played, and the finally block puts it back so later tests log as before.
        Action<LogType, string> log = Host.Log;
        Host.Log = (type, message) => { if (message.Contains("LevelSelectComplete")) sounds++; };
        try
        {
            // The start is driven step by step instead of through Boot, so the map can be checked
            // after only 10 frames, while 1-3 still shows as unlocked because its completion has
            // not played yet.
            Host.Reset();
            StubInput.SetActiveController(ControllerType.Keyboard);
            Host.PersistentDataPath = dir;
            Start.Scenes.Register();
            SceneManager.LoadScene(0);
            Run("frames 10");
            Assert.Equal("m_BaseUnlockedSpriteLeft", Sprite("1-3"));
            // Over 240 frames, pulsed keeps whether 2-1 was ever scaled above 1.05, which is the
            // highlight of the next unlocked level.
            for (int i = 0; i < 240; i++)
            {
                Host.RunFrame();
                pulsed |= Host.Find("2-1").transform.localScale.x > 1.05f;
            }
        }
        finally
        {
            Host.Log = log;
        }

        // Three sounds for the three queued completions, and the queue must be empty once they
        // have played.
        Assert.Equal(3, sounds);
        Assert.Equal("m_BaseCompleteSprite", Sprite("1-3"));
        Assert.True(App.Save.IsLevelsQueueEmpty());
        Assert.Same(World(1), Map.CurrentWorld);
        Assert.Equal("LVL_W2_L1", Marked);
        Assert.True(pulsed);
        Assert.Equal(0, Host.ExceptionCount);
    }

    [Fact]
    public void APostcardOpens_OnlyOnceItsWorldIsCompleted()
    {
        Boot(SaveWithCompleted(3));
        // The postcards are the UIStoryButton children of LevelButtons, in world order: stories[0]
        // is world 1's, which three completions finish, and stories[1] is world 2's.
        UIStoryButton[] stories = Children<UIStoryButton>("LevelButtons");

        // World 2 is not completed, so its postcard must leave the menu open even after 120
        // frames.
        StubEvents.PointerClick(stories[1].gameObject);
        Run("frames 120");
        Assert.Equal("menu", Scene);

        StubEvents.PointerClick(stories[0].gameObject);
        Run("frames 120");
        Assert.Equal("story", Scene);
        Assert.Equal(0, App.Story.UIMgr.StoryPanel.CurrentWorldIndex);
        Assert.Equal(0, Host.ExceptionCount);
    }

    [Fact]
    public void CreditsOpen_ByTheButtonAndByAction27()
    {
        Boot(SaveWithCompleted(1));
        Click("m_CreditsButton");
        Assert.Equal("credits", Scene);
        Click("ExitButton");
        Assert.Equal("menu", Scene);

        // The second argument is the number of frames run after the press, enough for the credits
        // scene to load.
        Press(27, 120);
        Assert.Equal("credits", Scene);
        Assert.Equal(0, Host.ExceptionCount);
    }

    [Fact]
    public void Quit_AsksFirst_CancelReturnsToTheMap_ConfirmQuits()
    {
        Boot(SaveWithCompleted(1));
        GameObject panel = Host.Find("ExitAppConfirmPanel");

        // Action 18 opens the quit confirmation, and 21, named CANCEL in SettingsJobTests, closes
        // it without asking the host to quit.
        Press(18, 30);
        Assert.True(panel.activeSelf);
        Press(21, 30);
        Assert.False(panel.activeSelf);
        Assert.False(Host.QuitRequested);

        Click("m_ExitButton", 30);
        Assert.True(panel.activeSelf);
        // Host.QuitRequested records the app's quit call, so the test can check it without the
        // host stopping.
        Click("ExitAppConfirmPanel/m_ConfirmButton/m_Button", 30);
        Assert.True(Host.QuitRequested);
        Assert.Equal(0, Host.ExceptionCount);
    }
}
