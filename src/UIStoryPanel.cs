/*
 * Story screen that shows a world's postcard and lets the player pet the two dogs and the cat
 * drawn on it. SetValues loads a story either at once (dir 0) or as an animated swap. In the swap,
 * ChangeCard fades the background colour and slides the old card off one side and the new one in
 * from the other. It swaps sprites while the card is off-screen and raises OnStoryLoaded at the
 * end. Petting comes from pointer buttons bound in HandleInitialization or from a gamepad cursor,
 * which Update tests against bounds cached by SetPettingValues.
 */
using LanreTec;
using UnityEngine;
using UnityEngine.UI;

public class UIStoryPanel : AUIBehaviour
{
    /// <summary>
    /// The UI manager and its cursor are fetched once in HandleInitialization.
    /// </summary>
    private StoryUIManager m_UIManager;

    private GameCursor m_Cursor;

    /// <summary>
    /// Set by SetValues. The petting handlers and CurrentWorldIndex read it, so SetValues must run
    /// before them.
    /// </summary>
    private StoryData m_CurrentStory;

    [SerializeField]
    private Image m_Background;

    [SerializeField]
    private RectTransform m_PostcardContainer;

    [SerializeField]
    private Image m_PostcardImage;

    /// <summary>
    /// SetBackgroundColor and SetPostcard raise these flags when animating, and ChangeCard clears
    /// each one when its animation ends.
    /// </summary>
    private bool m_ChangeColor;

    private bool m_ChangeSprite;

    private Color m_ColorTarget;

    private Color m_ColorStart;

    private Sprite m_SpriteTarget;

    private Sprite m_BigDogFaceTarget;

    private Sprite m_SmallDogFaceTarget;

    private Sprite m_CatPostworkerFaceTarget;

    /// <summary>
    /// Story whose face positions and sizes are applied when the hide phase ends.
    /// </summary>
    private StoryData m_TargetStory;

    /// <summary>
    /// The card slides on x from m_StartPosX to m_HideTargetPosX while hiding, then from
    /// m_ShowTargetPosX to 0 while showing.
    /// </summary>
    private float m_StartPosX;

    private float m_HideTargetPosX;

    private float m_ShowTargetPosX;

    private float m_TempX;

    [Header("Petting")]
    [SerializeField]
    private UIButton m_BigDogPetButton;

    [SerializeField]
    private UIButton m_SmallDogPetButton;

    [SerializeField]
    private UIButton m_BigDogMobilePetButton;

    [SerializeField]
    private UIButton m_SmallDogMobilePetButton;

    [SerializeField]
    private Image m_BigDogFaceImage;

    [SerializeField]
    private Image m_SmallDogFaceImage;

    [Header("   Cat Petting")]
    [SerializeField]
    private UIButton m_CatPostworkerPetButton;

    [SerializeField]
    private UIButton m_CatPostworkerMobilePetButton;

    [SerializeField]
    private Image m_CatPostworkerFaceImage;

    [Header("Drag Handler")]
    [SerializeField]
    private UIPostcardHandler m_PostcardDragHandler;

    [Header("Animation curves and timers")]
    [SerializeField]
    private AnimationCurve m_ColorChangeCurve;

    private float m_ColorChangeTimer;

    [SerializeField]
    private AnimationCurve m_SpriteHideAnimationCurve;

    [SerializeField]
    private AnimationCurve m_SpriteShowAnimationCurve;

    private float m_SpriteChangeTimer;

    /// <summary>
    /// True during the slide-out phase and false during the slide-in. It is reset to true when the
    /// swap finishes.
    /// </summary>
    private bool m_HideSprite = true;

    /// <summary>
    /// Both are replaced by the last key time of their curves before use.
    /// </summary>
    private float m_ColorChangeTimeStamp = 1f;

    private float m_SpriteChangeTimeStamp = 1f;

    /// <summary>
    /// Gamepad hit boxes in anchored coordinates. They are rebuilt from the non-mobile pet buttons
    /// each time SetPettingValues runs.
    /// </summary>
    private Vector2 m_BigDogPosMin;

    private Vector2 m_BigDogPosMax;

    private Vector2 m_SmallDogPosMin;

    private Vector2 m_SmallDogPosMax;

    private Vector2 m_CatPostworkerPosMin;

