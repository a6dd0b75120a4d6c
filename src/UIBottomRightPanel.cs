/*
 * Holds the bottom-right panel's execute and cancel buttons, the cancel button's flash widget and
 * the execution speed panel, each exposed through a read-only property. After the base panel
 * setup, all four children are initialized with false.
 */
using LanreTec;
using UnityEngine;

public class UIBottomRightPanel : AUIPanel
{
    [SerializeField]
    private UIButton m_ExecuteButton = null;

    [SerializeField]
    private UIButton m_CancelButton = null;
    
    [SerializeField]
    private UIFadeAnimWidget m_CancelButtonFlash = null;

    [SerializeField]
    private UIExeSpeedPanel m_ExeSpeedPanel = null;

    public UIButton ExecuteButton => this.m_ExecuteButton;
    public UIButton CancelButton => this.m_CancelButton;
    public UIFadeAnimWidget CancelButtonFlash => m_CancelButtonFlash;
    public UIExeSpeedPanel ExeSpeedPanel => this.m_ExeSpeedPanel;

    protected override void HandleInitialization()
    {
        base.HandleInitialization();
        this.m_ExecuteButton.Initialize(false);
        this.m_CancelButton.Initialize(false);
        this.m_CancelButtonFlash.Initialize(false);
        this.m_ExeSpeedPanel.Initialize(false);
    }
}
