/*
 * Draws a software cursor in place of the system pointer and, in story mode, a second cursor that
 * a gamepad stick moves. Initialize hides the system pointer and picks which of the two images to
 * show from the current input device. LateUpdate checks the device every frame, swaps the two
 * cursors when the device changes, and then positions whichever one is shown. Update steps through
 * the petting animation frames, and the Set*Cursor methods change sprite and tint for each
 * interaction mode. m_IsVisible and m_IsGamepadCursorVisible decide which image these methods
 * change.
 */
using System.Collections.Generic;
using LanreTec;
using UnityEngine;

public class GameCursor : CachedMonoBehaviour
{
    [UnityEngine.SerializeField] private UnityEngine.UI.Image m_Image = null;
    [UnityEngine.SerializeField] private Sprite m_DefaultCursor = null;
    [UnityEngine.SerializeField] private Color m_DefaultColor;
    [UnityEngine.SerializeField] private Sprite m_BuildCursor = null;
    [UnityEngine.SerializeField] private Color m_BuildColor;
    [UnityEngine.SerializeField] private Sprite m_DeleteCursor = null;
    [UnityEngine.SerializeField] private Color m_DeleteColor;
    [UnityEngine.SerializeField] private Sprite m_ExecuteCursor = null;
    [UnityEngine.SerializeField] private Color m_ExecuteColor;
    [UnityEngine.SerializeField] private Sprite m_OutOfRailsCursor = null;
    [UnityEngine.SerializeField] private Color m_OutOfRailsColor;
    [UnityEngine.SerializeField] private Color m_PettingColor;
    /// <summary>
    /// Seconds each petting frame stays on screen before Update advances to the next one.
    /// </summary>
    private float m_PetAnimTimeStamp = .05f;
    [UnityEngine.SerializeField] private List<UnityEngine.Sprite> m_PettingFramesList = new List<UnityEngine.Sprite>();
    [UnityEngine.SerializeField] private UnityEngine.RectTransform m_GamepadCursor = null;
    public RectTransform GamepadCursor => m_GamepadCursor;
    [UnityEngine.SerializeField] private UnityEngine.UI.Image m_GamepadCursorImage = null;
    private bool m_IsGamepadCursorVisible = false;
    public bool IsGamepadVisible => m_IsGamepadCursorVisible;

    private int m_PetIndex = 0;
    private bool m_AnimatePet = false;
    private float m_PetAnimTimer = 0f;
    private bool m_IsVisible = false;
    public bool IsVisible => m_IsVisible;
    private bool m_InMenu = false;
    private bool m_InStory = false;
    /// <summary>
    /// Only the y component is used: menu positioning scales both axes from the reference height.
    /// </summary>
    UnityEngine.Vector2 m_ReferenceResolution;
    RectTransform m_RectTransform;
    public RectTransform RectTransform => m_RectTransform;
    private float aspectRatio;

    private readonly AEventBinder m_Binder = new AEventBinder();

    //Gamepad move multiplier on story mode
    const float GAMEPAD_MOVE_MULT = 600f;

    /// <summary>
    /// Menu entry point: it runs the non-story setup first, then turns on the reference-resolution
    /// positioning used by LateUpdate.
    /// </summary>
    public void Initialize(Vector2 referenceResolution)
    {
        Initialize(false);

        m_ReferenceResolution = referenceResolution;
        m_InMenu = true;
        m_RectTransform = GetComponent<RectTransform>();
    }

    public void Initialize(bool story = false)
    {
        // Recording the device here means the first LateUpdate does not treat the starting device
        // as a switch.
        LastDevice = ASISingleton<AppManager>.Instance.Input.CurrentDevice;

        UnityEngine.Cursor.visible = false;

        m_InStory = story;
        if (m_InStory)
        {
            // The rect is only cached for story mode here. LateUpdate reads it when the device
            // changes to gamepad, and that branch needs m_InStory.
            m_RectTransform = GetComponent<RectTransform>();
        }

        // The gamepad cursor is shown only in story mode. A gamepad outside story mode, or any
        // other device, hides both cursors.
        if (ASISingleton<AppManager>.Instance.Input.CurrentDevice == EInputDevice.Mouse)
        {
            m_IsVisible = true;
            m_IsGamepadCursorVisible = false;
        }
        else if (ASISingleton<AppManager>.Instance.Input.CurrentDevice == EInputDevice.Gamepad && m_InStory)
        {
            m_IsVisible = false;
            m_IsGamepadCursorVisible = true;
        }
        else
        {
            m_IsVisible = false;
            m_IsGamepadCursorVisible = false;
        }

        SetVisibility(m_IsVisible, m_IsGamepadCursorVisible);
        SetDefaultCursor();
    }

    public void Uninitialize()
    {
        m_Binder.Unbind();
    }


