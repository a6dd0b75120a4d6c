// Rules of the input names, the tutorial conditions and the settings navigation.
using Rewired;
using UnityEngine;
using Xunit;
using static TestApp;

[Collection("Host")]
public class InputAndFormTests
{
    [Fact]
    public void TutorialComparisons_CompareValueWithReference()
    {
        Assert.True(ComparisonHelper.Compare(EComparison.Equal, 2, 2) && !ComparisonHelper.Compare(EComparison.NotEqual, 2, 2));
        Assert.True(ComparisonHelper.Compare(EComparison.Less, 1, 2) && !ComparisonHelper.Compare(EComparison.Less, 2, 2));
        Assert.True(ComparisonHelper.Compare(EComparison.LessOrEqual, 2, 2) && ComparisonHelper.Compare(EComparison.Greater, 3, 2));
        Assert.False(ComparisonHelper.Compare(EComparison.GreaterOrEqual, 1, 2));
        Assert.True((ETutorialDisplayState.BuildRail | ETutorialDisplayState.BuildSemaphore).HasFlag(ETutorialDisplayState.BuildSemaphore));
    }

    [Fact]
    public void MouseUser_PointerMode_ReachesTheBuildStatePointerBranch()
    {
        Boot(NewSaveDir(), frames: 0); // an empty save starts the first level
        Host.Input.mousePosition = Vector3.zero; // a screen corner, over no tile
        StubInput.SetActiveController(ControllerType.Mouse);

        // The pointer branch of LevelPlayBuildState selects the tile under the pointer: none here,
        // while the level's initial selection stays the last valid one.
        LevelManager levelMgr = null;
        Host.RunFrame();
        RunUntil(() =>
        {
            levelMgr = AppManager.Instance.Game != null ? AppManager.Instance.Game.LevelMgr : null;
            return levelMgr != null && levelMgr.LastValidSelectedTile != null && levelMgr.CurrentSelectedTile == null;
        }, 2999);
        Assert.Equal(EInputDevice.Mouse, AppManager.Instance.Input.CurrentDevice);
        Assert.Equal(EInputMode.Pointer, AppManager.Instance.Input.CurrentMode);
        Assert.NotNull(levelMgr.LastValidSelectedTile);
        Assert.Null(levelMgr.CurrentSelectedTile);

        // The keyboard takes the selection branch, which keeps the last valid tile selected.
        StubInput.SetActiveController(ControllerType.Keyboard);
        Host.RunFrames(2);
        Assert.Equal(EInputMode.Selection, AppManager.Instance.Input.CurrentMode);
        Assert.Same(levelMgr.LastValidSelectedTile, levelMgr.CurrentSelectedTile);
        Assert.Equal(0, Host.ExceptionCount);
    }

    static UISettingsCategoryButton Category(SettingsForm form, AUISettingsPanel panel)
    {
        var button = new GameObject("Category").AddComponent<UISettingsCategoryButton>();
        Start.Scenes.Set(button, "m_Panel", panel);
        form.Categories.Add(button);
        return button;
    }

    [Fact]
    public void SettingsNavigation_MovesOverAPanelsButtons()
    {
        Host.Reset();
        var form = new GameObject("Form").AddComponent<SettingsForm>();
        var panel = new GameObject("Accessibility").AddComponent<UIAccessibilityPanel>();
        string[] toggles = { "m_ReduceMotionToggle", "m_ColorAccessibilityToggle", "m_FocusModeToggle", "m_HintsToggle" };
        var buttons = new UISettingsToggle[toggles.Length];
        for (int i = 0; i < toggles.Length; i++)
        {
            buttons[i] = new GameObject(toggles[i]).AddComponent<UISettingsToggle>();
            Start.Scenes.Set(panel, toggles[i], buttons[i]);
        }
        var sound = new GameObject("Sound").AddComponent<UISoundPanel>();
        var soundShuffle = new GameObject("Music").AddComponent<UISettingsShuffle>();
        Start.Scenes.Set(sound, "m_MusicShuffle", soundShuffle);
        Start.Scenes.Set(sound, "m_SFXShuffle", new GameObject("SFX").AddComponent<UISettingsShuffle>());
        UISettingsCategoryButton first = Category(form, panel);
        UISettingsCategoryButton second = Category(form, sound);
        form.CurrentCategory = first;

        var nav = new GameObject("Nav").AddComponent<SettingsNavigationController>();
        nav.SetForm(form);
        nav.Initialize();
        Assert.Same(buttons[0], nav.CurrentSelection);

        nav.SetSelection(+1);
        nav.SetSelection(+1);
        Assert.Same(buttons[2], nav.CurrentSelection);
        nav.SetSelection(+2); // left/right does not move off a toggle
        Assert.Same(buttons[2], nav.CurrentSelection);
        for (int i = 0; i < 5; i++) nav.SetSelection(+1);
        Assert.Same(buttons[3], nav.CurrentSelection); // stops at the last button

        nav.SetCategory(+1);
        Assert.Same(second, nav.CurrentCategory);
        Assert.Same(soundShuffle, nav.CurrentSelection);
        nav.SetCategory(+1); // wraps around
        Assert.Same(first, nav.CurrentCategory);
    }
}
