/*
 * The settings window: the five category buttons, each holding its panel, the close and category
 * arrow buttons, the navigation controller and the clear-save confirm panel. Initialize sets the
 * buttons and panels up once, hides the confirm panel, and on each open shows the display settings
 * held and starts on the first category.
 */
using System.Collections.Generic;
using LanreTec;
using UnityEngine;

public class SettingsForm : MonoBehaviour
{
    [SerializeField] private UISettingsCategoryButton m_DisplayCategoryButton;
    [SerializeField] private UISettingsCategoryButton m_SoundsCategoryButton;
    [SerializeField] private UISettingsCategoryButton m_LanguageCategoryButton;
    [SerializeField] private UISettingsCategoryButton m_AccessibilityCategoryButton;
    [SerializeField] private UISettingsCategoryButton m_OtherCategoryButton;
    [Space]
    [SerializeField] private UISettingsButton m_Close;
    [SerializeField] private UIButton m_UpCategoryButton;
    [SerializeField] private UIButton m_DownCategoryButton;
    [SerializeField] private SettingsNavigationController m_SettingNavCtrl;
    [SerializeField] private UIConfirmPanel m_ClearSaveConfirmPanel;

    private readonly List<UISettingsCategoryButton> m_Categories = new List<UISettingsCategoryButton>();
    private bool m_IsContentInitialized;

    public UISettingsCategoryButton DisplayCategoryButton => m_DisplayCategoryButton;
    public UISettingsCategoryButton SoundsCategoryButton => m_SoundsCategoryButton;
    public UISettingsCategoryButton LanguageCategoryButton => m_LanguageCategoryButton;
    public UISettingsCategoryButton AccessibilityCategoryButton => m_AccessibilityCategoryButton;
    public UISettingsCategoryButton OtherCategoryButton => m_OtherCategoryButton;

    // Each panel is the one its category button shows.
    public AUISettingsPanel DisplayPanel => m_DisplayCategoryButton.Panel;
    public AUISettingsPanel AudioPanel => m_SoundsCategoryButton.Panel;
    public AUISettingsPanel LanguagePanel => m_LanguageCategoryButton.Panel;
    public AUISettingsPanel AccessibilityPanel => m_AccessibilityCategoryButton.Panel;
    public UIOtherPanel OtherPanel => m_OtherCategoryButton.Panel as UIOtherPanel;

    public List<UISettingsCategoryButton> Categories => m_Categories;
    public UISettingsCategoryButton CurrentCategory { get; set; }

    public UISettingsButton Close => m_Close;
    public UIButton UpCategoryButton => m_UpCategoryButton;
    public UIButton DownCategoryButton => m_DownCategoryButton;
    public SettingsNavigationController SettingNavCtrl => m_SettingNavCtrl;
    public UIConfirmPanel ClearSaveConfirmPanel => m_ClearSaveConfirmPanel;

    // ----------------------------------------------------------------------
    public void Initialize()
    {
        if (!m_IsContentInitialized)
        {
            m_Categories.Add(m_DisplayCategoryButton);
            m_Categories.Add(m_SoundsCategoryButton);
            m_Categories.Add(m_LanguageCategoryButton);
            m_Categories.Add(m_AccessibilityCategoryButton);
            m_Categories.Add(m_OtherCategoryButton);

            // Buttons and panels bind their events here, so this runs once.
            for (int i = 0; i < m_Categories.Count; i++)
            {
                m_Categories[i].InitializeCategoryButton();
                m_Categories[i].Panel.InitializeContent();
            }

            m_UpCategoryButton.Initialize(true);
            m_DownCategoryButton.Initialize(true);
            m_ClearSaveConfirmPanel.gameObject.SetActive(false);
            m_SettingNavCtrl.SetForm(this);
            m_IsContentInitialized = true;
        }

        // Leaving drops a resolution or window mode not applied (SettingsManager.ResetVisuals), so
        // each open shows the ones the settings hold.
        ((UIDisplayPanel)DisplayPanel).ShowCurrentDisplay();
        CurrentCategory = m_Categories[0];
    }
}
