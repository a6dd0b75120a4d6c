/*
 * Accessibility settings panel with four toggles, each shown with its stored setting and bound so
 * that a click writes the new bool straight back to m_Settings. HandleContentInitialization sets
 * up the values and bindings, and FillPanelButtonsCollection lists the same four toggles in
 * m_PanelButtons.
 */
using LanreTec;
using UnityEngine;

public class UIAccessibilityPanel : AUISettingsPanel
{
    [SerializeField] private UISettingsToggle m_ReduceMotionToggle;
    [SerializeField] private UISettingsToggle m_ColorAccessibilityToggle;
    [SerializeField] private UISettingsToggle m_FocusModeToggle;
    [SerializeField] private UISettingsToggle m_HintsToggle;

    protected override void HandleContentInitialization()
    {
        m_ReduceMotionToggle.Initialize(m_Settings.IsReduceMotionOn);
        m_Binder.Bind<bool>(m_ReduceMotionToggle.OnToggleButtonClicked, HandleReduceMotionToggled);

        m_ColorAccessibilityToggle.Initialize(m_Settings.IsColorAccessibilityOn);
        m_Binder.Bind<bool>(m_ColorAccessibilityToggle.OnToggleButtonClicked, HandleColorAccessibilityToggled);

        m_FocusModeToggle.Initialize(m_Settings.FocusMode);
        m_Binder.Bind<bool>(m_FocusModeToggle.OnToggleButtonClicked, HandleFocusModeToggled);

        m_HintsToggle.Initialize(m_Settings.IsHintsOn);
        m_Binder.Bind<bool>(m_HintsToggle.OnToggleButtonClicked, HandleHintsToggled);
    }

    protected override void FillPanelButtonsCollection()
    {
        m_PanelButtons.Add(m_ReduceMotionToggle);
        m_PanelButtons.Add(m_ColorAccessibilityToggle);
        m_PanelButtons.Add(m_FocusModeToggle);
        m_PanelButtons.Add(m_HintsToggle);
    }

    private void HandleReduceMotionToggled(bool value)
    {
        m_Settings.IsReduceMotionOn = value;
    }

    private void HandleColorAccessibilityToggled(bool value)
    {
        m_Settings.IsColorAccessibilityOn = value;
    }

    private void HandleFocusModeToggled(bool value)
    {
        m_Settings.FocusMode = value;
    }

    private void HandleHintsToggled(bool value)
    {
        m_Settings.IsHintsOn = value;
    }
}
