/*
 * Highlights the level-select button that has keyboard or gamepad focus. AssignButton hides the
 * marker on touch input and shows the glyph only when the device is not a gamepad. It can play a
 * move sound when focus changes, reports the button to the menu as the last valid one, and moves
 * and resizes the marker over it. While a button is held, Update pulses the sprite's scale by
 * sampling an animation curve on a looping timer.
 */
using UnityEngine;
using LanreTec;

public class UIButtonSelectionMarker : AUIBehaviour
{
    private AUILevelSelectButton m_CurrentButton;
    public AUILevelSelectButton CurrentButton => m_CurrentButton;

    [SerializeField]
    private RectTransform m_SpriteTransform;

    [SerializeField]
    private AnimationCurve m_AnimationCurve;

    [SerializeField]
    private GameObject m_Glyph;

    private float m_TempSize = 1f;
    AudioManager m_Audio;
    InputManager m_Input;
    private float m_TimeStamp = 0f;

    public bool IsActive => gameObject.activeSelf;

    protected override void Awake()
    {
        base.Awake();
        gameObject.SetActive(false);
    }

    public void AssignButton(AUILevelSelectButton button, bool playAudio = false)
    {
        // The input and audio managers are fetched on first use and then cached.
        if(m_Input == null)
        {
            m_Input = AppManager.Instance.Input;
        }

        // On touch, the method returns before m_CurrentButton changes, so CurrentButton still
        // holds the previous button.
        if(m_Input.CurrentDevice == EInputDevice.Touch)
        {
            gameObject.SetActive(false);
            return;
        }
        else if(m_Input.CurrentDevice == EInputDevice.Gamepad)
        {
            m_Glyph.SetActive(false);
        }
        else
        {
            m_Glyph.SetActive(true);
        }

        // The sound plays only when playAudio is set and the button is a new, non-null one;
        // reassigning the same button stays silent.
        if(button != m_CurrentButton && button != null)
        {
            if (m_Audio == null)
            {
                m_Audio = AppManager.Instance.Audio;
            }

            if(playAudio)
            {
                m_Audio.PlayMenuUISFX(EMenuUISFX.LevelSelectMove);
            }
        }
        
        m_CurrentButton = button;
        // A null button is also passed on here, and the marker is then left where it was.
        AppManager.Instance.Menu.SetLastValidButton(m_CurrentButton);

        if (button != null)
        {
            PositionOverButton();
        }
    }

    /// <summary>
    /// Hides only when the given button is the current one. The reference itself stays set.
    /// </summary>
    public void RemoveButton(AUILevelSelectButton button)
    {
        if (m_CurrentButton == button)
        {
            HideMarker();
        }
    }

    public void ForceHide()
    {
        HideMarker();
    }

    private void PositionOverButton()
    {
        gameObject.SetActive(true);

        // The position and size are copied straight from the button's RectTransform, so both must
        // share the same parent space and anchors to line up.
        Vector2 actualPosition = m_CurrentButton.RectTransform.anchoredPosition;

        RectTransform.anchoredPosition = actualPosition;
        RectTransform.sizeDelta = m_CurrentButton.RectTransform.sizeDelta;
    }

    private void HideMarker()
    {
        gameObject.SetActive(false);
    }

    protected override void Update()
    {
        base.Update();

        if (m_CurrentButton != null)
        {
            m_TempSize = m_AnimationCurve.Evaluate(m_TimeStamp);
            // The two-argument Vector3 constructor sets z to 0.
            m_SpriteTransform.localScale = new Vector3(m_TempSize, m_TempSize);
            // The timer grows by frame time until it reaches 1, then restarts at 0, so the curve
            // is sampled over about 0 to 1 in a loop. At 60 frames per second, one pulse takes
            // about 60 frames.
            m_TimeStamp = (m_TimeStamp >= 1) ? 0 : m_TimeStamp + Time.deltaTime;
        }
    }
}