    private Vector2 m_CatPostworkerPosMax;

    /// <summary>
    /// Enabled through SetVirtualPet. Without it the gamepad cursor still raises area events but
    /// never starts a pet.
    /// </summary>
    private bool m_IsVirtualPetting;

    /// <summary>
    /// Stays on while a virtual pet runs, so a pet starts once per entry rather than every frame.
    /// </summary>
    private bool m_IsVirtualPetOn;

    private bool m_IsPetAreaEntered;

    /// <summary>
    /// Raised straight away by an instant SetValues and at the end of an animated swap.
    /// </summary>
    public readonly AEvent OnStoryLoaded = new AEvent();

    public readonly AEvent<bool> OnPettingAnimationStart = new AEvent<bool>();

    public readonly AEvent<bool> OnPettingAnimationStop = new AEvent<bool>();

    public readonly AEvent OnPettingAreaEnter = new AEvent();

    public readonly AEvent OnPettingAreaExit = new AEvent();

    public UIButton BigDogPetButton
    {
        get
        {
            return m_BigDogPetButton;
        }
    }

    public UIButton SmallDogPetButton
    {
        get
        {
            return m_SmallDogPetButton;
        }
    }

    public UIButton BigDogMobilePetButton
    {
        get
        {
            return m_BigDogMobilePetButton;
        }
    }

    public UIButton SmallDogMobilePetButton
    {
        get
        {
            return m_SmallDogMobilePetButton;
        }
    }

    public Image BigDogFaceImage
    {
        get
        {
            return m_BigDogFaceImage;
        }
    }

    public Image SmallDogFaceImage
    {
        get
        {
            return m_SmallDogFaceImage;
        }
    }

    public UIButton CatPostworkerPetButton
    {
        get
        {
            return m_CatPostworkerPetButton;
        }
    }

    public UIButton CatPostworkerMobilePetButton
    {
        get
        {
            return m_CatPostworkerMobilePetButton;
        }
    }

    public Image CatPostworkerFaceImage
    {
        get
        {
            return m_CatPostworkerFaceImage;
        }
    }

    private int m_CurrentWorldIndex
    {
        get
        {
            return m_CurrentStory.WorldIndex;
        }
    }

    public int CurrentWorldIndex
    {
        get
        {
            return m_CurrentWorldIndex;
        }
    }

    public UIPostcardHandler PostcardDragHandler
    {
        get
        {
            return m_PostcardDragHandler;
        }
    }

    protected override void HandleInitialization()
    {
        base.HandleInitialization();
        // The colour fade lasts until the curve's last key time, so a curve ending at 0.6 s fades
        // over 0.6 s.
        m_ColorChangeTimeStamp = m_ColorChangeCurve.keys[m_ColorChangeCurve.length - 1].time;
        m_UIManager = AppManager.Instance.Story.UIMgr;
        m_Cursor = m_UIManager.GameCursor;
        // Editor and non-mobile builds use the regular pet buttons and mobile builds use the
        // mobile ones. The other set is hidden.
        if (AppManager.Instance.Platform.IsEditorOrNotMobile)
        {
            BindActiveButtons(m_BigDogPetButton, m_SmallDogPetButton, m_BigDogMobilePetButton, m_SmallDogMobilePetButton, m_CatPostworkerPetButton, m_CatPostworkerMobilePetButton);
        }
        else
        {
            BindActiveButtons(m_BigDogMobilePetButton, m_SmallDogMobilePetButton, m_BigDogPetButton, m_SmallDogPetButton, m_CatPostworkerMobilePetButton, m_CatPostworkerPetButton);
        }
    }

