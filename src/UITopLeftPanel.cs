/*
 * Keeps a panel's menu, clear and undo buttons available to other code, and keeps the clear and
 * undo buttons' interactable state in step with the level's undo manager. Initialization calls
 * Initialize(false) on all three buttons, then binds the undo manager's events so that later
 * notifications toggle the buttons.
 */
using LanreTec;
using UnityEngine;

/// <summary>
/// Top-left control panel.
/// </summary>
public class UITopLeftPanel : AUIPanel
{
    #region REFERENCES

    [SerializeField]
    private UIButton	m_MenuButton;
    [SerializeField]
    private UIButton	m_ClearButton;
    [SerializeField]
    private UIButton	m_UndoButton;

    public  UIButton	MenuButton	    => m_MenuButton;
    public  UIButton	ClearButton		=> m_ClearButton;
    public  UIButton	UndoButton		=> m_UndoButton;

    #endregion //REFERENCES

    #region INITIALIZATION

    protected override void HandleInitialization()
    {
        base.HandleInitialization();

        m_MenuButton.   Initialize(false);
        m_ClearButton.  Initialize(false);
        m_UndoButton.   Initialize(false);

        GameManager game = AppManager.Instance.Game;

        UndoManager undoMgr = game.LevelMgr.UndoMgr;
        // No current state is read here, so the clear and undo buttons only reflect the undo
        // manager once its first event arrives.
        m_Binder.Bind<bool>(undoMgr.OnClearSetActive,   HandleClearSetActive);
        m_Binder.Bind<int>(undoMgr.OnStackCountChanged, HandleUndoStackCountChanged);
    }

    private void HandleClearSetActive(bool active)                  => m_ClearButton.SetInteractable(active);
    /// <summary>
    /// A count of 0 disables undo, and any positive count enables it.
    /// </summary>
    private void HandleUndoStackCountChanged(int count)             => m_UndoButton.SetInteractable(count > 0);

    #endregion //INITIALIZATION
}
