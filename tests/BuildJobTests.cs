// Playing a level, the build phase (issue 10, jobs 17-22), run through the start's own scene
// building: the input goes in as lines of the start's script (Start.Script), so the mouse finds
// tiles through the camera ray and the keyboard and gamepad through the Rewired actions.
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static TestApp;

[Collection("Host")]
public class BuildJobTests
{
    // ----------------------------------------------------------------------
    private static Level Level => App.Game.LevelMgr.CurrentLevel;
    private static GameUIManager UI => App.Game.UIMgr;
    private static CameraManager Cam => App.Game.CameraMgr;

    /// <summary>Starts the app on a new save (it opens the first level), or on a save with the first levels of world 1 completed and opens the next one from the map.</summary>
    private static void StartApp(int completed = 0)
    {
        string dir = NewSaveDir();
        for (int pass = completed > 0 ? 0 : 1; pass < 2; pass++)
        {
            Boot(dir);
            if (pass == 0)
            {
                for (int i = 0; i < completed; i++)
                {
                    App.Save.SetLevelCompleted(App.Game.LevelMgr.LevelSelectData.Worlds[0].GetLevelAt(i));
                }
                App.Save.ClearLevelsQueue();
                App.Save.Uninitialize();
            }
        }
        if (completed > 0)
        {
            Run("click 1-" + (completed + 1), "frames 200");
        }
        Assert.Equal("game", SceneManager.GetActiveScene().name);
    }

    /// <summary>Holds the left mouse button over the cells in turn.</summary>
    private static void Draw(params int[] xy)
    {
        Run("mousetile " + xy[0] + " " + xy[1], "mousedown 0", "frames 3");
        for (int i = 2; i < xy.Length; i += 2)
        {
            Run("mousetile " + xy[i] + " " + xy[i + 1], "frames 3");
        }
        Run("mouseup 0", "frames 3");
    }

    private static void Step(string axis, int value)
    {
        Run("axis " + axis + " " + value, "frames 1", "axis " + axis + " 0", "frames 10");
    }

    private static ETileType Type(int x, int y) => Level.GetTile(x, y).Type;
    private static ARailTile Rail(int x, int y) => Level.GetTile(x, y) as ARailTile;
    private static string RailLabel => Text("m_BuildModeToggle/m_CountLabel");

    // ----------------------------------------------------------------------
    [Fact]
    public void LoadALevel_ShowsItsGridCountsCameraAndTutorial_AndBringsBackWhatWasBuilt()
    {
        StartApp();

        Assert.Equal((5, 3), (Level.XSize, Level.YSize));
        Assert.Equal(ETileType.Locomotive, Type(4, 1));
        Assert.Equal("1", Text("Car_0_0/m_IDLabel"));
        Assert.Equal("3", RailLabel);
        Assert.False(Host.Find("m_SemaphoreButton").activeSelf);
        Assert.Equal(new Vector3(2.5f, 0f, -1f), Cam.Pivot.position);
        Assert.Equal(5 * 0.55f, Camera.main.orthographicSize, 3);
        Assert.Equal(2.5f, Camera.main.transform.position.x, 3);
        AUITutorialPanel tutorial = Host.Find("TutorialDrawRails(Clone)").GetComponent<AUITutorialPanel>();
        Assert.True(tutorial.IsVisible);

        Draw(1, 1, 2, 1, 3, 1);
        Assert.False(tutorial.IsVisible); // its path is laid
        Run("mousetile 3 1", "mousedown 1", "frames 3", "mouseup 1", "frames 3");
        Run("press GAME_B_MENU", "frames 200", "click 1-1", "frames 200");

        Assert.Equal(ETileType.Rail, Type(2, 1));
        Assert.Equal(ETileType.Empty, Type(3, 1));
        Assert.Equal("1", RailLabel);
        Assert.True(UI.TopLeftPanel.ClearButton.IsInteractable());
        Assert.False(UI.TopLeftPanel.UndoButton.IsInteractable());
        Assert.True(Host.Find("TutorialDrawRails(Clone)").GetComponent<AUITutorialPanel>().IsVisible);

        // Loading waits a frame in the load state, then hands over to play.
        var flow = App.Game.Flow.FSM;
        App.Game.Flow.SafeLoadLevel(Level.Data);
        Assert.Equal((int)EStateID.LevelLoad, flow.CurrentStateId);
        Run("frames 2");
        Assert.Equal((int)EStateID.LevelPlay, flow.CurrentStateId);
        Assert.Equal(0, Host.ExceptionCount);
    }