    /// <summary>
    /// Only the three active buttons get handlers. A press starts that character's pet and a
    /// release cancels it. Entering or leaving raises the area events, and leaving also cancels.
    /// </summary>
    private void BindActiveButtons(UIButton bigDogActive, UIButton smallDogActive, UIButton bigDogInactive, UIButton smallDogInactive, UIButton catActive, UIButton catInactive)
    {
        bigDogActive.gameObject.SetActive(true);
        smallDogActive.gameObject.SetActive(true);
        catActive.gameObject.SetActive(true);
        m_Binder.Bind(bigDogActive.OnDown, HandlePetBigDog);
        m_Binder.Bind(bigDogActive.OnUp, HandleCancelPet);
        m_Binder.Bind<UIButton>(bigDogActive.OnExit, HandlePetAreaExit);
        m_Binder.Bind<UIButton>(bigDogActive.OnEnter, HandlePetAreaEnter);
        m_Binder.Bind(smallDogActive.OnDown, HandlePetSmallDog);
        m_Binder.Bind(smallDogActive.OnUp, HandleCancelPet);
        m_Binder.Bind<UIButton>(smallDogActive.OnExit, HandlePetAreaExit);
        m_Binder.Bind<UIButton>(smallDogActive.OnEnter, HandlePetAreaEnter);
        m_Binder.Bind(catActive.OnDown, HandlePetCatPostworker);
        m_Binder.Bind(catActive.OnUp, HandleCancelPet);
        m_Binder.Bind<UIButton>(catActive.OnExit, HandlePetAreaExit);
        m_Binder.Bind<UIButton>(catActive.OnEnter, HandlePetAreaEnter);
        bigDogInactive.gameObject.SetActive(false);
        smallDogInactive.gameObject.SetActive(false);
        catInactive.gameObject.SetActive(false);
    }

    public void SetValues(StoryData story, int dir = 0)
    {
        // dir 0 loads instantly and any other value animates. A value of 1 slides the old card out
        // to the left, and any other non-zero value slides it out to the right.
        bool force = dir == 0;
        m_CurrentStory = story;
        // The background falls back to white when the world or its palette is missing.
        WorldData world = AppManager.Instance.Story.LevelSelectData.GetWorld(story);
        Color color = Color.white;
        if (world != null && world.WorldPalette != null)
        {
            color = world.WorldPalette.StoryBGColor;
        }
        SetBackgroundColor(color, force);
        SetPostcard(story, dir);
        // Pet buttons and hit boxes move to the new story's layout at once, even while the old
        // card is still sliding out.
        SetPettingValues(story);
        AppManager.Instance.Story.UIMgr.SetFadeColor(world);
        // In the animated case, OnStoryLoaded fires from ChangeCard once the new card has slid in.
        if (force)
        {
            // Snaps the container to the centre, the position an animated load would end at.
            m_PostcardContainer.anchoredPosition = Vector2.zero;
            OnStoryLoaded.Invoke();
        }
    }

    private void SetPettingValues(StoryData story)
    {
        m_BigDogPetButton.RectTransform.anchoredPosition = story.BigDogPetPosition;
        m_BigDogPetButton.RectTransform.sizeDelta = story.BigDogPetDelta;
        m_SmallDogPetButton.RectTransform.anchoredPosition = story.SmallDogPetPosition;
        m_SmallDogPetButton.RectTransform.sizeDelta = story.SmallDogPetDelta;
        m_CatPostworkerPetButton.RectTransform.anchoredPosition = story.CatPostworkerPetPosition;
        m_CatPostworkerPetButton.RectTransform.sizeDelta = story.CatPostworkerPetDelta;
        // Bounds are taken after position and size are set, and only from the non-mobile buttons,
        // so gamepad hit tests follow those layouts.
        GetButtonMinMaxCords(out m_BigDogPosMin, out m_BigDogPosMax, m_BigDogPetButton);
        GetButtonMinMaxCords(out m_SmallDogPosMin, out m_SmallDogPosMax, m_SmallDogPetButton);
        GetButtonMinMaxCords(out m_CatPostworkerPosMin, out m_CatPostworkerPosMax, m_CatPostworkerPetButton);
        m_BigDogMobilePetButton.RectTransform.anchoredPosition = story.BigDogMobilePetPosition;
        m_BigDogMobilePetButton.RectTransform.sizeDelta = story.BigDogMobilePetDelta;
        m_SmallDogMobilePetButton.RectTransform.anchoredPosition = story.SmallDogMobilePetPosition;
        m_SmallDogMobilePetButton.RectTransform.sizeDelta = story.SmallDogMobilePetDelta;
        m_CatPostworkerMobilePetButton.RectTransform.anchoredPosition = story.CatPostworkerMobilePetPosition;
        m_CatPostworkerMobilePetButton.RectTransform.sizeDelta = story.CatPostworkerMobilePetDelta;
    }

