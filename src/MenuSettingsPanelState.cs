/*
 * Runs the settings form while it is open as a state inside the menu flow. On entry it caches the
 * managers, initializes the form and binds the category, close and clear-save buttons and
 * input-mode changes to the shared binder. It then shows the form's current category and sets up
 * the navigation controller. Each update polls menu actions to close the form, click the current
 * setting, switch category or move the selection. Every category change goes through the
 * navigation controller first and then HandleChangeCategory, which shows that category's panel and
 * highlights its button. HandleLeave resets the settings visuals and unbinds everything.
 */
using LanreTec;
using UnityEngine;

public class MenuSettingsPanelState : AGameState
    {
        //Input actions
        private const int ACTION_MENU_UI_SUBMIT = RewiredConsts.Action.MENU_B_SELECT;
        private const int ACTION_MENU_UI_CANCEL = RewiredConsts.Action.MENU_B_CANCEL;
        private const int ACTION_MENU_UI_START_SELECT = RewiredConsts.Action.MENU_B_OPTIONS;
        private const int ACTION_MENU_UI_TAB_PREV = RewiredConsts.Action.MENU_B_OPTIONS_TAB_PREV;
        private const int ACTION_MENU_UI_TAB_NEXT = RewiredConsts.Action.MENU_B_OPTIONS_TAB_NEXT;
        private const int ACTION_MENU_UI_UP = RewiredConsts.Action.MENU_B_OPTIONS_MOVE_UP;
        private const int ACTION_MENU_UI_DOWN = RewiredConsts.Action.MENU_B_OPTIONS_MOVE_DOWN;
        private const int ACTION_MENU_UI_LEFT = RewiredConsts.Action.MENU_B_OPTIONS_MOVE_LEFT;
        private const int ACTION_MENU_UI_RIGHT = RewiredConsts.Action.MENU_B_OPTIONS_MOVE_RIGHT;

        //Events
        public readonly AEvent OnClearSavePanelRequested = new AEvent(); 
        public readonly AEvent OnFinished = new AEvent();

        //References
        private SettingsForm m_SettingsForm = null;
        private SettingsManager m_Settings = null;
        private AudioManager m_AudioMgr = null;
        private InputManager m_InputMgr = null;
        private SettingsNavigationController m_NavCtrl = null;

        //Init
        public MenuSettingsPanelState() : base(EStateID.MenuSettingsPanel)
        {

        }

        protected override void HandleEnter(AState prevState)
        {
            m_Settings = ASISingleton<AppManager>.Instance.Settings;
            m_AudioMgr = ASISingleton<AppManager>.Instance.Audio;
            m_InputMgr = ASISingleton<AppManager>.Instance.Input;

            m_Binder.Bind<EInputMode>(m_InputMgr.OnInputModeChanged, HandleInputModeChange);

            PlatformManager platform = AppManager.Instance.Platform;

            //Initialize the panels
            m_SettingsForm = ASISingleton<AppManager>.Instance.Menu.UIMgr.SettingsForm;
            m_SettingsForm.Initialize();

            //Bind the buttons
            m_Binder.Bind<UISettingsCategoryButton>(m_SettingsForm.DisplayCategoryButton.OnCategoryClicked, HandleSetCategory);
            m_Binder.Bind<UISettingsCategoryButton>(m_SettingsForm.SoundsCategoryButton.OnCategoryClicked, HandleSetCategory);
            m_Binder.Bind<UISettingsCategoryButton>(m_SettingsForm.LanguageCategoryButton.OnCategoryClicked, HandleSetCategory);
            m_Binder.Bind<UISettingsCategoryButton>(m_SettingsForm.AccessibilityCategoryButton.OnCategoryClicked, HandleSetCategory);
            m_Binder.Bind<UISettingsCategoryButton>(m_SettingsForm.OtherCategoryButton.OnCategoryClicked, HandleSetCategory);

            m_Binder.Bind(m_SettingsForm.OtherPanel.OnClearSavePanelRequested, HandleClearSaveRequested);

            m_Binder.Bind(m_SettingsForm.Close.OnButtonClicked, HandleCloseSettingsForm);
            m_Binder.Bind(m_SettingsForm.UpCategoryButton.OnClicked, HandlePrevCategoryRequest);
            m_Binder.Bind(m_SettingsForm.DownCategoryButton.OnClicked, HandleNextCategoryRequest);

            InitializeWidgets(platform);

            //Hide the panels and set display
            SetFirstCategory();

            //Initialize the gamepad input mode here after everything is set.
            m_NavCtrl = m_SettingsForm.SettingNavCtrl;
            m_NavCtrl.Initialize();
            // The bound handler runs only when the input mode changes, so the mode at entry is
            // applied once here.
            CheckInputMode(m_InputMgr.CurrentMode);
        }

        private void InitializeWidgets(PlatformManager platform)
        {

        }

        //Category Callbacks

        private void HandlePrevCategoryRequest()
        {
            // The controller steps its category by one in either direction, and the panel switch
            // then uses whatever category the controller reports.
            m_NavCtrl.SetCategory(-1);
            HandleChangeCategory(m_NavCtrl.CurrentCategory);
        }

        private void HandleNextCategoryRequest()
        {
            m_NavCtrl.SetCategory(+1);
            HandleChangeCategory(m_NavCtrl.CurrentCategory);
        }

        private void HandleSetCategory(UISettingsCategoryButton category)
        {
            m_NavCtrl.SetCategory(category);
            HandleChangeCategory(m_NavCtrl.CurrentCategory);
        }

        private void CheckInputMode(EInputMode mode)
        {
            // Pointer mode hides the selection marker and unlocks the cursor only for a mouse. Any
            // other mode shows the marker.
            if (mode == EInputMode.Pointer)
            {
                m_NavCtrl.HideMarker();

                if (m_InputMgr.CurrentDevice == EInputDevice.Mouse)
                {
                    Cursor.lockState = CursorLockMode.None;
                }
            }
            else
            {
                m_NavCtrl.ShowMarker();
            }
        }

        //Input Callbacks
        private void HandleInputModeChange(EInputMode mode)
        {
            CheckInputMode(mode);
        }

        //Leave
        protected override void HandleLeave(AState nextState)
        {
            // HandleLeave drops every binding made in HandleEnter, so re-entering binds them
            // fresh.
            m_Settings.ResetVisuals();
            m_Binder.Unbind();
        }

        //Updates
        protected override void HandleUpdate()
        {
            base.HandleUpdate();
            UpdateInput();
        }

        private void UpdateInput()
        {
            // Closing only raises OnFinished. The checks below still run in the same frame.
            if (m_InputMgr.Player.GetButtonDown(ACTION_MENU_UI_CANCEL) ||
               (m_InputMgr.Player.GetButtonDown(ACTION_MENU_UI_START_SELECT)))
            {
                HandleCloseSettingsForm();
            }

            if (m_InputMgr.Player.GetButtonDown(ACTION_MENU_UI_SUBMIT))
            {
                // A submit press clicks the current setting with a direction of 0.
                m_NavCtrl.CurrentSelection.VirtualClick(0);
            }

            if (m_InputMgr.Player.GetButtonDown(ACTION_MENU_UI_TAB_NEXT))
            {
                HandleNextCategoryRequest();
            }
            if (m_InputMgr.Player.GetButtonDown(ACTION_MENU_UI_TAB_PREV))
            {
                HandlePrevCategoryRequest();
            }

            // Up and down move the selection by one step and left and right by two. A left or
            // right press in the same frame then also sends a -1 or +1 click to the selection that
            // results. For example, right calls SetSelection(+2) and then VirtualClick(+1).
            if (m_InputMgr.Player.GetButtonDown(ACTION_MENU_UI_UP))
            {
                m_NavCtrl.SetSelection(-1);
            }
            if (m_InputMgr.Player.GetButtonDown(ACTION_MENU_UI_DOWN))
            {
                m_NavCtrl.SetSelection(+1);
            }

            if (m_InputMgr.Player.GetButtonDown(ACTION_MENU_UI_LEFT))
            {
                m_NavCtrl.SetSelection(-2);
            }
            if (m_InputMgr.Player.GetButtonDown(ACTION_MENU_UI_RIGHT))
            {
                m_NavCtrl.SetSelection(+2);
            }

            if (m_InputMgr.Player.GetButtonDown(ACTION_MENU_UI_LEFT))
            {
                m_NavCtrl.CurrentSelection.VirtualClick(-1);
            }
            if (m_InputMgr.Player.GetButtonDown(ACTION_MENU_UI_RIGHT))
            {
                m_NavCtrl.CurrentSelection.VirtualClick(+1);
            }
        }

        private void UpdateHighlightedSetting()
        {
            if(m_InputMgr.CurrentMode == EInputMode.Selection)
            {
                Vector2Int moveVec = m_InputMgr.GetMoveVectorThrottledMenu();
                m_NavCtrl.SetSelection(moveVec.y);
            }
        }

        //Callbacks
        private void HandleCloseSettingsForm()
        {
            OnFinished.Invoke();
        }

        private void HandleClearSaveRequested()
        {
            OnClearSavePanelRequested.Invoke();
        }

        //Shared
        private void HidePanels()
        {
            m_SettingsForm.DisplayPanel.gameObject.SetActive(false);
            m_SettingsForm.AudioPanel.gameObject.SetActive(false);
            m_SettingsForm.LanguagePanel.gameObject.SetActive(false);
            m_SettingsForm.AccessibilityPanel.gameObject.SetActive(false);
            m_SettingsForm.OtherPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Every category change passes through here, whether from tabs, arrows or a category
        /// button. Each one therefore plays the click sound and vibration before all five panels
        /// are hidden and the chosen one is shown.
        /// </summary>
        private void HandleChangeCategory(UISettingsCategoryButton category)
        {
            //Play sounds
            m_AudioMgr.PlayMenuUISFX(EMenuUISFX.RegularButton);

            //Play vibrations
            AppManager.Instance.Vibrations.ButtonClickVibration();

            //Hide panels
            HidePanels();

            //Show active panel
            category.Panel.gameObject.SetActive(true);
            // Stored on the form, because UpdateCategoryVisuals and SetFirstCategory both read the
            // current category from it.
            m_SettingsForm.CurrentCategory = category;

            UpdateCategoryVisuals();
        }

        private void UpdateCategoryVisuals()
        {
            // Only the current category gets selected visuals, and any null entries in the
            // category list are skipped.
            for (int categoryIndex = 0; categoryIndex < m_SettingsForm.Categories.Count; categoryIndex++)
            {
                var category = m_SettingsForm.Categories[categoryIndex];

                if (category != null)
                {
                    category.SetSelection(m_SettingsForm.CurrentCategory == category);
                }
            }
        }

        /// <summary>
        /// Shows the form's current category with no sound or vibration. That category must already
        /// be set on the form.
        /// </summary>
        private void SetFirstCategory()
        {
            HidePanels();

            m_SettingsForm.CurrentCategory.Panel.gameObject.SetActive(true);

            UpdateCategoryVisuals();
        }
    }
