/*
 * Shows the current level's number, and its asset name on a debug label, in a top-right panel. It
 * also exposes the panel's hint and unlock toasters to other code. Initialization hides the debug
 * label, so the name that SetLevelName writes there stays out of sight unless something activates
 * that label.
 */
using LanreTec;
using TMPro;
using UnityEngine;

public class UITopRightPanel : AUIPanel
{
    #region EVENTS

    /// <summary>
    /// A parameterless event that subscribers can listen to; HandleDebugLevelHighlightRequested
    /// raises it.
    /// </summary>
    public readonly AEvent	OnDebugLevelHighlightRequested	= new AEvent();

    #endregion //EVENTS

    #region REFERENCES

    [SerializeField]
    private UIButton	    m_LevelNameDebugButton;
    [SerializeField]
    private UIHintToaster	m_HintButton;
    [SerializeField]
    private TMP_Text	    m_LevelNameLabel;
    [SerializeField]
    private TMP_Text		m_DebugLevelNameLabel;

    [SerializeField]
    private UIUnlockToaster m_UnlockToaster;

    public  UIHintToaster	HintButton	    => m_HintButton;
    public  UIUnlockToaster UnlockToaster   => m_UnlockToaster;

    #endregion //REFERENCES

    #region INITIALIZATION

    protected override void HandleInitialization()
    {
        base.HandleInitialization();

        LevelManager levelMgr = AppManager.Instance.Game.LevelMgr;

        m_DebugLevelNameLabel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Both labels are overwritten on every call, and data must not be null because its members are
    /// read directly.
    /// </summary>
    public  void    SetLevelName(LevelData data)
    {
        m_LevelNameLabel.text       = data.LevelNum;
        m_DebugLevelNameLabel.text  = data.name;
    }

    private void    HandleDebugLevelHighlightRequested()            => OnDebugLevelHighlightRequested.Invoke();


    #endregion //INITIALIZATION
}
