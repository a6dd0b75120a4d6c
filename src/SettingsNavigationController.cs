/*
 * Keyboard and gamepad navigation of the settings form: the current category and the selected
 * button of its panel, with a selection marker over that button. SetSelection takes ±1 for up and
 * down, which steps through the panel's buttons, and ±2 for left and right, which steps only
 * through language buttons (the other buttons take left and right as their own value change).
 */
using System.Collections.Generic;
using LanreTec;
using UnityEngine;

public class SettingsNavigationController : MonoBehaviour
{
    [SerializeField] private UISettingsSelectionMarker m_Marker;

    private SettingsForm m_Form;
    private int m_CategoryIndex;
    private int m_SelectionIndex;
    private bool m_IsMarkerShown;

    public UISettingsCategoryButton CurrentCategory => m_Form.Categories[m_CategoryIndex];

    public AUISettingsButton CurrentSelection
    {
        get
        {
            List<AUISettingsButton> t_buttons = CurrentCategory.Panel.Buttons;
            return t_buttons.Count > 0 ? t_buttons[Mathf.Clamp(m_SelectionIndex, 0, t_buttons.Count - 1)] : null;
        }
    }

    // ----------------------------------------------------------------------
    public void SetForm(SettingsForm form)
    {
        m_Form = form;
    }

    public void Initialize()
    {
        m_CategoryIndex = Mathf.Max(0, m_Form.Categories.IndexOf(m_Form.CurrentCategory));
        m_SelectionIndex = 0;
        UpdateMarker();
    }

    /// <summary>
    /// Moves to the previous (-1) or next (+1) category, wrapping around.
    /// </summary>
    public void SetCategory(int delta)
    {
        int t_count = m_Form.Categories.Count;
        m_CategoryIndex = ((m_CategoryIndex + delta) % t_count + t_count) % t_count;
        m_SelectionIndex = 0;
        UpdateMarker();
    }

    public void SetCategory(UISettingsCategoryButton category)
    {
        int t_index = m_Form.Categories.IndexOf(category);
        if (t_index >= 0)
        {
            m_CategoryIndex = t_index;
            m_SelectionIndex = 0;
            UpdateMarker();
        }
    }

    public void SetSelection(int delta)
    {
        AUISettingsButton t_current = CurrentSelection;
        if (delta == 0 || t_current == null)
        {
            return;
        }

        if (Mathf.Abs(delta) == 2 && t_current.ButtonType != ESettingsButtonType.LanguageButton)
        {
            return;
        }

        int t_last = CurrentCategory.Panel.Buttons.Count - 1;
        m_SelectionIndex = Mathf.Clamp(m_SelectionIndex + (delta > 0 ? 1 : -1), 0, t_last);
        UpdateMarker();
    }

    public void ShowMarker()
    {
        m_IsMarkerShown = true;
        UpdateMarker();
    }

    public void HideMarker()
    {
        m_IsMarkerShown = false;
        UpdateMarker();
    }

    // ----------------------------------------------------------------------
    private void UpdateMarker()
    {
        if (m_Marker == null || m_Form == null)
        {
            return;
        }

        AUISettingsButton t_selection = CurrentSelection;
        bool t_show = m_IsMarkerShown && t_selection != null;
        m_Marker.gameObject.SetActive(t_show);

        if (t_show)
        {
            m_Marker.Transform.position = t_selection.Transform.position;
            m_Marker.SetGlyph(t_selection.ButtonType);
        }
    }
}