    private void SetBackgroundColor(Color color, bool force = false)
    {
        if (force)
        {
            m_Background.color = color;
            return;
        }
        m_ChangeColor = true;
        m_ColorTarget = color;
        // The fade starts from whatever colour the background shows at this moment.
        m_ColorStart = m_Background.color;
    }

    private void SetPostcard(StoryData story, int dir = 0)
    {
        Sprite postcardSprite = story.PostcardSprite;
        Sprite bigDogDefaultFaceSprite = story.BigDogDefaultFaceSprite;
        Sprite smallDogDefaultFaceSprite = story.SmallDogDefaultFaceSprite;
        Sprite catPostworkerDefaultFaceSprite = story.CatPostworkerDefaultFaceSprite;
        // The instant path places the faces now. The animated path waits until the card is
        // off-screen, so the outgoing card keeps its face layout.
        if (dir == 0)
        {
            m_PostcardImage.sprite = postcardSprite;
            m_BigDogFaceImage.sprite = bigDogDefaultFaceSprite;
            m_SmallDogFaceImage.sprite = smallDogDefaultFaceSprite;
            m_CatPostworkerFaceImage.sprite = catPostworkerDefaultFaceSprite;
            SetFacesPosAndDeltas(story);
            return;
        }
        m_ChangeSprite = true;
        m_SpriteTarget = postcardSprite;
        m_BigDogFaceTarget = bigDogDefaultFaceSprite;
        m_SmallDogFaceTarget = smallDogDefaultFaceSprite;
        m_CatPostworkerFaceTarget = catPostworkerDefaultFaceSprite;
        m_TargetStory = story;
        m_StartPosX = m_PostcardContainer.anchoredPosition.x;
        // This distance takes the card fully off-screen. With a 1920-pixel screen and an 800-wide
        // container it is 960 + 800 = 1760, so dir 1 hides to -1760 and shows from +1760.
        float hideDistance = Screen.width / 2 + m_PostcardContainer.sizeDelta.x;
        m_HideTargetPosX = dir == 1 ? -hideDistance : hideDistance;
        m_ShowTargetPosX = -m_HideTargetPosX;
        // The hide phase lasts until the hide curve's last key time. ChangeCard switches to the
        // show curve's length at the swap.
        m_SpriteChangeTimeStamp = m_SpriteHideAnimationCurve.keys[m_SpriteHideAnimationCurve.length - 1].time;
    }

    private void SetFacesPosAndDeltas(StoryData story)
    {
        m_BigDogFaceImage.rectTransform.anchoredPosition = story.BigDogFacePosition;
        m_BigDogFaceImage.rectTransform.sizeDelta = story.BigDogFaceDelta;
        m_SmallDogFaceImage.rectTransform.anchoredPosition = story.SmallDogFacePosition;
        m_SmallDogFaceImage.rectTransform.sizeDelta = story.SmallDogFaceDelta;
        m_CatPostworkerFaceImage.rectTransform.anchoredPosition = story.CatPostworkerFacePosition;
        m_CatPostworkerFaceImage.rectTransform.sizeDelta = story.CatPostworkerFaceDelta;
    }

    private void HandleCancelPet()
    {
        CancelPet();
    }

    /// <summary>
    /// Resets all three faces whichever character was petted, and passes virtualPet on to
    /// OnPettingAnimationStop.
    /// </summary>
    private void CancelPet(bool virtualPet = false)
    {
        AppManager.Instance.Vibrations.StopPetVibration();
        m_SmallDogFaceImage.sprite = m_CurrentStory.SmallDogDefaultFaceSprite;
        m_BigDogFaceImage.sprite = m_CurrentStory.BigDogDefaultFaceSprite;
        m_CatPostworkerFaceImage.sprite = m_CurrentStory.CatPostworkerDefaultFaceSprite;
        AppManager.Instance.Audio.StopStoryPetting();
        OnPettingAnimationStop.Invoke(virtualPet);
    }

    private void HandlePetSmallDog()
    {
        PetSmallDog();
    }

    private void  PetSmallDog(bool virtualPet = false)
    {
        AppManager.Instance.Vibrations.StartPetVibration();
        m_SmallDogFaceImage.sprite = m_CurrentStory.SmallDogPetFaceSprite;
        AppManager.Instance.Audio.PlayStoryPetting();
        OnPettingAnimationStart.Invoke(virtualPet);
    }

