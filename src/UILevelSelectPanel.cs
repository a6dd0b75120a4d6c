/*
 * Builds and drives a horizontally scrolling level-select map. GenerateLevelPanel lays out level,
 * bonus and story buttons world by world from stored grid offsets, records them in lookup tables
 * and has the line drawer connect them, then sets scroll limits, wires directional navigation and
 * plays any queued completion animations. Each frame Update switches the current world while
 * dragging, eases the panel toward the target world's x with a curve, and pulls the panel back
 * inside the limits. HandleInitialization must run before GenerateLevelPanel, and
 * GenerateLevelPanel before any centering or navigation call, because those index the per-world
 * button lists it fills.
 */
using LanreTec;

using Cinemachine;

using System;
using System.Collections;
using System.Collections.Generic;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class UILevelSelectPanel : AUIPanel
{
    #region Events

    /// <summary>
    /// Raised only from RefreshButtonsStates; this class does no per-button refresh of its own
    /// beyond invoking it.
    /// </summary>
    public readonly AEvent OnSaveClear = new AEvent();
    public readonly AEvent OnForceUnlockLevels = new AEvent();
    /// <summary>
    /// Raised from HandleLevelRequested only for unlocked levels, and only while the
    /// button-navigation toggle is off.
    /// </summary>
    public readonly AEvent<LevelData> OnLevelRequested = new AEvent<LevelData>();
    /// <summary>
    /// Raised after the queued completion animation ends, or at once from AnimateButtonsQueue when
    /// the queue is empty.
    /// </summary>
    public readonly AEvent OnCompleteLevelsAnimationEnded = new AEvent();
    /// <summary>
    /// Carries the target world and whether the panel will animate there; it is false for the
    /// instant placement in SetLastPlayedWorldInMiddle and for world switches found while dragging
    /// or scrolling.
    /// </summary>
    public readonly AEvent<WorldData, bool> OnWorldChange = new AEvent<WorldData, bool>();
    public readonly AEvent<StoryData> OnStoryRequested = new AEvent<StoryData>();

    #endregion

    #region Private Fields

    #region Lists and Dictionaries

    /// <summary>
    /// Every level, bonus and story button in creation order; index 0 is the fallback selection in
    /// GetLastValidLevel, so this must be non-empty once the map is built.
    /// </summary>
    private List<AUILevelSelectButton> m_ButtonsList = new List<AUILevelSelectButton>();
    /// <summary>
    /// Keys double as the duplicate check in InitializeLevelButton; story buttons are absent
    /// because they carry no level.
    /// </summary>
    private Dictionary<LevelData, AUILevelSelectButton> m_ButtonsDictionary = new Dictionary<LevelData, AUILevelSelectButton>();
    /// <summary>
    /// Per world: each level followed by its bonus buttons, then the story button if any. Index 0
    /// is normally the world's first level, and GoToWorld, GetMinAndMax and navigation all read
    /// from here.
    /// </summary>
    private Dictionary<WorldData, List<AUILevelSelectButton>> m_WorldButtonsDictionary = new Dictionary<WorldData, List<AUILevelSelectButton>>();
    private List<AUILevelSelectButton> m_StoryButtonList = new List<AUILevelSelectButton>();
    /// <summary>
    /// Holds a key only for worlds that received a story button; TryGetValue on other worlds yields
    /// null, which the navigation setters store as an empty link.
    /// </summary>
    private Dictionary<WorldData, AUILevelSelectButton> m_WorldStoryButtons = new Dictionary<WorldData, AUILevelSelectButton>();

    /// <summary>
    /// Last spacing seen; Offset returns it when no level-select data is loaded, and OnValidate
    /// compares against it to detect a spacing edit.
    /// </summary>
    private Vector2 m_OldOffset = new Vector2(250, 250);

    #region Offset Constants

    /// <summary>
    /// Grid steps written back by HandleResetOffset: one step right for main levels, one step up
    /// for bonus levels.
    /// </summary>
    private readonly Vector2Int m_LevelOffsetMult = Vector2Int.right;
    private readonly Vector2Int m_BonusOffsetMult = Vector2Int.up;

    #endregion

    #endregion

    #region Serialized Fields

    #region Generic Settings

    [Header("Prefabs")]
    [SerializeField]
    private AUILevelSelectButton m_LevelButtonPrefab;
    [SerializeField] private UIStoryButton m_StoryButtonPrefab;
    [SerializeField] private UIButtonSelectionMarker m_ButtonSelectionMarkerPrefab;
    public readonly Vector2 Anchor = new Vector2(0, .5f);

    #endregion

    #region Currently Selected Buttons

    /// <summary>
    /// Created at the end of GenerateLevelPanel, so it is null before the map exists.
    /// </summary>
    private UIButtonSelectionMarker m_ButtonSelectionMarker;
    /// <summary>
    /// Cached answer of GetLastValidLevel; once set, save data is not consulted again until
    /// SetLastValidButton replaces it.
    /// </summary>
    private AUILevelSelectButton m_LastMarkedButton;

    #endregion

    #region Panel Settings

    [Space]
    [SerializeField]
    private RectTransform m_Panel;
    [SerializeField]
    private RectTransform m_LevelButtonsDir;
    [SerializeField]
    private LevelSelectLineDrawer m_LineDrawer;

    /// <summary>
    /// World the panel is centered on or moving toward; the drag check measures distances from this
    /// world's centered position.
    /// </summary>
    private WorldData m_CurrentWorld;
    /// <summary>
    /// Set by AnimateLastButtonUnlocked; when a translation is running, AnimatePanelTranslation
    /// pulses this button on arrival, and the pulse coroutine clears it afterwards so the pulse is
    /// not repeated.
    /// </summary>
    private AUILevelSelectButton m_LastUnlockedButton;

    /// <summary>
    /// Translation state for AnimatePanelTranslation: the flag gates it, the timer is elapsed
    /// seconds fed to the curve, and the animation interpolates x from m_LastPosx to
    /// m_NextPanelPos.x.
    /// </summary>
    private bool m_AnimatePanel = false;
    private float m_AnimationTimer = 0;
    private Vector2 m_NextPanelPos = Vector2.zero;
    private float m_LastPosx;
    /// <summary>
    /// While true, each Update runs the closer-world check.
    /// </summary>
    private bool m_DragActive;

    #endregion

    #region Manager References

    private SaveManager m_SaveMgr;
    private AudioManager m_AudioMgr;

    #endregion

    #region Data References

    private LevelSelectData m_LevelSelectData;

    #endregion

    #region Animation Queue

    /// <summary>
    /// Filled through AddToAnimationQueue and played only from GenerateLevelPanel, so buttons must
    /// be queued before the map is generated to be animated.
    /// </summary>
    private List<AUILevelSelectButton> m_LevelButtonAnimationQueue = new List<AUILevelSelectButton>();

    #endregion

    #region Camera Settings

    /// <summary>
    /// Panel x limits for RubberBandCamera, replaced by SetMenuBoundaries; these defaults apply
    /// only until then.
    /// </summary>
    private float m_MinBoundary = 0;
    private float m_MaxBoundary = 1000;

    #endregion

    #region Animation Curves

    /// <summary>
    /// Sampled with elapsed seconds and used as the interpolation factor. Mathf.Lerp clamps that
    /// factor to 1, and the translation stops only when the panel lands exactly on the target, so
    /// the curve has to reach 1.
    /// </summary>
    [SerializeField]
    private AnimationCurve m_WorldTranslationCurve;

    #endregion

    #region Debugging

    [Header("Debug Prefabs")]
    [SerializeField]
    private UIWorldPivotDrag m_WorldPivotPrefab;
    [SerializeField] private UIButtonNavigator m_ButtonNavPrefab;
    private UIButtonNavigator m_ButtonNavigation;

    [SerializeField]
    private RectTransform m_DebugPanelTransform;
    [SerializeField]
    private UIButton m_ResetButton;
    [SerializeField]
    private Toggle m_NavigateToggle;
    [SerializeField]
    private Toggle m_SnapToGridToggle;
    private bool m_AreButtonsActive = false;
    [Header("Debug")]
    private List<UIWorldPivotDrag> m_WorldPivotsList = new List<UIWorldPivotDrag>();

    #endregion

    #endregion

    #region Private Fields

    /// <summary>
    /// Set when the last queued button is the last level of its world. It makes the queue coroutine
    /// run AnimateLastButtonUnlocked and makes GetLastValidLevel prefer the last unlocked level;
    /// nothing shown sets it back to false.
    /// </summary>
    private bool m_WasBaseQueue = false;

    #endregion

    #region Public Fields

    /// <summary>
    /// Size of one grid step, multiplied component-wise by integer step offsets; for example
    /// (250,250) times (1,0) gives (250,0). The getter falls back to m_OldOffset without data, but
    /// the setter writes straight to the data and so needs it loaded.
    /// </summary>
    public Vector2 Offset
    {
        get
        {
            if (m_LevelSelectData != null)
                return m_LevelSelectData.LevelSelectMapOffset;
            return m_OldOffset;
        }
        set
        {
            m_LevelSelectData.LevelSelectMapOffset = value;
        }
    }
    public UIButtonSelectionMarker ButtonSelectionMarker => m_ButtonSelectionMarker;
    public RectTransform Panel => m_Panel;
    public WorldData CurrentWorld => m_CurrentWorld;
    public bool IsButtonNavigationOn => m_NavigateToggle.isOn;
    public bool IsSnapToGridOn => m_SnapToGridToggle.isOn;
    public bool AreButtonsActive => m_AreButtonsActive;

    #endregion

    #region Private Methods

    #region Initialization

    /// <summary>
    /// Fetches the data and managers that every later method uses, then seeds m_OldOffset from the
    /// loaded spacing so OnValidate redraws only on a later change.
    /// </summary>
    protected override void HandleInitialization()
    {
        base.HandleInitialization();

        m_LevelSelectData = AppManager.Instance.Menu.LevelSelectData;
        m_AudioMgr = AppManager.Instance.Audio;
        m_SaveMgr = AppManager.Instance.Save;

        m_DebugPanelTransform.gameObject.SetActive(false);

        m_OldOffset = Offset;

        // Numbering runs here, before any buttons are built from the data.
        m_LevelSelectData.SetLevelsNumber();
        m_LevelSelectData.SetStoryCardsNumbers();

        // The reset button and navigation toggle are optional inspector references and are hooked
        // up only when assigned.
        if (m_ResetButton)
            m_Binder.Bind(m_ResetButton.OnClicked, HandleResetOffset);
        if (m_NavigateToggle)
            m_NavigateToggle.onValueChanged.AddListener(HandleLevelButtonNavToggle);
    }

    #endregion

    #region MonoBehaviour Regular Update

    /// <summary>
    /// Order matters: the drag check may retarget the world without animating, the translation step
    /// then moves the panel, and the rubber band finally pulls it back inside the limits.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        CheckCurrentWorldOnDrag();
        AnimatePanelTranslation();
        RubberBandCamera();
    }

    #endregion

    #region Panel Management

    /// <summary>
    /// Takes the Last Played World (stored on Save) and sets the panel on it
    /// </summary>
    public void SetLastPlayedWorldInMiddle()
    {
        // Matches worlds by name against the saved last world; the first match wins. With no match
        // the first world is used, and both paths place the panel instantly and report the change
        // with animate false.
        for (int i = 0; i < m_LevelSelectData.Worlds.Count; ++i)
        {
            WorldData world = m_LevelSelectData.Worlds[i];
            if (world.Name == m_SaveMgr.LastWorld)
            {
                m_Panel.anchoredPosition = GetPanelPosition(world);
                m_CurrentWorld = world;
                OnWorldChange.Invoke(m_CurrentWorld, false);
                return;
            }
        }
        m_Panel.anchoredPosition = GetPanelPosition(m_LevelSelectData.FirstWorld);
        m_CurrentWorld = m_LevelSelectData.FirstWorld;
        OnWorldChange.Invoke(m_CurrentWorld, false);
    }

    private Vector2 GetPanelPosition(WorldData world)
    {
        // Centers the world's button span, then shifts by a constant scaled by the screen aspect
        // ratio. Example: buttons spanning x 400 to 1400 give a middle of 900; on 1920x1080 the
        // shift is 540 × 1.777 ≈ 960, so the panel x is -900 + 960 = 60.
        return new Vector2(-GetWorldMiddlePoint(world) + GOLDEN_RATIO * ((float)Screen.width / Screen.height), 0);
    }

    #endregion

    #region Level Select Button Management

    /// <summary>
    /// Updates level select buttons to reflect data save changes
    /// </summary>
    public void RefreshButtonsStates()
    {
        OnSaveClear.Invoke();
    }

    public void SetForceButtonsState()
    {
        OnForceUnlockLevels.Invoke();
    }

    #region Initialization Methods

    /// <summary>
    /// Returns null when the level already has a button, so every caller must skip null results;
    /// otherwise the new button is linked to prevButton and registered in both lookup tables.
    /// </summary>
    private AUILevelSelectButton InitializeLevelButton(LevelData level, Vector2 pos, AUILevelSelectButton prevButton,
                                                       bool bonus = false)
    {
        if (m_ButtonsDictionary.ContainsKey(level))
        {
            Debug.LogWarning("Duplicate level found! " + level);
            return null;
        }

        AUILevelSelectButton newButton = Instantiate(m_LevelButtonPrefab, m_LevelButtonsDir);
        newButton.Initialize(this); //keep initialization first
        newButton.SetValues(level, pos, prevButton, bonus);

        m_ButtonsDictionary.Add(level, newButton);
        m_ButtonsList.Add(newButton);

        // Every level button's click goes through HandleLevelRequested, which decides between
        // navigation editing and requesting the level.
        m_Binder.Bind<LevelData, bool>(newButton.OnLevelRequested, HandleLevelRequested);

        return newButton;
    }

    /// <summary>
    /// Story buttons are placed directly at pos rather than via SetValues and are kept out of
    /// m_ButtonsDictionary. Dictionary.Add throws for a repeated key, so each world can get only
    /// one story button.
    /// </summary>
    private AUILevelSelectButton InitializeStoryButton(WorldData world, Vector2 pos, AUILevelSelectButton prev)
    {
        AUILevelSelectButton newButton = Instantiate(m_StoryButtonPrefab, m_LevelButtonsDir);
        newButton.Initialize(world, m_LevelSelectData, this, prev);

        newButton.RectTransform.anchoredPosition = pos;

        m_ButtonsList.Add(newButton);

        m_Binder.Bind<StoryData>(newButton.OnStoryRequested, HandleStoryRequested);
        m_StoryButtonList.Add(newButton);
        m_WorldStoryButtons.Add(world, newButton);

        return newButton;
    }

    #endregion

    /// <summary>
    /// Generates a list of vertical levels, if a level requests for it.
    /// Pretty much useless for now. In the future, this would allow
    /// buttons to have both vertical and horizontal connections
    /// </summary>
    /// <param name="parentButton">Parent of the line.</param>
    private List<AUILevelSelectButton> GenerateBonusLevelLineList(AUILevelSelectButton parentButton, WorldData world, int levelID)
    {
        // The returned list holds only the bonus buttons, while lineList begins with the parent so
        // the drawn bonus line starts at it.
        List<AUILevelSelectButton> list = new List<AUILevelSelectButton>();
        List<AUILevelSelectButton> lineList = new List<AUILevelSelectButton>();

        int levelCount = world.CountBonusLevels(levelID);

        if (levelCount > 0)
        {
            lineList.Add(parentButton);
            AUILevelSelectButton currentButton = parentButton;
            // Running position, starting from the parent and advanced by each bonus offset in
            // turn.
            Vector2 dir = currentButton.RectTransform.anchoredPosition;

            for (int i = 0; i < levelCount; i++)
            {
                LevelData data = world.GetBonus(levelID, i);
                Vector2Int offset = world.GetBonusOffset(levelID, i);
                
                // A zero step in the data is replaced with one step up and written back, so
                // building the map can modify the stored world data.
                if(offset == Vector2.zero)
                {
                    world.SetBonusOffset(levelID, i, Vector2Int.up);
                    offset = world.GetBonusOffset(levelID, i);
                }

                // Steps accumulate: with the parent at (400,0), Offset (250,250) and two up steps,
                // bonuses land at (400,250) and then (400,500).
                dir += Offset * offset;
                // Each bonus is chained to the button before it, the first one to the parent
                // level.
                currentButton = InitializeLevelButton(data, dir, currentButton, true);
                list.Add(currentButton);
                lineList.Add(currentButton);
            }
            // A bonus line is drawn only when the level has at least one bonus.
            m_LineDrawer.AddLevelSelectLine(lineList, ELineType.Bonus);
        }

        return list;
    }

    #endregion

    #region Button Event Handling

    /// <summary>
    /// With the navigation toggle on, a click selects the button for offset editing instead of
    /// requesting the level; with it off, locked levels are ignored.
    /// </summary>
    private void HandleLevelRequested(LevelData data, bool isUnlocked)
    {
        SettingsManager settings = AppManager.Instance.Settings;
        
        if (IsButtonNavigationOn)
        {
            HandleButtonNavigationSet(data);
            return;
        }
        if (isUnlocked)
            OnLevelRequested.Invoke(data);
    }
    private void HandleStoryRequested(StoryData story)
    {
        OnStoryRequested.Invoke(story);
    }

    #endregion

    #region Initialization Methods

    /// <summary>
    /// Creates a draggable pivot for the world under the panel and records it so the navigation
    /// toggle and offset reset can reach it.
    /// </summary>
    private void InitializeWorldPivot(WorldData world)
    {
        UIWorldPivotDrag pivot = Instantiate(m_WorldPivotPrefab, m_Panel);
        pivot.Initialize(world, this);
        m_WorldPivotsList.Add(pivot);
    }

    #region Public Methods

    /// <summary>
    /// Main method to initialize the Level select panel and all of it's children
    /// </summary>
    public void GenerateLevelPanel()
    {
        // Starting position before the first level's step; for example (150,0) plus one right step
        // of (250,250) puts the first level at (400,0).
        Vector2 currentPos = new Vector2(150, 0);

        AUILevelSelectButton prevButton = null, currentButton = null;
        AUILevelSelectButton story = null;

        // prevList feeds the world connector line with the previous world's end button and this
        // world's first level; currList collects everything that goes into the per-world table.
        List<AUILevelSelectButton> prevList = new List<AUILevelSelectButton>(),
                                   currList = new List<AUILevelSelectButton>();

        foreach (WorldData world in m_LevelSelectData.Worlds)
        {
            List<AUILevelSelectButton> list = new List<AUILevelSelectButton>();

            //set starting world position if there is one saved on Save
            if (world.WorldMapStartPos != Vector2.zero)
            {
                currentPos = world.WorldMapStartPos;
            }

            for (int i = 0; i < world.Levels.Count; ++i)
            {
                LevelData level = world.GetLevelAt(i);

                Vector2Int offset = world.GetLevelOffset(i);
                
                // As with bonus levels, a zero step is replaced with one step right and written
                // back to the world data.
                if(offset == Vector2.zero)
                {
                    world.SetLevelOffset(i, Vector2Int.right);
                    offset = world.GetLevelOffset(i);
                }

                currentPos += offset * Offset;

                currentButton = InitializeLevelButton(level, currentPos, prevButton);
                // A null result means a duplicate level, which is skipped; prevButton stays on the
                // last created button so the chain continues across the gap.
                if (currentButton != null)
                {
                    list.Add(currentButton);
                    currList.Add(currentButton);

                    // The first and last flags drive border navigation, the left-jump target in
                    // GoToNextWorld and the end-of-world check on the animation queue.
                    if (i == 0)
                    {
                        prevList.Add(currentButton);
                        currentButton.SetIsFirstInWorld();
                    }
                    else if (i == world.Levels.Count - 1)
                    {
                        currentButton.SetIsLastInWorld();
                    }

                    // Bonus buttons are built right after their parent so they follow it in the
                    // world's button list.
                    List<AUILevelSelectButton> newList = GenerateBonusLevelLineList(currentButton, world, i);
                    if (newList.Count > 0)
                    {
                        currList.AddRange(newList);
                    }

                    prevButton = currentButton;
                }
            }

            //init story button

            // a world without one links to the next world from its last level
            story = prevButton;
            // A story button is made only when the world has story data with a postcard sprite; a
            // zero story step is defaulted to one step right before use.
            if (world.StoryData != null && world.StoryData.PostcardSprite != null)
            {
                if (world.StoryButtonOffset == Vector2Int.zero)
                {
                    world.SetStoryOffset(Vector2Int.right);
                }


                // Placed relative to the last created level with its own spacing; for example a
                // last level at (1400,0) with spacing (300,300) and step (1,0) gives (1700,0).
                Vector2 storyPos = prevButton.RectTransform.anchoredPosition + m_LevelSelectData.StorySelectMapOffset *
                    world.StoryButtonOffset;

                story = InitializeStoryButton(world, storyPos, prevButton);
                currList.Add(story);
                list.Add(story);
            }
                
            // Dictionary.Add requires each world to appear once in the world list.
            m_WorldButtonsDictionary.Add(world, currList);
            currList = new List<AUILevelSelectButton>();

            // The connector runs from the previous world's end button to this world's first level;
            // for the first world it holds only that level. The list is then reset to this world's
            // end for the next pass.
            m_LineDrawer.AddLevelSelectLine(prevList, ELineType.World);
            prevList = new List<AUILevelSelectButton>();
            prevList.Add(story);
            // The level line runs through every level of the world and its story button, if there
            // is one.
            m_LineDrawer.AddLevelSelectLine(list, ELineType.Level);
        }

        // These steps follow the loop because boundaries need every world's buttons placed and
        // border navigation looks up neighbouring worlds in the table.
        m_ButtonSelectionMarker = Instantiate(m_ButtonSelectionMarkerPrefab, m_LevelButtonsDir);
        SetMenuBoundaries();
        AssignButtonsNavigation();
        AnimateButtonsQueue();

    }

    #endregion

    #region Level Complete Related Actions

    /// <summary>
    /// Decides the follow-up from the last queued button before starting the coroutine; the save's
    /// queue is cleared at once while the coroutine plays from its own in-memory list.
    /// </summary>
    private void AnimateButtonsQueue()
    {
        if (m_LevelButtonAnimationQueue.Count > 0)
        {
            if (m_LevelButtonAnimationQueue[m_LevelButtonAnimationQueue.Count - 1].IsLastInWorld)
            {
                m_WasBaseQueue = true;
            }
            StartCoroutine(AnimateButtonsQueueCoroutine());

            m_SaveMgr.ClearLevelsQueue();
        }
        else
        {
            OnCompleteLevelsAnimationEnded.Invoke();
        }
    }

    /// <summary>
    /// Waits 0.5 s, then completes one button every 0.2 s with a sound, so three buttons finish
    /// about 1.1 s after the start. The end event fires before the follow-up unlock animation or
    /// world highlight.
    /// </summary>
    private IEnumerator AnimateButtonsQueueCoroutine()
    {
        yield return new WaitForSeconds(0.5f);
        foreach (AUILevelSelectButton button in m_LevelButtonAnimationQueue)
        {
            button.SetCompleteState();
            m_AudioMgr.PlayMenuUISFX(EMenuUISFX.LevelSelectComplete);
            yield return new WaitForSeconds(0.2f);
        }
        m_LevelButtonAnimationQueue.Clear();
        OnCompleteLevelsAnimationEnded.Invoke();

        if (m_WasBaseQueue)
        {
            AnimateLastButtonUnlocked();
        }
        else
        {
            AppManager.Instance.Menu.UIMgr.TopPanel.HighlightWorldButton(m_CurrentWorld, false);
        }
    }

    /// <summary>
    /// Finds the button by matching the saved level name against each level asset's name. If that
    /// level's world differs from the saved world, the save is updated and the panel animates
    /// there, with the pulse deferred to the end of the translation; otherwise it pulses at once.
    /// </summary>
    private void AnimateLastButtonUnlocked()
    {
        string lastUnlocked = m_SaveMgr.LastUnlocked;
        AUILevelSelectButton button = null;

        if (lastUnlocked == string.Empty)
        {
            return;
        }
        else
        {
            foreach (LevelData levelData in m_ButtonsDictionary.Keys)
            {
                if (levelData.name == lastUnlocked)
                {
                    m_ButtonsDictionary.TryGetValue(levelData, out button);
                    m_LastUnlockedButton = button;
                    break;
                }
            }
            if (m_LastUnlockedButton != null)
            {
                if (m_SaveMgr.LastWorld != m_LevelSelectData.GetWorld(m_LastUnlockedButton.Level).Name)
                {
                    WorldData world = m_LevelSelectData.GetWorld(m_LastUnlockedButton.Level);
                    m_SaveMgr.LastWorld = world.Name;
                    SetupPanelAnimation(world);
                }
                else
                    StartCoroutine(AnimateLastButtonUnlockedCoroutine());       

            }
        }

    }

    /// <summary>
    /// Three pulses of 0.2 s at scale 1.1 and 0.2 s at normal scale, about 1.2 s in total.
    /// </summary>
    private IEnumerator AnimateLastButtonUnlockedCoroutine()
    {
        if (m_LastUnlockedButton != null)
        {
            for (int i = 0; i < 3; ++i)
            {
                m_LastUnlockedButton.RectTransform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
                yield return new WaitForSeconds(0.2f);
                m_LastUnlockedButton.RectTransform.localScale = new Vector3(1, 1, 1);
                yield return new WaitForSeconds(0.2f);
            }


            m_LastUnlockedButton = null;
        }
    }

    #endregion

    #region Panel Translation Animations / Implementations

    /// <summary>
    /// Loads the next world in the Level Select World List
    /// </summary>
    /// <param name="iterator">1 for left button and -1 for right button</param>
    public void GoToNextWorld(int iterator)
    {
        // An iterator of 1 targets the next world in the list and -1 the previous one; any other
        // value, or a step past either end, only plays the out-of-bounds sound.
        int worldIndex = m_LevelSelectData.GetWorldIndex(m_CurrentWorld);

        if ((iterator == -1 && worldIndex > 0) || (iterator == 1 && worldIndex < m_LevelSelectData.Worlds.Count - 1))
        {
            WorldData world = m_LevelSelectData.Worlds[worldIndex + iterator];

            if (world != null)
            {
                List<AUILevelSelectButton> buttonList = new List<AUILevelSelectButton>();
                // TryGetValue overwrites the local list and yields null for a world with no entry.
                m_WorldButtonsDictionary.TryGetValue(world, out buttonList);

                // Scans back from the end for the world's last level, so moving to the previous
                // world lands on its last level rather than its story button; moving forward
                // selects the first button.
                int storyListIndex = buttonList.Count - 1;

                for (int i = storyListIndex; i >= 0; i--)
                {
                    if (buttonList[i].IsLastInWorld)
                    {
                        storyListIndex = i;
                        break;
                    }
                }

                AUILevelSelectButton button = iterator == 1 ? buttonList[0] : buttonList[storyListIndex];
                m_ButtonSelectionMarker.AssignButton(button, false);
                SetupPanelAnimation(world);
            }
        }
        else
        {
            m_AudioMgr.PlayMenuUISFX(EMenuUISFX.OutOfBoundsWorld);
        }
    }

    /// <summary>
    /// Selects the world's first button and animates the panel to center it.
    /// </summary>
    public void GoToWorld(WorldData world)
    {
        if (world != null)
        {
            List<AUILevelSelectButton> buttonList = new List<AUILevelSelectButton>();
            m_WorldButtonsDictionary.TryGetValue(world, out buttonList);
            AUILevelSelectButton button = buttonList[0];

            m_ButtonSelectionMarker.AssignButton(button, false);
            SetupPanelAnimation(world);
        }        
    }

    public void SetDragActive(bool active)
    {
        m_DragActive = active;
    }

    #region Line Redraw Methods

    /// <summary>
    /// Each button recomputes its own transform, and the limits are recomputed because world
    /// extents may have moved; navigation links are not reassigned here.
    /// </summary>
    public void RedrawLevelSelectButtons()
    {
        foreach (AUILevelSelectButton button in m_ButtonsList)
        {
            button.RefreshTransform();
        }

        SetMenuBoundaries();
    }

    /// <summary>
    /// Also to be called in the OnDrag Event for the hierarchy object containing the scroll rect
    /// </summary>
    public void CheckCurrentWorld()
    {
        // Takes the world from the marked button, falling back to the story's world index for
        // story buttons, which have no level. It retargets only when no translation is running and
        // the panel is on another world or off its exact centered x.
        if (m_ButtonSelectionMarker.CurrentButton != null)
        {
            WorldData world = m_LevelSelectData.GetWorld(m_ButtonSelectionMarker.CurrentButton.Level);
            if (world == null)
                world = m_LevelSelectData.GetWorld(m_ButtonSelectionMarker.CurrentButton.StoryData.WorldIndex);

            if (!m_AnimatePanel && world != null)
            {
                if (world != m_CurrentWorld ||
                    m_Panel.anchoredPosition.x != GetPanelPosition(world).x)
                {
                    SetupPanelAnimation(world);
                }
            }
        }
    }

    /// <summary>
    /// Called every frame via Update method - checks if
    /// there's a world that is closer and should be switched to
    /// </summary>
    private void CheckCurrentWorldOnDrag()
    {
        if (m_DragActive)
        {
            CheckCloserWorld();
        }
    }

    /// <summary>
    /// Called through OnScroll event, checks 
    /// if switch between worlds is needed
    /// </summary>
    public void CheckCurrentWorldOnScroll()
    {
        CheckCloserWorld();
    }

    /// <summary>
    /// Checks the next world that should be loaded in on scroll / drag
    /// </summary>
    private void CheckCloserWorld()
    {
        // Switches to a neighbour whenever the panel is closer to that neighbour's centered x than
        // to the current one, without animating, so the user keeps control. Example: current at
        // -500, next at -1500, panel at -1100: 400 < 600, so the next world becomes current.
        WorldData prevWorld = null;
        WorldData nextWorld = null;

        float positionPrev = 0;
        float positionNext = 0;

        int currentWorldIterator = m_LevelSelectData.GetWorldIndex(m_CurrentWorld);
        float positionCurrent = GetPanelPosition(m_CurrentWorld).x;

        if (currentWorldIterator > 0)
        {
            prevWorld = m_LevelSelectData.Worlds[currentWorldIterator - 1];
            positionPrev = GetPanelPosition(prevWorld).x;
        }

        if (currentWorldIterator < m_LevelSelectData.Worlds.Count - 1)
        {
            nextWorld = m_LevelSelectData.Worlds[currentWorldIterator + 1];
            positionNext = GetPanelPosition(nextWorld).x;
        }

        if (prevWorld != null && Mathf.Abs(positionPrev - m_Panel.anchoredPosition.x) <
            Mathf.Abs(m_Panel.anchoredPosition.x - positionCurrent))
        {
            SetupPanelAnimation(prevWorld, false);
        }

        if (nextWorld != null && Mathf.Abs(positionNext - m_Panel.anchoredPosition.x) <
            Mathf.Abs(m_Panel.anchoredPosition.x - positionCurrent))
        {
            SetupPanelAnimation(nextWorld, false);
        }
    }

    /// <summary>
    /// Records the start x and target before raising the event. With animate false it only updates
    /// the world and target and stops any running translation.
    /// </summary>
    private void SetupPanelAnimation(WorldData world, bool animate = true)
    {
        if (world != null)
        {
            m_CurrentWorld = world;
            m_NextPanelPos = GetPanelPosition(world);
            m_LastPosx = m_Panel.anchoredPosition.x;
            OnWorldChange.Invoke(world, animate);

            m_AnimationTimer = 0;
            m_AnimatePanel = animate;
        }
    }

    private void AnimatePanelTranslation()
    {
        if (m_AnimatePanel)
        {
            // The timer advances after sampling, so the first frame samples the curve at 0; y is
            // always forced to 0.
            m_Panel.anchoredPosition = new Vector2(Mathf.Lerp(
                m_LastPosx,
                m_NextPanelPos.x,
                m_WorldTranslationCurve.Evaluate(m_AnimationTimer)),
                0);
            m_AnimationTimer += Time.deltaTime;

            // Completion needs the exact target position, reached once the clamped interpolation
            // factor hits 1; then any pending unlocked button gets its pulse.
            if (m_Panel.anchoredPosition == m_NextPanelPos)
            {
                m_AnimationTimer = 0;
                m_AnimatePanel = false;

                if (m_LastUnlockedButton != null)
                {
                    StartCoroutine(AnimateLastButtonUnlockedCoroutine());
                }
            }
        }
    }

    /// <summary>
    /// Checks if camera is close to the end of the worlds.
    /// If it's out of bounds, gently translates it back
    /// </summary>
    public void RubberBandCamera()
    {
        // Each frame moves 10% of the remaining distance toward the violated limit; for example,
        // with a limit of -3000 and the panel at -3200, the next x is -3180.
        float val = 0;

        if (m_Panel.anchoredPosition.x < m_MinBoundary)
        {
            val = Mathf.Lerp(m_Panel.anchoredPosition.x, m_MinBoundary, 0.1f);
        }
        else if (m_Panel.anchoredPosition.x > m_MaxBoundary)
        {
            val = Mathf.Lerp(m_Panel.anchoredPosition.x, m_MaxBoundary, 0.1f);
        }

        if (val != 0)
            m_Panel.anchoredPosition = new Vector3(val, 0);
    }

    #endregion

    #endregion

    #region Animation Queue and Previously Played Level Management

    public void AddToAnimationQueue(AUILevelSelectButton button)
    {
        m_LevelButtonAnimationQueue.Add(button);
    }

    #endregion

    #endregion

    #region Calculations

    /// <summary>
    /// Runs when inspector values change; during play a changed spacing repositions all buttons.
    /// </summary>
    private void OnValidate()
    {
        if (Application.isPlaying && Offset != m_OldOffset)
        {
            m_OldOffset = Offset;
            RedrawLevelSelectButtons();
        }
    }

    private float GetWorldMiddlePoint(WorldData world)
    {
        float min, max;

        GetMinAndMax(world, out min, out max);

        // For example, a min of 400 and max of 1400 give (1000 / 2) + 400 = 900.
        return ((max - min) / 2) + min;
    }

    private float GetWorldWidth(WorldData world)
    {
        float min, max;

        GetMinAndMax(world, out min, out max);

        return max - min;
    }

    /// <summary>
    /// The world must have a non-empty entry in the per-world table. min is seeded from the first
    /// button but max from 0, so the reported max is never below 0.
    /// </summary>
    private void GetMinAndMax(WorldData world, out float min, out float max)
    {
        List<AUILevelSelectButton> buttons = new List<AUILevelSelectButton>();
        m_WorldButtonsDictionary.TryGetValue(world, out buttons);

        min = buttons[0].RectTransform.anchoredPosition.x;
        max = 0;

        foreach (AUILevelSelectButton button in buttons)
        {
            float p = button.RectTransform.anchoredPosition.x;

            min = p < min ? p : min;
            max = p > max ? p : max;
        }
    }

    public void SetMenuBoundaries()
    {
        // With worlds laid out left to right, the last world needs the most negative panel x, so
        // it gives the lower limit and the first world the upper one.
        m_MinBoundary = GetPanelPosition(m_LevelSelectData.LastWorld).x;
        m_MaxBoundary = GetPanelPosition(m_LevelSelectData.FirstWorld).x;
    }
    #endregion

    #endregion

    #region Public Methods

    #region Selection Related
    public void SetButtonsActive(bool active)
    {
        m_AreButtonsActive = active;
    }

    /// <summary>
    /// The result is cached. It prefers the last played level, or the last unlocked one when
    /// nothing was played or a world was just finished, and then the other name if that is still
    /// empty. With no name, it uses the saved last world's first button, or the first button
    /// overall. A name match among level buttons then takes priority, and m_ButtonsList[0] is the
    /// final fallback.
    /// </summary>
    public AUILevelSelectButton GetLastValidLevel()
    {
        if (m_LastMarkedButton == null)
        {
            string checkForStoryLevel = m_SaveMgr.LastPlayed;

            if (string.IsNullOrEmpty(checkForStoryLevel) || 
                m_WasBaseQueue)
            {
                checkForStoryLevel = m_SaveMgr.LastUnlocked;
            }

            if (string.IsNullOrEmpty(checkForStoryLevel) &&
                m_WasBaseQueue)
            {
                checkForStoryLevel = m_SaveMgr.LastPlayed;
            }

            if (string.IsNullOrEmpty(checkForStoryLevel))
            {
                string lastWorld = m_SaveMgr.LastWorld;
                LevelSelectData lsd = AppManager.Instance.Menu.LevelSelectData;

                if (lastWorld != null && lastWorld != string.Empty)
                {
                    List<AUILevelSelectButton> worldButtons = new List<AUILevelSelectButton>();

                    for (int i = 0; i < lsd.Worlds.Count; i++)
                    {
                        WorldData world = lsd.Worlds[i];
                        if (world.Name == lastWorld)
                        {
                            m_WorldButtonsDictionary.TryGetValue(world, out worldButtons);
                            break;
                        }
                    }

                    if (worldButtons != null && worldButtons.Count > 0)
                        m_LastMarkedButton = worldButtons[0];
                }
                else
                {
                    m_LastMarkedButton = m_ButtonsList[0];
                }
            }

            foreach (AUILevelSelectButton button in m_ButtonsList)
            {
                if (button.Level != null)
                {
                    if (button.Level.name == checkForStoryLevel)
                    {
                        m_LastMarkedButton = button;
                        break;
                    }
                }
            }
        }

        if (m_LastMarkedButton == null)
        {
            m_LastMarkedButton = m_ButtonsList[0];
        }

        return m_LastMarkedButton;
    }

    public void SetLastValidButton(AUILevelSelectButton button)
    {
        m_LastMarkedButton = button;
    }

    /// <summary>
    /// Only the four unit vectors map to a neighbour; diagonals, zero or longer vectors return
    /// null.
    /// </summary>
    public AUILevelSelectButton GetButtonWithPos(AUILevelSelectButton button, Vector2Int moveVectorInt)
    {
        if (moveVectorInt == Vector2Int.right)
        {
            return button.NavHelper.RightButton;
        }
        if (moveVectorInt == Vector2Int.left)
        {
            return button.NavHelper.LeftButton;
        }
        if (moveVectorInt == Vector2Int.up)
        {
            return button.NavHelper.UpButton;
        }
        if (moveVectorInt == Vector2Int.down)
        {
            return button.NavHelper.DownButton;
        }

        return null;
    }

    #endregion

    #region Navigation
    /// <summary>
    /// Grid links come first, then AssignStoryNav overrides the left and right links of story
    /// buttons.
    /// </summary>
    public void AssignButtonsNavigation()
    {
        for (int i = 0; i <= m_ButtonsList.Count - 1; i++)
        {
            AUILevelSelectButton button = m_ButtonsList[i];
            AssignNav(button, EButtonNavDir.Right);
            AssignNav(button, EButtonNavDir.Left);
            AssignNav(button, EButtonNavDir.Up);
            AssignNav(button, EButtonNavDir.Down);
        }

        AssignStoryNav();
    }

    /// <summary>
    /// A story button's left link is its previous neighbour, and its right link is the first button
    /// of the next world, looked up by index. The last world's story button gets no right link
    /// here.
    /// </summary>
    private void AssignStoryNav()
    {
        for (int i = 0; i <= m_StoryButtonList.Count - 1; i++)
        {
            AUILevelSelectButton button = m_StoryButtonList[i];
            int index = button.StoryData.WorldIndex;
            WorldData nextWorld = null;

            if (index < m_LevelSelectData.Worlds.Count - 1)
                nextWorld = m_LevelSelectData.GetWorld(index + 1);

            List<AUILevelSelectButton> buttons = new List<AUILevelSelectButton>();

            button.NavHelper.LeftButton = button.PrevNeighbourButton;

            if (nextWorld != null)
            {
                m_WorldButtonsDictionary.TryGetValue(nextWorld, out buttons);
                if (buttons != null && buttons.Count > 0)
                    button.NavHelper.RightButton = buttons[0];
            }
        }
    }

    /// <summary>
    /// Checks button matching for navigation
    /// </summary>
    /// <param name="button">Button to assing</param>
    /// <param name="dir">Direction to check</param>
    private void AssignNav(AUILevelSelectButton button, EButtonNavDir dir)
    {
        // Searches only the button's own world, one to three grid steps away in the direction, by
        // exact position equality, and the first hit wins. Example: with Offset (250,250) and a
        // button at (400,0), right checks (650,0), (900,0) and (1150,0). Without a hit, left and
        // right fall back to border navigation.
        WorldData world;

        if (button.Level != null)
        {
            world = m_LevelSelectData.GetWorld(button.Level);
        }
        else
        {
            world = m_LevelSelectData.GetWorld(button.StoryData.WorldIndex);
        }

        List<AUILevelSelectButton> buttons = new List<AUILevelSelectButton>();
        m_WorldButtonsDictionary.TryGetValue(world, out buttons);

        Vector2Int vec = GetDirectionVector(dir);

        if (buttons != null && buttons.Count > 0)
        {
            for (int i = 1; i <= BUTTON_NAV_MAX_DISTANCE; i++)
            {
                Vector2 scaledPos = button.RectTransform.anchoredPosition +
                                    vec * Offset * i;

                foreach (AUILevelSelectButton levelButton in buttons)
                {
                    if (levelButton.RectTransform.anchoredPosition == scaledPos)
                    {
                        switch (dir)
                        {
                            case EButtonNavDir.Right:
                                button.NavHelper.RightButton = levelButton;
                                break;
                            case EButtonNavDir.Down:
                                button.NavHelper.DownButton = levelButton;
                                break;
                            case EButtonNavDir.Left:
                                button.NavHelper.LeftButton = levelButton;
                                break;
                            case EButtonNavDir.Up:
                                button.NavHelper.UpButton = levelButton;
                                break;
                        }
                        return;
                    }
                }
            }


            AssignBorderNavigation(dir, button, world);
        }
    }

    /// <summary>
    /// Applies only to horizontal moves from a world's first or last level. Right from the last
    /// level goes to this world's story button. Left from the first level goes to the previous
    /// world's story button, and the final world, having no next world, still links right to its
    /// own story.
    /// </summary>
    private void AssignBorderNavigation(EButtonNavDir dir, AUILevelSelectButton button, WorldData world)
    {
        int ind;
        bool bEndInWorld;

        if (dir == EButtonNavDir.Right)
        {
            ind = 1;
            bEndInWorld = button.IsLastInWorld;
        }
        else if (dir == EButtonNavDir.Left)
        {
            ind = -1;
            bEndInWorld = button.IsFirstInWorld;
        }
        else
            return;

        if (bEndInWorld)
        {
            int worldIndex = m_LevelSelectData.GetWorldIndex(world);
            List<AUILevelSelectButton> buttons = new List<AUILevelSelectButton>();

            if (worldIndex + ind >= 0 && worldIndex + ind <= m_LevelSelectData.Worlds.Count - 1)
            {
                WorldData nextWorld = m_LevelSelectData.Worlds[worldIndex + ind];

                if (nextWorld != null)
                {
                    m_WorldButtonsDictionary.TryGetValue(nextWorld, out buttons);

                    if (buttons != null)
                    {

                        if (ind == -1)
                        {
                            SetLeftNavigationToStory(button, nextWorld);
                        }
                        else
                        {
                            SetRightNavigationToStory(button, world);
                        }

                        return;
                    }
                }
            }

            if (worldIndex == m_LevelSelectData.Worlds.Count - 1)
            {
                SetRightNavigationToStory(button, world);
            }
        }
    }

    /// <summary>
    /// A world without a story button yields null, which clears the link.
    /// </summary>
    private void SetRightNavigationToStory(AUILevelSelectButton button, WorldData world)
    {
        AUILevelSelectButton storyButton;

        m_WorldStoryButtons.TryGetValue(world, out storyButton);
        button.NavHelper.RightButton = storyButton;
    }

    private void SetLeftNavigationToStory(AUILevelSelectButton button, WorldData world)
    {
        AUILevelSelectButton storyButton;

        m_WorldStoryButtons.TryGetValue(world, out storyButton);
        button.NavHelper.LeftButton = storyButton;
    }

    /// <summary>
    /// gets offset vector to render based on Enum
    /// </summary>
    /// <param name="dir">Selected direction</param>
    private Vector2Int GetDirectionVector(EButtonNavDir dir)
    {
        // Maps each direction to its unit grid step; anchored UI positions grow upward, so up
        // means a positive y step.
        switch (dir)
        {
            case EButtonNavDir.Right:
                return Vector2Int.right;
            case EButtonNavDir.Left:
                return Vector2Int.left;
            case EButtonNavDir.Down:
                return Vector2Int.down;
            case EButtonNavDir.Up:
                return Vector2Int.up;
            default:
                return Vector2Int.zero;
        }
    }

    #endregion

    #endregion

    #region Debugging

    /// <summary>
    /// Resets only the world of the button currently held by the navigator: its pivot, then every
    /// button's stored step back to the defaults, before redrawing and refreshing the navigator.
    /// </summary>
    private void HandleResetOffset()
    {
        List<AUILevelSelectButton> selectedButtons = new List<AUILevelSelectButton>();
        WorldData world = null;

        if (m_ButtonNavigation != null && m_ButtonNavigation.Button != null)
        {
            world = m_LevelSelectData.GetWorld(m_ButtonNavigation.Button.Level);
            if (world != null)
                m_WorldButtonsDictionary.TryGetValue(world, out selectedButtons);
        }
      
        if (selectedButtons != null && selectedButtons.Count > 0)
        {
            foreach (UIWorldPivotDrag pivot in m_WorldPivotsList)
            {
                if (pivot.World == world)
                {
                    pivot.ResetOffset();
                }
            }

            for (int i = 0; i <= selectedButtons.Count - 1; ++i)
            {
                AUILevelSelectButton button = selectedButtons[i];
                if (button.IsBonus)
                    world.SetBonusOffset(button.Level, m_BonusOffsetMult);
                else
                    world.SetLevelOffset(button.Level, m_LevelOffsetMult);
            }
            RedrawLevelSelectButtons();
            if (m_ButtonNavigation != null)
            {
                m_ButtonNavigation.RefreshSelf();
            }
        }
    }

    /// <summary>
    /// The toggle value is ignored. The first change creates the navigator under the panel, later
    /// changes call its SetActive, and every world pivot gets the same call.
    /// </summary>
    private void HandleLevelButtonNavToggle(bool toggle)
    {
        if (m_ButtonNavigation != null)
            m_ButtonNavigation.SetActive();
        else
        {
            m_ButtonNavigation = Instantiate(m_ButtonNavPrefab, m_Panel);
            m_ButtonNavigation.Initialize(this);
        }

        foreach (UIWorldPivotDrag pivot in m_WorldPivotsList)
        {
            pivot.SetActive();
        }
    }

    /// <summary>
    /// The navigator exists once the toggle has changed at least once, and clicks reach here only
    /// while the toggle is on.
    /// </summary>
    private void HandleButtonNavigationSet(LevelData level)
    {
        AUILevelSelectButton button;

        m_ButtonsDictionary.TryGetValue(level, out button);

        if (button != null)
        {
            m_ButtonNavigation.AssignButton(button);
        }
    }

    #endregion

    #endregion

    /// <summary>
    /// Multiplied by the screen's width-to-height ratio in GetPanelPosition; at 16:9 it yields 960.
    /// </summary>
    private const float GOLDEN_RATIO = 540;
    /// <summary>
    /// Number of grid steps AssignNav searches in each direction for a neighbour.
    /// </summary>
    private const int BUTTON_NAV_MAX_DISTANCE = 3;
}
