/*
 * Debug panel that collapses to a hidden stub or expands, with previous/next level buttons and a
 * bonus toggle whose icon color shows its state. Show and Hide swap which rect is active and
 * record that in m_IsShown. SaveDebugPanelState writes the flag, and LoadDebugPanelState, run from
 * Start, restores it. Start resolves the save manager first, so neither save nor load works before
 * Start.
 */
using LanreTec;
using UnityEngine;
using UnityEngine.UI;

public class UIDebugPanel : AUIPanel
{
    [SerializeField]
    private UIButton m_HidePanelButton = null;

    [SerializeField]
    private UIButton m_ShowPanelButton = null;

    [SerializeField]
    private RectTransform m_ShownPanel = null;

    [SerializeField]
    private RectTransform m_HiddenPanel = null;

    [SerializeField]
    private UIButton m_PrevLvlDebug = null;

    [SerializeField]
    private UIButton m_NextLvlDebug = null;

    [SerializeField]
    private Toggle m_BonusToggle = null;

    [SerializeField]
    private Image m_BonusToggleIcon = null;

    [SerializeField]
    private Color m_BonusToggleOnColor;
    
    [SerializeField]
    private Color m_BonusToggleOffColor;
    
    private bool m_IsShown = false;
    
    private SaveManager m_SaveMgr = null;
    private AudioManager m_AudioMgr = null;

    private const string DEBUG_PANEL_KEY = "debug_panel_state";
    /// <summary>
    /// Save and Load both receive this same third argument, so they must be kept matching.
    /// </summary>
    private const bool SETTINGS = true;

    public UIButton HidePanelButton => this.m_HidePanelButton;

    public UIButton ShowPanelButton => this.m_ShowPanelButton;

    public UIButton PrevLvlDebug => this.m_PrevLvlDebug;

    public UIButton NextLvlDebug => this.m_NextLvlDebug;

    public Toggle BonusToggle => this.m_BonusToggle;
    public bool IsBonusToggleOn => this.m_BonusToggle.isOn;

    protected override void HandleInitialization()
    {
        base.HandleInitialization();
        this.m_PrevLvlDebug.Initialize(false);
        this.m_NextLvlDebug.Initialize(false);
    }

    private void Start()
    {
        // Start forces the toggle off each time, so its state is not carried over.
        m_BonusToggle.isOn = false;
        SetColor(m_BonusToggle.isOn);
        m_SaveMgr = AppManager.Instance.Save;
        m_AudioMgr = AppManager.Instance.Audio;
        this.LoadDebugPanelState();
    }

    public void Hide()
    {
        this.m_ShownPanel.gameObject.SetActive(false);
        this.m_HiddenPanel.gameObject.SetActive(true);

        this.m_IsShown = false;
    }

    public void Show()
    {
        this.m_ShownPanel.gameObject.SetActive(true);
        this.m_HiddenPanel.gameObject.SetActive(false);

        this.m_IsShown = true;
    }

    public void SetColor(bool value)
    {
        if (value)
            m_BonusToggleIcon.color = m_BonusToggleOnColor;
        else
            m_BonusToggleIcon.color = m_BonusToggleOffColor;
    }
    
    public void SaveDebugPanelState()
    {
        this.m_SaveMgr.Save<bool>(DEBUG_PANEL_KEY, this.m_IsShown, SETTINGS);
    }
    
    public void LoadDebugPanelState()
    {
        // With false as the fallback argument, the panel comes up collapsed unless true was saved.
        this.m_IsShown = this.m_SaveMgr.Load<bool>(DEBUG_PANEL_KEY, false, SETTINGS);

        if (this.m_IsShown == true)
        {
            this.Show();
        }
        else
        {
            this.Hide();
        }
    }
}