    [Fact]
    public void BuildRails_DrawJoinAndTurn_FlipATriple_StopAtZero_EraseThreeWays()
    {
        StartApp(completed: 1); // level 1-2: five rails, a fixed rail at (0, 0)

        Draw(0, 1, 1, 1, 2, 1);
        Assert.Equal(ERailVariant.Straight, Rail(1, 1).RailVariant);
        Assert.Equal("2", RailLabel);
        Draw(1, 0, 1, 1); // turns towards the fixed rail and makes (1, 1) a triple
        Assert.Equal(ERailVariant.Corner, Rail(1, 0).RailVariant);
        Assert.True(Rail(1, 0).CheckOpenDirections(Rail(0, 0)));
        Assert.Equal(ERailVariant.Triple, Rail(1, 1).RailVariant);
        bool left = Rail(1, 1).TripleLeftTurn;
        Draw(1, 1); // a tap flips it; undo takes the flip back
        Assert.NotEqual(left, Rail(1, 1).TripleLeftTurn);
        Run("press GAME_B_UNDO", "frames 3");
        Assert.Equal(left, Rail(1, 1).TripleLeftTurn);
        Draw(1, 1); // the flip is part of the build: kept after a run and in the saved build
        Run("press GAME_B_EXECUTE", "frames 100", "press GAME_B_EXECUTE", "frames 100");
        Assert.NotEqual(left, Rail(1, 1).TripleLeftTurn);
        Run("press GAME_B_MENU", "frames 200", "click 1-2", "frames 200");
        Assert.NotEqual(left, Rail(1, 1).TripleLeftTurn);

        // Keyboard: the marker moves by steps; holding interact lays the last rail, then no more.
        Run("device keyboard", "frames 2");
        Step("MOVEVERTICAL", -1);
        Step("MOVEHORIZONTAL", 1);
        Assert.Equal(new Vector2Int(2, 0), App.Game.LevelMgr.CurrentSelectedTile.Position);
        Run("hold GAME_B_INTERACT", "frames 3");
        Step("MOVEHORIZONTAL", 1);
        Run("release GAME_B_INTERACT", "frames 3");
        Assert.Equal(ETileType.Rail, Type(2, 0));
        Assert.Equal(ETileType.Empty, Type(3, 0));
        Assert.Equal("0", RailLabel);

        // Erase: the remove action, the right mouse button, the touch place/erase toggle.
        Step("MOVEVERTICAL", 1);
        Step("MOVEHORIZONTAL", -1);
        Run("hold GAME_B_REMOVE", "frames 3", "release GAME_B_REMOVE", "frames 3");
        Assert.Equal(ETileType.Empty, Type(2, 1));
        Run("device mouse", "mousetile 2 0", "mousedown 1", "frames 3", "mouseup 1", "frames 3");
        Assert.Equal(ETileType.Empty, Type(2, 0));
        Run("device touch", "click m_BuildModeToggle", "frames 2");
        Draw(0, 1);
        Assert.Equal(ETileType.Empty, Type(0, 1));
        Assert.Equal("3", RailLabel);
        Assert.Equal(0, Host.ExceptionCount);
    }

    [Fact]
    public void BuildRails_ATappedRailLinesUpWithANeighbourOpenTowardsIt_NotWithAClosedSide()
    {
        StartApp(completed: 2); // level 1-3: the switch at (3, 1) opens left, right and down
        Draw(3, 2);
        Assert.Equal(1, Rail(3, 2).Rotation % 2);
        Draw(3, 0);
        Assert.Equal(0, Rail(3, 0).Rotation % 2);
        Assert.Equal(0, Host.ExceptionCount);
    }