    private void HandlePetBigDog()
    {
        PetBigDog();
    }

    private void PetBigDog(bool virtualPet = false)
    {
        AppManager.Instance.Vibrations.StartPetVibration();
        m_BigDogFaceImage.sprite = m_CurrentStory.BigDogPetFaceSprite;
        AppManager.Instance.Audio.PlayStoryPetting();
        OnPettingAnimationStart.Invoke(virtualPet);
    }

    private void HandlePetCatPostworker()
    {
        PetCatPostworker();
    }

    private void PetCatPostworker(bool virtualPet = false)
    {
        AppManager.Instance.Vibrations.StartPetVibration();
        m_CatPostworkerFaceImage.sprite = m_CurrentStory.CatPostworkerPetFaceSprite;
        AppManager.Instance.Audio.PlayStoryPetting();
        OnPettingAnimationStart.Invoke(virtualPet);
    }

    private void HandlePetAreaEnter()
    {
        OnPettingAreaEnter.Invoke();
    }

    private void HandlePetAreaExit()
    {
        // Counts as a virtual cancel when the current input device is a gamepad.
        CancelPet(AppManager.Instance.Input.CurrentDevice == EInputDevice.Gamepad);
        OnPettingAreaExit.Invoke();
    }

    private void HandleVirtualPet(EPetCharacter character)
    {
        // The area enter event fires once per entry into any pet area, not every frame.
        if (!m_IsPetAreaEntered)
        {
            m_IsPetAreaEntered = true;
            HandlePetAreaEnter();
        }
        // Moving straight from one character's area to another keeps the first pet running,
        // because the latch stays on until the cursor leaves all areas.
        if (!m_IsVirtualPetting || m_IsVirtualPetOn)
        {
            return;
        }
        m_IsVirtualPetOn = true;
        switch (character)
        {
            case EPetCharacter.BigDog:
                PetBigDog(true);
                break;
            case EPetCharacter.SmallDog:
                PetSmallDog(true);
                break;
            case EPetCharacter.CatPostworker:
                PetCatPostworker(true);
                break;
        }
    }

    private void HandleCancelVirtualPet()
    {
        // HandlePetAreaExit already cancels the pet. The latch branch below then cancels again
        // with virtualPet true.
        if (m_IsPetAreaEntered)
        {
            m_IsPetAreaEntered = false;
            HandlePetAreaExit();
        }
        if (m_IsVirtualPetOn)
        {
            m_IsVirtualPetOn = false;
            CancelPet(true);
        }
    }

    protected override void Update()
    {
        base.Update();
        // Gamepad petting is checked every frame, whether or not a card slide is in progress.
        TrackGamepadCursor();
        ChangeCard();
    }

    private void ChangeCard()
    {
        // The colour fade runs alongside the slide, and each has its own flag and timer.
        if (m_ChangeColor)
        {
            m_Background.color = Color.Lerp(m_ColorStart, m_ColorTarget, m_ColorChangeCurve.Evaluate(m_ColorChangeTimer));
            if (m_ColorChangeTimer >= m_ColorChangeTimeStamp)
            {
                m_ChangeColor = false;
                m_ColorChangeTimer = 0f;
            }
            else
            {
                m_ColorChangeTimer += Time.deltaTime;
            }
        }
        if (!m_ChangeSprite)
        {
            return;
        }
        if (m_HideSprite)
        {
            m_TempX = Mathf.Lerp(m_StartPosX, m_HideTargetPosX, m_SpriteHideAnimationCurve.Evaluate(m_SpriteChangeTimer));
            m_PostcardContainer.anchoredPosition = new Vector2(m_TempX, 0f);
            // Strict greater-than means the swap happens on the first frame after the curve's end
            // time.
            if (m_SpriteChangeTimer > m_SpriteChangeTimeStamp)
            {
                m_HideSprite = false;
                m_SpriteChangeTimer = 0f;
                // The swap happens while the card is off-screen: new sprites and face layout, the
                // show curve's length, and a jump to the opposite side.
                m_PostcardImage.sprite = m_SpriteTarget;
                m_BigDogFaceImage.sprite = m_BigDogFaceTarget;
                m_SmallDogFaceImage.sprite = m_SmallDogFaceTarget;
                m_CatPostworkerFaceImage.sprite = m_CatPostworkerFaceTarget;
                SetFacesPosAndDeltas(m_TargetStory);
                m_SpriteChangeTimeStamp = m_SpriteShowAnimationCurve.keys[m_SpriteShowAnimationCurve.length - 1].time;
                m_PostcardContainer.anchoredPosition = new Vector2(m_ShowTargetPosX, 0f);
            }
            else
            {
                m_SpriteChangeTimer += Time.deltaTime;
            }
            return;
        }
        // Slides from the opposite edge back to 0, the centre.
        m_TempX = Mathf.Lerp(m_ShowTargetPosX, 0f, m_SpriteShowAnimationCurve.Evaluate(m_SpriteChangeTimer));
        m_PostcardContainer.anchoredPosition = new Vector2(m_TempX, 0f);
        if (m_SpriteChangeTimer > m_SpriteChangeTimeStamp)
        {
            m_HideSprite = true;
            m_ChangeSprite = false;
            m_SpriteChangeTimer = 0f;
            // Animated loads announce completion here, once the card is centred.
            OnStoryLoaded.Invoke();
        }
        else
        {
            m_SpriteChangeTimer += Time.deltaTime;
        }
    }

