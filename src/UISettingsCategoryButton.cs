/*
 * Tab button for one settings category. It carries the panel the category stands for and reports
 * itself through OnCategoryClicked, leaving selection to the listener. SetSelection only shows or
 * hides the highlight background.
 */
using LanreTec;
using UnityEngine;
using UnityEngine.UI;


public class UISettingsCategoryButton : AUIBehaviour
{
    public readonly AEvent<UISettingsCategoryButton> OnCategoryClicked = new AEvent<UISettingsCategoryButton>();
    
    [SerializeField] private UIButton m_Button;
    [SerializeField] private Image m_SelectionBG;
    [Space]
    [SerializeField] private AUISettingsPanel m_Panel;
    
    public AUISettingsPanel Panel
    {
        get { return m_Panel; }
    }
    
    public void InitializeCategoryButton()
    {
        m_Binder.Bind(m_Button.OnClicked, HandleButtonClicked);
        // Starts unselected once the click is bound.
        SetSelection(false);
    }

    private void HandleButtonClicked()
    {
        OnCategoryClicked.Invoke(this);
    }

    public void SetSelection(bool set)
    {
        m_SelectionBG.gameObject.SetActive(set);
    }
}