    [Fact]
    public void RailCounter_LaidThenErasedAtOnce_ReturnsToItsSize()
    {
        StartApp();
        Run("mousetile 1 1", "mousedown 0", "frames 1", "mouseup 0", "frames 1", "mousedown 1", "frames 3", "mouseup 1", "frames 60");
        Assert.Equal("3", RailLabel);
        Assert.Equal(1f, Host.Find("m_BuildModeToggle/m_CountLabelTransform").transform.localScale.x);
        Assert.Equal(0, Host.ExceptionCount);
    }

    [Fact]
    public void Semaphores_PlaceByDragFromTheButton_MoveRemove_AndByKeyboard()
    {
        StartApp(completed: 2); // level 1-3: a switch (triple) at (3, 1), one semaphore
        Draw(1, 1, 2, 1, 3, 1);
        Draw(3, 1, 3, 2);
        string label = "m_SemaphoreButton/m_CountLabel";
        Assert.Equal("1", Text(label));

        // Mouse: press the button, release over a rail that can't hold one, then over one that can.
        string button = "BottomLeftPanel/m_SemaphoreButton";
        foreach (string tile in new[] { "mousetile 1 1", "mousetile 2 1" })
        {
            Run("hover " + button, "mousedown 0", "frames 1", "click " + button, "unhover " + button);
            Run(tile, "frames 5", "mouseup 0", "frames 5");
        }
        Assert.Equal(ETileType.Rail, Type(1, 1));
        Assert.Equal(ETileType.Semaphore, Type(2, 1));
        Assert.Equal("0", Text(label));

        Draw(2, 1, 3, 2); // drag it over
        Assert.Equal(ETileType.Rail, Type(2, 1));
        Assert.Equal(ETileType.Semaphore, Type(3, 2));
        Run("mousetile 3 2", "mousedown 1", "frames 3", "mouseup 1", "frames 3");
        Assert.Equal(ETileType.Rail, Type(3, 2));
        Assert.Equal("1", Text(label));

        // Keyboard on the selected rail (3, 2); with none left the action no longer opens the mode.
        Run("device keyboard", "frames 2", "hold GAME_B_SEMAPHORE", "frames 3", "release GAME_B_SEMAPHORE", "frames 3");
        Run("hold GAME_B_INTERACT", "frames 3", "release GAME_B_INTERACT", "frames 3");
        Assert.Equal(ETileType.Semaphore, Type(3, 2));
        Assert.Equal("0", Text(label));
        Run("press GAME_B_SEMAPHORE", "frames 3");
        Assert.Null(App.Game.LevelMgr.SemaphoreGizmo);
        Assert.Equal(0, Host.ExceptionCount);
    }

    [Fact]
    public void UndoStepByStepAndClear_ButtonsEnabledOnlyWithSomethingToUndo()
    {
        StartApp();
        LanreTec.UIButton undo = UI.TopLeftPanel.UndoButton;
        LanreTec.UIButton clear = UI.TopLeftPanel.ClearButton;
        Assert.False(undo.IsInteractable() || clear.IsInteractable());
        Run("click m_UndoButton", "press GAME_B_UNDO", "frames 3"); // nothing to undo
        Assert.Equal("3", RailLabel);

        Draw(1, 1, 2, 1);
        Draw(3, 1);
        Assert.True(undo.IsInteractable() && clear.IsInteractable());
        Run("click m_UndoButton", "frames 3");
        Assert.Equal((ETileType.Rail, ETileType.Empty), (Type(2, 1), Type(3, 1)));
        Assert.Equal("1", RailLabel);
        Run("device keyboard", "press GAME_B_UNDO", "frames 3");
        Assert.Equal((ETileType.Empty, ETileType.Empty), (Type(1, 1), Type(2, 1)));
        Assert.Equal("3", RailLabel);
        Assert.False(undo.IsInteractable());
        Assert.True(clear.IsInteractable());

        Run("device mouse");
        Draw(1, 1, 2, 1, 3, 1);
        Run("click m_ClearButton", "frames 3");
        Assert.Equal((ETileType.Empty, ETileType.Empty, ETileType.Empty), (Type(1, 1), Type(2, 1), Type(3, 1)));
        Assert.Equal("3", RailLabel);
        Assert.False(undo.IsInteractable() || clear.IsInteractable());
        Draw(1, 1);
        Run("press GAME_B_CLEAR", "frames 3");
        Assert.Equal(ETileType.Empty, Type(1, 1));
        Assert.Equal(0, Host.ExceptionCount);
    }