    public void SetPetPosition(StoryData storyData)
    {
    }

    private void TrackGamepadCursor()
    {
        if (!m_Cursor.IsGamepadVisible)
        {
            return;
        }
        // Areas are checked in the order big dog, small dog, cat, so where areas overlap the
        // earlier one wins.
        if (IsGamepadCursorOnButton(m_BigDogPosMin, m_BigDogPosMax))
        {
            HandleVirtualPet(EPetCharacter.BigDog);
        }
        else if (IsGamepadCursorOnButton(m_SmallDogPosMin, m_SmallDogPosMax))
        {
            HandleVirtualPet(EPetCharacter.SmallDog);
        }
        else if (IsGamepadCursorOnButton(m_CatPostworkerPosMin, m_CatPostworkerPosMax))
        {
            HandleVirtualPet(EPetCharacter.CatPostworker);
        }
        else
        {
            // Outside all three areas, any running virtual pet and area state is cleared.
            HandleCancelVirtualPet();
        }
    }

    /// <summary>
    /// Uses the same hit test as TrackGamepadCursor, but without side effects or the cursor
    /// visibility check.
    /// </summary>
    public bool IsGamepadCursorOverPetButton()
    {
        if (!IsGamepadCursorOnButton(m_BigDogPosMin, m_BigDogPosMax) && !IsGamepadCursorOnButton(m_SmallDogPosMin, m_SmallDogPosMax))
        {
            return IsGamepadCursorOnButton(m_CatPostworkerPosMin, m_CatPostworkerPosMax);
        }
        return true;
    }

    private bool IsGamepadCursorOnButton(Vector2 min, Vector2 max)
    {
        // The comparisons are strict, so a cursor exactly on an edge counts as outside. Both
        // values are anchored positions, compared with no conversion.
        if (m_Cursor.GamepadCursor.anchoredPosition.x > min.x && m_Cursor.GamepadCursor.anchoredPosition.y > min.y && m_Cursor.GamepadCursor.anchoredPosition.x < max.x && m_Cursor.GamepadCursor.anchoredPosition.y < max.y)
        {
            return true;
        }
        return false;
    }

    private void GetButtonMinMaxCords(out Vector2 min, out Vector2 max, UIButton button)
    {
        // Treats the anchored position as the box centre: position (100, 50) with size (40, 20)
        // gives min (80, 40) and max (120, 60).
        min.x = button.RectTransform.anchoredPosition.x - button.RectTransform.sizeDelta.x * 0.5f;
        min.y = button.RectTransform.anchoredPosition.y - button.RectTransform.sizeDelta.y * 0.5f;
        max.x = button.RectTransform.anchoredPosition.x + button.RectTransform.sizeDelta.x * 0.5f;
        max.y = button.RectTransform.anchoredPosition.y + button.RectTransform.sizeDelta.y * 0.5f;
    }

    public void SetVirtualPet(bool value)
    {
        m_IsVirtualPetting = value;
        // Turning virtual petting off also clears any area entry and any active virtual pet.
        if (!value)
        {
            HandleCancelVirtualPet();
        }
    }
}
