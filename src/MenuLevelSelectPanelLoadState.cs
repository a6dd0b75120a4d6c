/*
 * Prepares the level-select screen. On entry it locks camera input, listens for the end of the
 * level-buttons animation, builds the level panel and the top panel from LevelSelectData, centres
 * the last played world and sets the review button's visibility. OnFinished is raised when the
 * animation ends. Leaving unbinds, unlocks the camera and drops the input reference.
 */
using UnityEngine;
using LanreTec;


public class MenuLevelSelectPanelLoadState : AGameState
{
    UILevelSelectPanel m_LevelSelectPanel;
    InputManager m_InputMgr;  
    MenuUIManager m_UI;
    MenuManager m_MenuMgr;
    public readonly AEvent OnFinished = new AEvent();

    public MenuLevelSelectPanelLoadState() : base(EStateID.MenuLevelSelectPanelLoad)
    {

    }

    protected override void HandleEnter(AState prevState)
    {
        //Global
        m_InputMgr = AppManager.Instance.Input;
        m_MenuMgr = AppManager.Instance.Menu;
        m_UI = m_MenuMgr.UIMgr;
        // While the lock is active, MenuLevelSelectState.UpdateHighlightedLevel does not move the
        // selection marker.
        m_InputMgr.SetCameraLockActive(true);

        // Create Level Select
        m_LevelSelectPanel = AppManager.Instance.Menu.UIMgr.LevelSelectPanel;
        // The binding is made before the panel is generated, so the end of the animation is caught
        // even if it is signalled during generation.
        m_Binder.Bind(m_LevelSelectPanel.OnCompleteLevelsAnimationEnded, HandleButtonsAnimated);
        m_LevelSelectPanel.GenerateLevelPanel(); //Loads the data of the levels
        m_UI.TopPanel.GenerateTopPanel(m_MenuMgr.LevelSelectData);
        m_LevelSelectPanel.SetLastPlayedWorldInMiddle();

        SetReviewButtonActive();
    }

    private void HandleButtonsAnimated()
    {
        // Invoke MainManager to transition to level select state 
        OnFinished.Invoke();
    }

    protected override void HandleLeave(AState nextState)
    {
        m_Binder.Unbind();
        m_InputMgr.SetCameraLockActive(false);
        // The reference is fetched again on the next entry.
        m_InputMgr = null;
    }

    /// <summary>
    /// Off mobile the button is always hidden. On mobile it shows only if the game has not been
    /// reviewed and the first level of Worlds[1] is completed, which needs at least two worlds.
    /// Example: not reviewed and that level completed gives a visible button; reviewed gives a
    /// hidden one.
    /// </summary>
    void SetReviewButtonActive()
    {
        if (!AppManager.Instance.Platform.IsMobile)
        {
            m_UI.BottomLeftPanel.ReviewButton.gameObject.SetActive(false);
            return;
        }
        
        AppManager appMgr = AppManager.Instance;
        bool shouldHaveReviewButton = (!appMgr.Settings.HasGameBeenReviewed && appMgr.Save.IsLevelCompleted(m_MenuMgr.LevelSelectData.Worlds[1].FirstLevel));
        m_UI.BottomLeftPanel.ReviewButton.gameObject.SetActive(shouldHaveReviewButton);
    }
}