    [Fact]
    public void Hint_ShowsSolutionTilesThatDiffer_FollowsEdits_NoneWithHintsOff()
    {
        StartApp();
        Assert.Equal(0f, HintButtonY);
        Draw(1, 1);
        Run("click HintButton", "frames 3");
        Assert.Equal(new[] { 2, 3 }, Hints()); // (1, 1) already matches the solution

        Draw(2, 1);
        Assert.Equal(new[] { 3 }, Hints());
        Run("press GAME_B_UNDO", "frames 3");
        Assert.Equal(new[] { 2, 3 }, Hints());

        App.Settings.IsHintsOn = false; // as the accessibility panel's toggle sets it
        Run("press GAME_B_MENU", "frames 200", "click 1-1", "frames 200", "press GAME_B_HINT", "frames 3");
        Assert.Empty(Hints());
        Assert.True(HintButtonY > 0f); // slid out of view
        Assert.Equal(0, Host.ExceptionCount);
    }

    private static float HintButtonY => Host.Find("HintButton/m_AnimContainer").GetComponent<RectTransform>().anchoredPosition.y;

    private static int[] Hints()
    {
        System.Collections.Generic.List<int> xs = new System.Collections.Generic.List<int>();
        foreach (HintTile hint in UnityEngine.Object.FindObjectsOfType<HintTile>())
        {
            Assert.Equal(1, hint.Position.y);
            xs.Add(hint.Position.x);
        }
        xs.Sort();
        return xs.ToArray();
    }

    [Fact]
    public void Camera_PansAndZoomsByMouseAndPadWithinBounds_MarkerAndCursorFollowTheDevice()
    {
        StartApp();
        Run("device mouse", "mousetile 2 1", "frames 2");
        Assert.Equal(new Vector3(2f, 0f, -1f), App.Game.LevelMgr.SelectionMarker.transform.position);
        Assert.True(Host.Find("m_SelectionMarker/m_Pivot").activeSelf);
        Assert.Equal(Input.mousePosition, UI.GameCursor.transform.position);
        Assert.True(Host.Find("GameCursor/m_Image").GetComponent<UnityEngine.UI.Image>().enabled);

        // Middle button drag to the left moves the view right, past the bounds, which pull it back on release.
        Run("mouse 960 540", "mousedown 2", "frames 1");
        for (int x = 930; x > 0; x -= 30)
        {
            Run("mouse " + x + " 540", "frames 1");
        }
        Assert.True(Cam.Pivot.position.x > Cam.Bounds.max.x);
        Run("mouseup 2", "frames 2");
        Assert.Equal(Cam.Bounds.max.x, Cam.Pivot.position.x, 3);
        float size = Camera.main.orthographicSize;
        Run("scroll 1", "frames 1", "scroll 0", "frames 1");
        Assert.True(Camera.main.orthographicSize < size - 0.1f);

        // Gamepad: the right stick pans, the triggers zoom; the cursor hides, the marker steps.
        Run("device gamepad", "axis CAMERAVERTICAL 1", "frames 240");
        Assert.True(Cam.Pivot.position.z < Cam.Bounds.min.z);
        Run("axis CAMERAVERTICAL 0", "frames 2");
        Assert.Equal(Cam.Bounds.min.z, Cam.Pivot.position.z, 3);
        size = Camera.main.orthographicSize;
        Run("axis GAME_B_ZOOMOUT 1", "frames 10", "axis GAME_B_ZOOMOUT 0", "frames 1");
        Assert.True(Camera.main.orthographicSize > size + 0.1f);
        Assert.False(Host.Find("GameCursor/m_Image").GetComponent<UnityEngine.UI.Image>().enabled);
        Vector3 marker = App.Game.LevelMgr.SelectionMarker.transform.position;
        Step("MOVEHORIZONTAL", 1);
        Assert.Equal(marker + Vector3.right, App.Game.LevelMgr.SelectionMarker.transform.position);
        Assert.Equal(0, Host.ExceptionCount);
    }
}