    /// <summary>
    /// Device seen on the previous frame, compared each LateUpdate to detect a switch.
    /// </summary>
    private EInputDevice LastDevice;

    private void LateUpdate()
    {
        if (LastDevice != ASISingleton<AppManager>.Instance.Input.CurrentDevice)
        {
            // It swapped, has to adapt the visuals
            if (ASISingleton<AppManager>.Instance.Input.CurrentDevice == EInputDevice.Mouse)
            {
                m_IsVisible = true;
                m_IsGamepadCursorVisible = false;
            }
            else if (ASISingleton<AppManager>.Instance.Input.CurrentDevice == EInputDevice.Gamepad && m_InStory)
            {
                m_IsVisible = false;
                m_IsGamepadCursorVisible = true;

                // Move it to the mouse position
                Vector2 cursorAnchoredPosition;
                // Coming from the mouse, the gamepad cursor starts where the mouse cursor was.
                // From any other device it starts at the anchored origin.
                if (LastDevice == EInputDevice.Mouse)
                {
                    cursorAnchoredPosition = m_RectTransform.anchoredPosition;
                }
                else
                {
                    cursorAnchoredPosition = Vector2.zero;
                }
                if (m_GamepadCursor != null)
                {
                    m_GamepadCursor.anchoredPosition = cursorAnchoredPosition;
                }
            }
            else
            {
                m_IsVisible = false;
                m_IsGamepadCursorVisible = false;
            }

            SetVisibility(m_IsVisible, m_IsGamepadCursorVisible);
            LastDevice = ASISingleton<AppManager>.Instance.Input.CurrentDevice;
        }


        // With both cursors hidden there is nothing to position this frame.
        if (!m_IsVisible && !m_IsGamepadCursorVisible)
        {
            return;
        }

        if (m_InMenu == true)
        {
            // Recomputed every frame so a resolution change is picked up. For example, a 3840x2160
            // screen, reference height 1080 and mouse at (1920,1080) give x = 0.5*1080*1.777 = 960
            // and y = 540, so canvas units track the reference height.
            aspectRatio = (float)Screen.width / Screen.height;
            Vector2 position = new Vector2(UnityEngine.Input.mousePosition.x / Screen.width * m_ReferenceResolution.y * aspectRatio, UnityEngine.Input.mousePosition.y / Screen.height * m_ReferenceResolution.y);
            m_RectTransform.anchoredPosition = position;
        }
        else
        {
            // The gamepad path returns so the mouse position below does not also move this
            // transform. With no gamepad cursor assigned, control falls through to mouse
            // positioning.
            if (m_InStory && ASISingleton<AppManager>.Instance.Input.CurrentDevice == EInputDevice.Gamepad && m_GamepadCursor != null)
            {
                var cursorAnchoredPos = m_GamepadCursor.anchoredPosition;
                var moveAmount = ASISingleton<AppManager>.Instance.Input.GetMoveVectorStory();
                // Stick input integrates over time. A full right deflection of (1,0) at deltaTime
                // 0.016 moves 600*0.016 = 9.6 units this frame, which is 600 units per second.
                cursorAnchoredPos = cursorAnchoredPos + moveAmount * GAMEPAD_MOVE_MULT * Time.deltaTime;
                m_GamepadCursor.anchoredPosition = cursorAnchoredPos;
                return;
            }

            // Outside menus the raw pixel position is written to the world position, without the
            // reference-resolution scaling used above.
            Vector2 position = new Vector2(UnityEngine.Input.mousePosition.x, UnityEngine.Input.mousePosition.y);
            Transform.position = position;
        }
    }

    public void StartPettingAnimation()
    {
        m_PetIndex = 0;
        m_AnimatePet = true;
    }

    /// <summary>
    /// Frame 0 goes back on the mouse image only if an animation was running. The gamepad image
    /// shows a petting frame while it is over the pet button and the default sprite otherwise. This
    /// needs the story UI panel to exist.
    /// </summary>
    public void StopPettingAnimation()
    {
        if(m_AnimatePet) { 
            m_PetIndex = 0;
            m_Image.sprite = m_PettingFramesList[m_PetIndex];
        }

        var storyPanel = ASISingleton<AppManager>.Instance.Story.UIMgr.StoryPanel;
        m_GamepadCursorImage.sprite = storyPanel.IsGamepadCursorOverPetButton() ? m_PettingFramesList[m_PetIndex] : m_DefaultCursor;
        m_AnimatePet = false;
    }

