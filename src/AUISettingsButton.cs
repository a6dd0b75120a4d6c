/*
 * Base for settings-menu buttons. It holds the colour sets for default, pressed and inactive
 * states, and the helpers that apply them to a button's background, label and icon. PressCoroutine
 * pushes the button down by m_YOffset, waits 0.2 seconds, lifts it back and raises
 * OnPressCoroutineEnded. The public events and the virtual initializers and setters are left for
 * subclasses, while the parameterless activate and deactivate methods only update the state flags
 * exposed by the read-only properties.
 */
using System.Collections;
using LanreTec;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public abstract class AUISettingsButton : AUIBehaviour
{
    /// <summary>
    /// Vertical distance, in anchored-position units, that a press moves the button. Down and up
    /// shift by the same amount, so each down must be paired with an up to return the button to its
    /// start.
    /// </summary>
    [Header("Animation Data")]
    protected float m_YOffset = 5;

    [SerializeField]
    protected Color m_InnerDefaultColor = Color.black;
    [SerializeField]
    protected Color m_InnerPressedColor = Color.white;
    [SerializeField]
    protected Color m_InnerInactiveColor = Color.black;
    [SerializeField]
    protected Color m_OuterDefaultColor = Color.white;
    [SerializeField]
    protected Color m_OuterPressedColor = Color.grey;
    [SerializeField]
    protected Color m_OuterInactiveColor = Color.grey;

    /// <summary>
    /// State flags read through the properties below; the main button starts active, and the left
    /// and right buttons start inactive until activated.
    /// </summary>
    protected ESettingsButtonType m_ButtonType;
    protected bool m_IsMainButtonActive = true;
    protected bool m_IsOn;
    protected bool m_IsLeftButtonActive;
    protected bool m_IsRightButtonActive;

    protected string m_LanguageCode;

    /// <summary>
    /// Subclasses raise these; this class itself only invokes OnPressCoroutineEnded.
    /// </summary>
    public AEvent<int> OnShuffleButtonClicked = new AEvent<int>();
    public AEvent<bool> OnToggleButtonClicked = new AEvent<bool>();
    public AEvent OnButtonClicked = new AEvent();
    public AEvent<string> OnLanguageButtonClicked = new AEvent<string>();
    protected AEvent OnPressCoroutineEnded = new AEvent();


    public ESettingsButtonType ButtonType
    {
        get
        {
            return this.m_ButtonType;
        }
    }


    public bool IsOn
    {
        get
        {
            return this.m_IsOn;
        }
    }

    public bool IsLeftButtonActive
    {
        get
        {
            return this.m_IsLeftButtonActive;
        }
    }

    public bool IsRightButtonActive
    {
        get
        {
            return this.m_IsRightButtonActive;
        }
    }

    public bool IsMainButtonActive
    {
        get
        {
            return this.m_IsMainButtonActive;
        }
    }

    public string LanguageCode
    {
        get
        {
            return this.m_LanguageCode;
        }
    }


    public virtual void Initialize(bool toggle)
    {}

    public virtual void Initialize()
    {}

    public virtual void Initialize(string text, bool key = false)
    {}

    public virtual void SetIsOn(bool isOn)
    {}

    public virtual void SetValueText(string text)
    {}

    public virtual void SetValueKey(string key)
    {}

    public virtual void VirtualClick(int value = 0)
    {}

    /// <summary>
    /// Must be run with StartCoroutine. WaitForSeconds uses scaled time, so a time scale of zero
    /// holds the button down.
    /// </summary>
    protected IEnumerator PressCoroutine(UIButton button, Image bg, TMP_Text text, Image image)
        {
            this.AnimateButtonDown(button, bg, text, image);

            yield return new WaitForSeconds(0.2f);

            this.AnimateButtonUp(button, bg, text, image);

            this.OnPressCoroutineEnded.Invoke();
        }

    /// <summary>
    /// The background and button are required; the text and icon are optional and skipped when
    /// null.
    /// </summary>
    protected void AnimateButtonDown(UIButton button, Image bg, TMP_Text text, Image sprite)
    {
        var pos = button.RectTransform.anchoredPosition;
        button.RectTransform.anchoredPosition = new Vector2(pos.x, pos.y - m_YOffset);
        bg.color = m_OuterPressedColor;
        if (text != null)
        {
            text.color = m_InnerPressedColor;
        }
        if (sprite != null)
        {
            sprite.color = m_InnerPressedColor;
        }
    }

    protected void AnimateButtonUp(UIButton button, Image bg, TMP_Text text, Image sprite)
    {
        var pos = button.RectTransform.anchoredPosition;
        button.RectTransform.anchoredPosition = new Vector2(pos.x, pos.y + m_YOffset);
        bg.color = m_OuterDefaultColor;
        if (text != null)
        {
            text.color = m_InnerDefaultColor;
        }
        if (sprite != null)
        {
            sprite.color = m_InnerDefaultColor;
        }
    }

    /// <summary>
    /// Unlike the parameterless DeactivateButton below, this overload changes interactability and
    /// colours but not m_IsMainButtonActive.
    /// </summary>
    protected void DeactivateButton(UIButton button, Image bg, TMP_Text text, Image image)
    {
        button.SetInteractable(false);
        bg.color = m_OuterInactiveColor;

        if (text != null)
        {
            text.color = m_InnerInactiveColor;
        }

        if (image != null)
        {
            image.color = m_InnerInactiveColor;
        }
    }

    protected void ActivateButton(UIButton button, Image bg, TMP_Text text, Image image)
    {
        button.SetInteractable(true);
        bg.color = m_OuterDefaultColor;
        if (text != null)
        {
            text.color = m_InnerDefaultColor;
        }
        if (image != null)
        {
            image.color = m_InnerDefaultColor;
        }
    }


    /// <summary>
    /// These only set flags; any visual change comes from overrides or the helpers above.
    /// </summary>
    public virtual void DeactivateLeftButton()
    {
        m_IsLeftButtonActive = false;
    }

    public virtual void ActivateLeftButton()
    {
        m_IsLeftButtonActive = true;
    }

    public virtual void DeactivateRightButton()
    {
        m_IsRightButtonActive = false;
    }

    public virtual void ActivateRightButton()
    {
        m_IsRightButtonActive = true;
    }

    public virtual void DeactivateButton()
    {
        m_IsMainButtonActive = false;
    }

    public virtual void ActivateButton()
    {
        m_IsMainButtonActive = true;
    }

    public virtual void GetButtonUp()
    {}

    public virtual void GetButtonDown()
    {}

}
