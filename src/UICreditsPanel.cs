/*
 * Builds and scrolls the credits screen. From CreditsData it clones a header template and a text
 * template under m_CreditsDir for each section, then adds spacers, the closing line and bonus
 * level and story buttons. Requests from those bonus buttons are raised again as OnLevelDemand,
 * for unlocked levels only, and OnStoryDemand. While the panel is visible with auto-scroll on, the
 * content moves up at a fixed speed, and the player's vertical credits axis can push it either
 * way. The selection marker shows only for gamepad or keyboard input once the scroll has reached
 * the bonus area. ShowPanel rebuilds and resets the scroll; HidePanel drops all bindings and
 * resets the scroll.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using LanreTec;
using UnityEngine.EventSystems;

public class UICreditsPanel : AUIPanel
{
    [SerializeField]
    private CreditsData m_CreditsData;
    [SerializeField]
    private bool m_AutoScroll;
    [SerializeField]
    private UIButton m_LogoButton;
    public UIButton LogoButton
    {
        get
        {
            return m_LogoButton;
        }
    }
    [SerializeField]
    private RectTransform m_CreditsDir;
    [SerializeField]
    private LocalizedTMP_Text m_SectionNameTemplate;
    [SerializeField]
    private TMP_Text m_BlockTemplate;
    [Header("Bonus Level")]
    [SerializeField]
    private RectTransform m_BonusDir;
    [SerializeField]
    private UILevelButton m_BonusLevelButton;
    public UILevelButton BonusLevelButton
    {
        get
        {
            return m_BonusLevelButton;
        }
    }
    [SerializeField]
    private UIStoryButton m_BonusStoryButton;
    public UIStoryButton BonusStoryButton
    {
        get
        {
            return m_BonusStoryButton;
        }
    }
    [Space]
    [SerializeField]
    private UIButton m_ExitButton;
    public UIButton ExitButton
    {
        get
        {
            return m_ExitButton;
        }
    }

    /// <summary>
    /// Consumers subscribe to these events to start the requested story or level.
    /// </summary>
    public readonly AEvent<StoryData> OnStoryDemand = new AEvent<StoryData>();
    public readonly AEvent<LevelData> OnLevelDemand = new AEvent<LevelData>();

    private List<GameObject> m_CreditsObjects = new List<GameObject>();

    /// <summary>
    /// Holds the language used at the last build; it is empty until the first build.
    /// </summary>
    private string m_PrevLanguage = string.Empty;
    private float m_ScrollSpeed = DEFAULT_SCROLL_SPEED;
    public bool BonusVisible { get; private set; }

    /// <summary>
    /// Compared with the y of the value passed to HandleScrollValueChanged. At or below 0.05, the
    /// bonus area counts as reached.
    /// </summary>
    private const float BONUS_LEVEL_SELECT_THRESHOLD = 0.05f;
    private const float DEFAULT_SCROLL_SPEED = 60f;
    private const float INPUT_SCROLL_SPEED = 500f;

    private Rewired.Player m_Player;
    public bool AllowNavigationRefresh = true;

    [SerializeField]
    private UICreditsSelectionMarker m_Marker;
    public UICreditsSelectionMarker Marker
    {
        get
        {
            return m_Marker;
        }
    }

    /// <summary>
    /// The templates are hidden so that only their clones appear. SetActive here reads m_Marker
    /// with no null check, so the marker must be assigned.
    /// </summary>
    protected override void HandleInitialization()
    {
        base.HandleInitialization();
        if (m_SectionNameTemplate != null)
        {
            m_SectionNameTemplate.gameObject.SetActive(false);
        }

        if(m_BlockTemplate != null)
        {
            m_BlockTemplate.gameObject.SetActive(false);
        }

        // This binding is removed by HidePanel's Unbind and added again in ShowPanel.
        m_Binder.Bind(AppManager.Instance.Input.OnDeviceChanged, HandleDeviceChanged);

        SetActive();


        m_Player = AppManager.Instance.Input.Player;
    }

    protected override void Update()
    {
        base.Update();
        if (IsVisible && m_AutoScroll)
        {
            UpdateScroll();
        }
    }

    public void ShowPanel()
    {
        // HidePanel drops every binding, the device one made at initialization too: bound again
        // here, once.
        m_Binder.Unbind(AppManager.Instance.Input.OnDeviceChanged, HandleDeviceChanged);
        m_Binder.Bind(AppManager.Instance.Input.OnDeviceChanged, HandleDeviceChanged);
        PrepareCredits();
        ResetScrollPosition();
        gameObject.SetActive(true);
    }

    public void HidePanel()
    {
        // Unbind with no arguments drops every binding, including the bonus button handlers that
        // PrepareCredits added.
        m_Binder.Unbind();
        if (gameObject != null)
        {
            ResetScrollPosition();
            gameObject.SetActive(false);
        }
    }

    private void PrepareCredits()
    {
        if(m_CreditsData != null)
        {
            // On the first build, the previous language is empty, so the second test decides.
            // After that, it is non-empty, so the first test is true and the credits rebuild, and
            // reshuffle, on every ShowPanel.
            if(!string.IsNullOrEmpty(m_PrevLanguage) || m_PrevLanguage != LocalizationManager.Language)
            {
                ClearCredits();
                // Developers are shown as a bare block with no header.
                InstantiateBlock(m_CreditsData.Developers.GetCredits());
                InstantiateSection(m_CreditsData.OfficeIntern);
                InstantiateSection(m_CreditsData.ArtDirection);
                InstantiateSection(m_CreditsData.AddArt);
                InstantiateSection(m_CreditsData.AddProgramming);
                InstantiateSection(m_CreditsData.Music);
                InstantiateSection(m_CreditsData.Sound);
                InstantiateSection(m_CreditsData.PromoArt);
                InstantiateSection(m_CreditsData.Trailer);
                InstantiateSection(m_CreditsData.Branding);
                InstantiateSection(m_CreditsData.Localization);
                InstantiateSection(m_CreditsData.Assets);
                InstantiateSection(m_CreditsData.Prototype);
                // True here gives a header scaled to 70%.
                InstantiateSection(m_CreditsData.PrototypeMentoring, true);
                InstantiateSection(m_CreditsData.PrototypeIPTransfer, true);
                InstantiateSection(m_CreditsData.Testers);
                InstantiateSection(m_CreditsData.Special);
                InstantiateSection(m_CreditsData.Babies);
                InstantiateSection(m_CreditsData.Pets);
                // Blocks made only of line breaks serve as vertical spacing around the closing
                // "and you" line.
                InstantiateBlock("\n\n\n\n\n\n");
                InstantiateBlock("\n\n\n");
                // AndYou's Name is used as a localization key for a header at full size.
                InstantiateSectionName(m_CreditsData.AndYou.Name, true);
                InstantiateBlock("\n\n\n");
                InstantiateSpecialButtons();
                InstantiateBlock("\n\n\n\n\n\n");

                m_PrevLanguage = LocalizationManager.Language;
            }
        }
    }

    private void InstantiateSection(ACreditsSection section, bool miniHeader = false)
    {
        if(section != null)
        {
            InstantiateSectionName(section.SectionKey, miniHeader);
            InstantiateBlock(section.GetCredits());
        }
    }

    private LocalizedTMP_Text InstantiateSectionName(string key, bool miniHeader)
    {
        if (m_SectionNameTemplate != null && !string.IsNullOrEmpty(key))
        {
            LocalizedTMP_Text newSectionName = Instantiate(m_SectionNameTemplate, m_CreditsDir);
            newSectionName.SetKey(key);
            newSectionName.gameObject.SetActive(true);
            if (miniHeader)
            {
                newSectionName.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
            }
            m_CreditsObjects.Add(newSectionName.gameObject);
            return newSectionName;
        }
        return null;
    }

    private void InstantiateBlock(string text)
    {
        if (m_BlockTemplate != null && !string.IsNullOrEmpty(text))
        {
            TMP_Text newBlock = Instantiate(m_BlockTemplate, m_CreditsDir);
            newBlock.text = text;
            newBlock.gameObject.SetActive(true);
            m_CreditsObjects.Add(newBlock.gameObject);
        }
    }

    private void InstantiateSpecialButtons()
    {
        if(m_BonusDir != null)
        {
            // Moving the bonus container to the end of its parent's children places it after all
            // generated blocks in the layout.
            m_BonusDir.SetSiblingIndex(m_BonusDir.transform.parent.childCount);

            InstantiateSpecialLevelButton();
            InstantiateSpecialStoryButton();
        }
    }

    private void InstantiateSpecialLevelButton()
    {
        LevelSelectData data = GetLevelSelectData();

        if (m_BonusLevelButton != null)
        {
            m_BonusLevelButton.SetCreditsBonusLevelValues(data);
            // This is bound again on every rebuild; HidePanel's full Unbind clears the earlier
            // binding.
            m_Binder.Bind(m_BonusLevelButton.OnLevelRequested, HandleLevelRequested);
        }
    }

    private void InstantiateSpecialStoryButton()
    {
        LevelSelectData data = GetLevelSelectData();

        if(m_BonusStoryButton != null)
        {
            m_BonusStoryButton.SetCreditsValues(data);
            m_Binder.Bind(m_BonusStoryButton.OnStoryRequested, HandleStoryRequested);
        }
    }

    /// <summary>
    /// Uses the menu's level select data when a menu exists, and the credits manager's data when
    /// Menu is null.
    /// </summary>
    private LevelSelectData GetLevelSelectData()
    {
        LevelSelectData data;
        if(AppManager.Instance.Menu != null)
        {
            data = AppManager.Instance.Menu.LevelSelectData;
        }
        else
        {
            data = AppManager.Instance.Credits.SelectData;
        }

        return data;
    }

    private void HandleLevelRequested(LevelData level, bool isUnlocked)
    {
        if(isUnlocked)
        {
            OnLevelDemand.Invoke(level);
        }
    }

    private void HandleStoryRequested(StoryData story)
    {
        OnStoryDemand.Invoke(story);
    }

    /// <summary>
    /// The content rises 60 units per second, and the input axis subtracts 500 per second per unit
    /// of axis. With axis 1 at a frame time of 0.02, y changes by 1.2 − 10 = −8.8. Input counts
    /// only while AllowNavigationRefresh is true.
    /// </summary>
    private void UpdateScroll()
    {
        if(m_CreditsDir != null)
        {
            RectTransform trans = m_CreditsDir.transform as RectTransform;
            Vector3 localPos = trans.localPosition;

            localPos.y += Time.deltaTime * m_ScrollSpeed;
            if(AllowNavigationRefresh)
            {
                float axis = m_Player.GetAxis(RewiredConsts.Action.CREDITS_SCROLLVERTICAL);
                localPos.y -= Time.deltaTime * axis * INPUT_SCROLL_SPEED;
            }

            trans.localPosition = localPos;
        }
    }

    private void ResetScrollPosition()
    {
        if(m_CreditsDir != null)
        {
            // Only y is reset to the top; x is kept.
            m_CreditsDir.anchoredPosition = new Vector2(m_CreditsDir.anchoredPosition.x, 0f);
        }
    }

    /// <summary>
    /// Entries already destroyed elsewhere read as null and are skipped. The list is emptied so the
    /// next build starts fresh.
    /// </summary>
    private void ClearCredits()
    {
        for (int i = 0; i < m_CreditsObjects.Count; i++)
        {
            GameObject obj = m_CreditsObjects[i];
            if(obj != null)
            {
                GameObject.Destroy(obj);
            }
        }
        m_CreditsObjects.Clear();
    }

    /// <summary>
    /// Does nothing while navigation refresh is off or no marker is set. Reaching the bottom
    /// threshold sets BonusVisible and refreshes the selection, and leaving it clears the flag.
    /// SetActive then updates the marker either way.
    /// </summary>
    public void HandleScrollValueChanged(Vector2 position)
    {
        if (!AllowNavigationRefresh || m_Marker == null)
        {
            return;
        }

        UnityEngine.GameObject go = EventSystem.current.currentSelectedGameObject;

        if (position.y <= BONUS_LEVEL_SELECT_THRESHOLD)
        {
            BonusVisible = true;
            RefreshSelection();
        }
        else
        {
            BonusVisible = false;
        }

        SetActive();
    }

    private void HandleDeviceChanged()
    {
        SetActive();
    }

    /// <summary>
    /// The marker is shown only when the current device is a gamepad or keyboard and the bonus area
    /// is visible. The selection is refreshed in every case.
    /// </summary>
    private void SetActive()
    {
        InputManager input = AppManager.Instance.Input;
        bool isVisible = input.CurrentDevice == EInputDevice.Gamepad || input.CurrentDevice == EInputDevice.Keyboard;
        m_Marker.SetActive(isVisible && BonusVisible);
        RefreshSelection();
    }

    public void RefreshSelection()
    {
        m_Marker.RefreshSelection();
    }
}
