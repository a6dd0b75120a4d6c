// The story's and the credits' jobs (issue 11, jobs 29-31), run through the start's own scene
// building: the saves are made with the game's SaveManager, the input goes in as the start's script
// gives it (Rewired actions and axes, UI events, the legacy mouse).
using ClockStone;
using MoreMountains.NiceVibrations;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using static TestApp;

/// <summary>
/// The collection makes xUnit run these tests one after another with the other "Host" tests, since
/// they all share the static Host, StubInput and the app singleton.
/// </summary>
[Collection("Host")]
public class StoryCreditsJobTests
{
    // ----------------------------------------------------------------------
    private static UIStoryPanel Postcard => App.Story.UIMgr.StoryPanel;
    private static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>A save with the given levels ("world:level", 0-based; world 2 is the credits world) completed.</summary>
    private static string SaveWithCompleted(string language, params string[] levels)
    {
        // Boots once on a fresh folder only to reach the game's LevelSelectData and SaveManager;
        // the caller then boots again on the returned folder.
        string dir = NewSaveDir();
        Boot(dir);
        LevelSelectData data = App.Game.LevelMgr.LevelSelectData;
        foreach (string level in levels)
        {
            string[] wl = level.Split(':');
            // A string with no ':' throws IndexOutOfRangeException and a non-number throws
            // FormatException, before any later level is marked.
            int w = int.Parse(wl[0]);
            // Any world index at or past the count of regular worlds falls to the credits bonus
            // world: with two worlds, "2:0" marks the bonus world's level 0.
            WorldData world = w < data.Worlds.Count ? data.Worlds[w] : data.CreditsBonusWorld;
            App.Save.SetLevelCompleted(world.GetLevelAt(int.Parse(wl[1])));
        }
        App.Save.ClearLevelsQueue();
        // A null language leaves the setting as the boot left it.
        if (language != null)
        {
            App.Settings.Language = language;
        }
        App.Save.Uninitialize();
        return dir;
    }

    /// <summary>
    /// Levels 0 to 2 of worlds 0 and 1, the regular levels these tests treat as every level.
    /// </summary>
    private static readonly string[] BothWorlds = { "0:0", "0:1", "0:2", "1:0", "1:1", "1:2" };

    // ----------------------------------------------------------------------
    [Fact]
    public void Job29_PostcardsFromTheMap_MoveAmongCompletedWorldsByActionButtonAndSwipe_ExitToTheMenu()
    {
        Boot(SaveWithCompleted(null, BothWorlds));
        Click("StoryButton(Clone)");
        Assert.Equal("story", Scene);
        Assert.Equal(0, Postcard.CurrentWorldIndex);

        // The test expects action 37 to raise the world index and action 36 to lower it, clamped
        // to the completed worlds.
        Press(37);
        Assert.Equal(1, Postcard.CurrentWorldIndex);
        Press(37); // no completed world beyond
        Assert.Equal(1, Postcard.CurrentWorldIndex);
        Press(36);
        Assert.Equal(0, Postcard.CurrentWorldIndex);
        Click("m_NextCardButton", 60);
        Assert.Equal(1, Postcard.CurrentWorldIndex);
        // The mouse is placed at the drag's start so the drag handler sees the pointer where the
        // drag begins.
        Host.Input.mousePosition = new Vector3(960f, 540f, 0f);
        StubEvents.Drag(Host.Find("PostcardDragHandler"), new Vector2(960f, 540f), new Vector2(1920f, 540f), 5); // to the right border: previous
        Run("frames 60");
        Assert.Equal(0, Postcard.CurrentWorldIndex);

        // Action 35, given 120 frames for the scene to load, is expected to leave the story for
        // the menu.
        Press(35, 120);
        Assert.Equal("menu", Scene);
        Assert.Equal(0, Host.ExceptionCount);
    }