    private void Update()
    {
        if (m_AnimatePet)
        {
            m_PetAnimTimer += Time.deltaTime;
            // The timer resets to zero instead of subtracting the threshold, so leftover time is
            // dropped and each sprite stays slightly longer than 0.05 s.
            if (m_PetAnimTimer > m_PetAnimTimeStamp)
            {
                m_PetIndex++;
                // With 4 frames, index 3 advances to 4 and wraps back to 0.
                if (m_PetIndex >= m_PettingFramesList.Count)
                {
                    m_PetIndex = 0;
                }

                // Update the correct petting cursor
                if (!m_IsGamepadCursorVisible)
                {
                    m_Image.sprite = m_PettingFramesList[m_PetIndex];
                }
                else if (m_GamepadCursorImage != null)
                {
                    m_GamepadCursorImage.sprite = m_PettingFramesList[m_PetIndex];
                }

                m_PetAnimTimer = 0f;
            }
        }

    }

    /// <summary>
    /// gamepadVisibility defaults to false, so a one-argument call always hides the gamepad cursor.
    /// </summary>
    public void SetVisibility(bool visibility, bool gamepadVisibility = false)
    {
        bool inputModeAllowsPointer = true; // This is always true now

        if (m_Image != null)
        {
            m_Image.enabled = visibility && inputModeAllowsPointer;
        }

        if (m_GamepadCursor != null)
        {
            m_GamepadCursor.gameObject.SetActive(gamepadVisibility && inputModeAllowsPointer);
        }
    }

    public void SetDefaultCursor()
    {
        // The default look goes to the visible cursor only. When the mouse cursor is visible, the
        // method returns without touching the gamepad image.
        if (!m_IsGamepadCursorVisible)
        {
            m_Image.sprite = m_DefaultCursor;
            m_Image.color = m_DefaultColor;
            return;
        }

        if (m_GamepadCursorImage != null)
        {
            m_GamepadCursorImage.sprite = m_DefaultCursor;
            m_GamepadCursorImage.color = m_DefaultColor;
        }
    }

    public void SetBuildCursor()
    {
        m_Image.sprite = m_BuildCursor;
        m_Image.color = m_BuildColor;

        // After the build sprite is set, UpdateRailCount can replace it: a RailCount of 0 in place
        // mode gives the out-of-rails look, while 3 keeps the build look.
        int railCount = AppManager.Instance.Game.LevelMgr.CurrentLevel.RailCount;
        UpdateRailCount(railCount);
    }

    public void SetDeleteCursor()
    {
        m_Image.sprite = m_DeleteCursor;
        m_Image.color = m_DeleteColor;
    }

    public void SetExecuteCursor()
    {
        m_Image.sprite = m_ExecuteCursor;
        m_Image.color = m_ExecuteColor;
    }

    public void SetPettingCursor()
    {
        if (!m_IsGamepadCursorVisible)
        {
            m_Image.sprite = m_PettingFramesList[0];
            m_Image.color = m_PettingColor;
            return;
        }

        // Check if the gamepad cursor is over a petting button
        var storyPanel = ASISingleton<AppManager>.Instance.Story.UIMgr.StoryPanel;
        // The gamepad cursor takes the petting look only while over a pet button. It uses the
        // current animation index rather than frame 0.
        if (m_GamepadCursorImage != null && storyPanel.IsGamepadCursorOverPetButton())
        {
            m_GamepadCursorImage.sprite = m_PettingFramesList[m_PetIndex];
            m_GamepadCursorImage.color = m_PettingColor;
        }
    }

    public void UpdateRailCount(int railCount)
    {
        bool isInPlaceMode = AppManager.Instance.Input.IsPlaceMode;

        // The sprite is replaced only in place mode with no rails left. Otherwise it stays as it
        // is.
        if (isInPlaceMode && railCount <= 0)
        {
            m_Image.sprite = m_OutOfRailsCursor;
            m_Image.color = m_OutOfRailsColor;
        }
    }

    private void HandleTrailerModeUpdated(bool isTrailerMode)
    {
        SetVisibility(true);
    }

    /// <summary>
    /// Build and delete tints come from the palette's selection marker. Without a palette they are
    /// parsed from fixed hex strings into the same fields.
    /// </summary>
    public void GetColorsFromPalette(WorldPalette palette)
    {
        if (palette != null)
        {
            m_BuildColor = palette.SelectionMarker.PlaceColor;
            m_DeleteColor = palette.SelectionMarker.RemoveColor;
        }
        else
        {
            UnityEngine.ColorUtility.TryParseHtmlString("#7FC69A", out m_BuildColor);
            UnityEngine.ColorUtility.TryParseHtmlString("#D97262", out m_DeleteColor);
        }
    }

    /// <summary>
    /// These toggle the object directly and leave m_IsGamepadCursorVisible unchanged. The flag and
    /// the active state can differ until SetVisibility runs again on a device change.
    /// </summary>
    public void HideGamepadCursor()
    {
        m_GamepadCursor.gameObject.SetActive(false);
    }

    public void ShowGamepadCursor()
    {
        m_GamepadCursor.gameObject.SetActive(true);
    }
}
