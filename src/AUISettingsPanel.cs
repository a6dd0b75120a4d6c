/*
 * Abstract settings panel. InitializeContent first reads the settings, platform and audio managers
 * from AppManager.Instance and only then runs the subclass's content setup, so subclasses can use
 * those fields there. Buttons fills its list lazily through an overridable hook. SetShuffleState
 * keeps a button's left and right arrows in step with a value and its limits.
 */
using LanreTec;
using System.Collections.Generic;

public abstract class AUISettingsPanel : AUIBehaviour
{
    protected SettingsManager m_Settings;
    protected PlatformManager m_Platform;
    protected AudioManager m_Audio;
    
    protected List<AUISettingsButton> m_PanelButtons = new List<AUISettingsButton>();

    public virtual List<AUISettingsButton> Buttons
    {
        get
        {
            // Refills whenever the list is empty, so a panel that keeps the empty default hook
            // runs it on every access and gets an empty list back.
            if (m_PanelButtons == null || m_PanelButtons.Count == 0)
            {
                FillPanelButtonsCollection();
            }
            return m_PanelButtons;
        }
    }

    protected abstract void HandleContentInitialization();

    protected virtual void FillPanelButtonsCollection() { }

    public void InitializeContent()
    {
        m_Settings = AppManager.Instance.Settings;
        m_Platform = AppManager.Instance.Platform;
        m_Audio = AppManager.Instance.Audio;

        HandleContentInitialization();
    }

    /// <summary>
    /// With downBorder 0 and upBorder 10, a value of 0 turns off the left arrow and turns the right
    /// arrow back on if it was off. A value of 10 does the opposite.
    /// </summary>
    protected void SetShuffleState(AUISettingsButton shuffle, int value, int upBorder, int downBorder = 0)
    {
        if (value <= downBorder)
        {
            shuffle.DeactivateLeftButton();
        }
        else if (value >= upBorder)
        {
            shuffle.DeactivateRightButton();
        }

        if (shuffle.IsLeftButtonActive == false && value > downBorder)
        {
            shuffle.ActivateLeftButton();
        }

        if (shuffle.IsRightButtonActive == false && value < upBorder)
        {
            shuffle.ActivateRightButton();
        }
    }
}