    [Fact]
    public void Job29_AfterAWorldsLastLevel_ThePostcardOpens_AndAMoveGoesToTheMenu()
    {
        // Every level but "1:2" is done, so finishing that level is what completes world 1.
        Boot(SaveWithCompleted(null, "0:0", "0:1", "0:2", "1:0", "1:1"));
        Click("2-3", 200);
        StubInput.SetActiveController(ControllerType.Mouse);
        // Drags a path over tiles with the mouse, with frames between steps so each move is taken
        // in; the route is the one that solves this level.
        Run("mousetile 3 1", "frames 5", "mousedown 0", "mousetile 4 1", "frames 5", "mousetile 4 2", "frames 5",
            "mousetile 4 3", "frames 5", "mousetile 5 3", "frames 5", "mouseup 0", "frames 5");
        // The 900 frames cover the level's end and the move into the story scene.
        Press(RewiredConsts.Action.GAME_B_EXECUTE, 900);

        Assert.Equal("story", Scene);
        Assert.Equal(1, Postcard.CurrentWorldIndex);
        Assert.False(App.Story.IsShuffleCardsOn);
        // With world 1 the last completed world, no next card is offered.
        Assert.False(Host.Find("m_NextCardButton").activeSelf);
        Press(37, 120);
        Assert.Equal("menu", Scene);
        Assert.Equal(0, Host.ExceptionCount);
    }

    [Fact]
    public void Job30_PettingWithThePointerAndTheGamepadCursor_ChangesTheFace_SoundAndHapticWhileHeld()
    {
        // The second argument boots as Android, the mobile setup whose pet area is pressed below.
        Boot(SaveWithCompleted(null, BothWorlds), true);
        Click("StoryButton(Clone)");
        StoryData story = App.Story.LevelSelectData.Worlds[0].StoryData;

        // Pointer (a finger on the mobile pet area).
        GameObject bigDog = Host.Find("m_BigDogMobilePetButton");
        StubEvents.PointerEnter(bigDog);
        StubEvents.PointerDown(bigDog);
        // Press and hold across 20 frames so face, sound and the continuous haptic all start while
        // the pointer stays down.
        Run("frames 20");
        Assert.Same(story.BigDogPetFaceSprite, Postcard.BigDogFaceImage.sprite);
        Assert.Contains("m_BigDogFaceImage [active] (-200, 0, 0) sprite=\"story_1_bigdogpetface\"", Host.DumpScene()); // what the start's dump shows
        Assert.True(AudioController.IsPlaying("Petting"));
        Assert.True(MMVibrationManager.ContinuousActive);
        StubEvents.PointerUp(bigDog);
        StubEvents.PointerExit(bigDog);
        Run("frames 5");
        Assert.Same(story.BigDogDefaultFaceSprite, Postcard.BigDogFaceImage.sprite);
        Assert.False(AudioController.IsPlaying("Petting"));
        Assert.False(MMVibrationManager.ContinuousActive);

        // Gamepad: the cursor moves onto the small dog (200, -50) and the pet action is held there.
        StubInput.SetActiveController(ControllerType.Joystick);
        // Two frames let the switch to a joystick show the gamepad cursor before it is moved.
        Run("frames 2");
        Assert.True(App.Story.UIMgr.GameCursor.IsGamepadVisible);
        // The axis is set and cleared by hand rather than through Move, which holds it for one
        // frame only; 20 frames right, then 5 down, bring the cursor onto the small dog.
        StubInput.SetAxis(RewiredConsts.Action.STORY_MOVE_CURSOR_HORIZONTAL, 1f);
        Run("frames 20");
        StubInput.SetAxis(RewiredConsts.Action.STORY_MOVE_CURSOR_HORIZONTAL, 0f);
        StubInput.SetAxis(RewiredConsts.Action.STORY_MOVE_CURSOR_VERTICAL, -1f);
        Run("frames 5");
        StubInput.SetAxis(RewiredConsts.Action.STORY_MOVE_CURSOR_VERTICAL, 0f);
        // Held through StubInput rather than the Press helper, which would release it after one
        // frame.
        StubInput.Press(RewiredConsts.Action.STORY_ACTION);
        Run("frames 20");
        Assert.Same(story.SmallDogPetFaceSprite, Postcard.SmallDogFaceImage.sprite);
        Assert.True(AudioController.IsPlaying("Petting"));
        Assert.True(MMVibrationManager.ContinuousActive);
        StubInput.Release(RewiredConsts.Action.STORY_ACTION);
        Run("frames 5");
        Assert.Same(story.SmallDogDefaultFaceSprite, Postcard.SmallDogFaceImage.sprite);
        Assert.False(AudioController.IsPlaying("Petting"));
        Assert.False(MMVibrationManager.ContinuousActive);
        Assert.Equal(0, Host.ExceptionCount);
    }

