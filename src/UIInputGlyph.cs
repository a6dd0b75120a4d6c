/*
 * Shows the glyph for a configured keyboard key, mouse button or gamepad input, matching the
 * current input device. Start binds to the input manager's device-change event and applies the
 * current device once, and OnDestroy releases the binding. HandleDeviceChanged picks a sprite and,
 * for keyboard or mouse, sets a text label. It shows the glyph only when a sprite was found.
 */
using LanreTec;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIInputGlyph : AUIBehaviour
{
    [SerializeField]
    private Image m_Image = null;

    [SerializeField]
    private TMP_Text m_KeyboardLabel = null;

    [Space]
    [SerializeField]
    private KeyCode m_KeyboardCode = KeyCode.Return;

    [SerializeField]
    private EGamepadInputCode m_GamepadCode;

    [SerializeField]
    private bool m_ShowMouseButton = false;

    [SerializeField]
    private EMouseButton m_MouseButton;
    
    private InputManager m_InputMgr = null;
    private PlatformManager m_PlatformMgr = null;

    private void Start()
    {
        // Without an AppManager, nothing is bound and the glyph keeps its scene setup.
        if (AppManager.Instance != null)
        {
            this.m_InputMgr = AppManager.Instance.Input;
            this.m_PlatformMgr = AppManager.Instance.Platform;

            this.m_Binder.Bind<EInputDevice>(this.m_InputMgr.OnDeviceChanged, this.HandleDeviceChanged);

            this.HandleDeviceChanged(this.m_InputMgr.CurrentDevice);
        }
    }

    private void OnDestroy()
    {
        if (this.m_Binder != null)
        {
            this.m_Binder.Unbind();
        }
    }

    private void HandleTrailerModeUpdated(bool isActive)
    {
        // Hides the glyph while trailer mode is active; otherwise it shows the glyph if a sprite
        // is assigned.
        this.SetVisibility(!isActive && this.m_Image.sprite != null, false, true);
    }

    private void HandleDeviceChanged(EInputDevice device)
    {
        // With no glyph map or with trailer mode on, the glyph keeps whatever it last showed.
        if (this.m_InputMgr == null || this.m_InputMgr.HasGlyphMap == false || this.m_PlatformMgr.IsTrailerMode == true)
        {
            return;
        }
        
        Sprite glyphSprite = null;

        var isMouse = (device == EInputDevice.Mouse);
        var isKeyboard = (device == EInputDevice.Keyboard);
        if (isMouse || isKeyboard)
        {
            // Mouse input uses the keyboard glyph unless m_ShowMouseButton is set, so a Return
            // prompt stays a key icon while the mouse is active.
            if (isMouse && this.m_ShowMouseButton == true)
            {
                glyphSprite = this.m_InputMgr.GetMouseGlyph(this.m_MouseButton);

                if (this.m_KeyboardLabel != null)
                {
                    this.m_KeyboardLabel.text = string.Empty;
                }
            }
            else
            {
                glyphSprite = this.m_InputMgr.GetKeyboardGlyph(this.m_KeyboardCode);

                if (this.m_KeyboardLabel != null)
                {
                    var txt = this.m_InputMgr.GetKeyboardGlyphLabel(this.m_KeyboardCode);
                    this.m_KeyboardLabel.text = txt;
                    // The font size cap is looked up from the label text itself.
                    this.m_KeyboardLabel.fontSizeMax = this.m_InputMgr.GetKeyboardGlyphLabelMaxSize(txt);
                }
            }
        }
        else if (device == EInputDevice.Gamepad)
        {
            glyphSprite = this.m_InputMgr.GetGamepadGlyph(this.m_GamepadCode);
        }

        // Device values other than mouse, keyboard or gamepad leave glyphSprite null, which hides
        // the glyph.
        this.SetVisibility(glyphSprite != null, false, true);
        this.m_Image.sprite = glyphSprite;
        if (this.m_KeyboardLabel != null)
        {
            this.m_KeyboardLabel.gameObject.SetActive(isMouse || isKeyboard);
        }
    }
}