    [Fact]
    public void Job31_Credits_InTheChosenLanguage_ScrollToTheBonus_LogoTurnsDebugOn_BonusStoryAndExit()
    {
        // "2:0" is the bonus world's first level; Polish is chosen so the credits text can be
        // checked for the language.
        Boot(SaveWithCompleted("pl-PL", "0:0", "0:1", "0:2", "1:0", "1:1", "1:2", "2:0"));
        Click("m_CreditsButton");
        Assert.Equal("credits", Scene);
        UICreditsPanel panel = App.Credits.UIMgr.CreditsPanel;
        string dump = Host.DumpScene();
        Assert.Contains("text=\"Muzyka\"", dump);
        Assert.Contains("text=\"Specjalne podziękowania\"", dump);
        Assert.Contains("text=\"Composer A\\n\"", dump);

        // Clicks with no frames between them; nine leave debug off, the tenth turns it on.
        for (int i = 0; i < 9; i++)
        {
            Click("m_LogoButton", 0);
        }
        Assert.False(App.IsDebugUIOn);
        Click("m_LogoButton", 1);
        Assert.True(App.IsDebugUIOn);

        // The text scrolls by itself and faster with axis 39; at the end the bonus shows.
        float top = panel.transform.Find("ScrollView/Viewport/CreditsDir").position.y;
        Run("frames 60");
        Assert.True(panel.transform.Find("ScrollView/Viewport/CreditsDir").position.y > top + 50f);
        Assert.False(panel.BonusVisible);
        // Holding the scroll axis at -1 for 400 frames carries the text to its end, where the
        // bonus shows.
        StubInput.SetAxis(RewiredConsts.Action.CREDITS_SCROLLVERTICAL, -1f);
        Run("frames 400");
        StubInput.SetAxis(RewiredConsts.Action.CREDITS_SCROLLVERTICAL, 0f);
        Assert.True(panel.BonusVisible);

        Press(RewiredConsts.Action.CREDITS_EXIT_TO_MENU, 120);
        Assert.Equal("menu", Scene);
        Click("m_CreditsButton");
        Click("BonusStoryButton");
        Assert.Equal("story", Scene);
        // Index 2 is the bonus world's postcard.
        Assert.Equal(2, Postcard.CurrentWorldIndex);
        Assert.Equal(0, Host.ExceptionCount);
    }

    [Fact]
    public void Job31_BonusLevelAndStory_LockedUntilEveryLevelIsCompleted_ThenTheBonusLevelOpens()
    {
        // Only world 0 is done, so the bonus level and story stay locked.
        Boot(SaveWithCompleted(null, "0:0", "0:1", "0:2"));
        Click("m_CreditsButton");
        Click("<3");
        Click("BonusStoryButton");
        // The locked story button leaves the credits scene in place and its card hidden.
        Assert.Equal("credits", Scene);
        Assert.False(Host.Find("BonusStoryButton/m_Card").activeSelf);

        // A fresh save with both worlds done; this boot replaces the first app.
        Boot(SaveWithCompleted(null, BothWorlds));
        Click("m_CreditsButton");
        Click("<3");
        Assert.Equal("game", Scene);
        // The heart button now opens level 0 of the credits bonus world.
        Assert.Same(App.Game.LevelMgr.LevelSelectData.CreditsBonusWorld.GetLevelAt(0), App.Game.LevelMgr.CurrentLevel.Data);
        Assert.Equal(0, Host.ExceptionCount);
    }
}
