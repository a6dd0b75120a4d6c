using System;
using UnityEngine;

/// <summary>
/// A ScriptableObject that maps device input codes to glyphs.
/// </summary>
[CreateAssetMenu( fileName = "igm_", menuName = "TrainConnector/Input Glyph Map" )]
public class InputGlyphMap : ScriptableObject
{
	//igm_Default - International keyboard-friendly key map.

	public const float DEFAULT_LABEL_SIZE = 20;

	[Header( "Keyboard - Generic" )]
	[SerializeField] Sprite m_KeyGDefault;
	[SerializeField] Sprite m_KeyGWide;
	[SerializeField] Sprite m_KeyGSuperwide;

	[Header( "Keyboard - Specialized" )]
	// Unique non-language shapes.
	[SerializeField] Sprite m_KeyReturn;
	[SerializeField] Sprite m_KeyArrowUp; // Unicode 8593
	[SerializeField] Sprite m_KeyArrowLeft; // Unicode 8592
	[SerializeField] Sprite m_KeyArrowRight; // Unicode 8594
	[SerializeField] Sprite m_KeyArrowDown; // Unicode 8595

	[Header( "Gamepads" )]
	[SerializeField] GamepadGlyphDictionary m_XboxDict;

	[Header( "Mouse" )]
	[SerializeField] Sprite m_MouseButtonLeft;
	[SerializeField] Sprite m_MouseButtonRight;
	[SerializeField] Sprite m_MouseButtonMiddle;
	[SerializeField] Sprite m_MouseButtonNone;

	public Sprite GetKeyboardGlyph( KeyCode code )
	{
		switch( code )
		{
		case KeyCode.Return:
			// Not symmetrical no rotation required.
			return m_KeyReturn;
		case KeyCode.UpArrow:
			// Not symmetrical no rotation required.
			return m_KeyArrowUp;
		case KeyCode.LeftArrow:
			// Not symmetrical no rotation required.
			return m_KeyArrowLeft;
		case KeyCode.RightArrow:
			// Not symmetrical no rotation required.
			return m_KeyArrowRight;
		case KeyCode.DownArrow:
			// Not symmetrical no rotation required.
			return m_KeyArrowDown;
		case KeyCode.Backspace:
		case KeyCode.LeftShift:
		case KeyCode.RightShift:
		case KeyCode.LeftControl:
		case KeyCode.RightControl:
			// Wide key labels, do not rotate as they are symmetrical.
			return m_KeyGWide;
		case KeyCode.Space:
			// Wide key labels, do not rotate as they are symmetrical.
			return m_KeyGSuperwide;
		default:
			return m_KeyGDefault;
		}
	}

	public string GetKeyboardGlyphLabel( KeyCode code )
	{
		switch( code )
		{
		case KeyCode.LeftControl:
			// Do not rotate as they are symmetrical.
			return "LCtrl";
		case KeyCode.RightControl:
			// Do not rotate as they are symmetrical.
			return "RCtrl";
		case KeyCode.Backspace:
			// Wide key labels, do not rotate as they are symmetrical.
			return "Bksp";
		case KeyCode.LeftShift:
			// Do not rotate as they are symmetrical.
			return "LShift";
		case KeyCode.RightShift:
			// Do not rotate as they are symmetrical.
			return "RShift";
		case KeyCode.Escape:
			// Do not rotate as they are symmetrical.
			return "Esc";
		case KeyCode.Return:
		case KeyCode.UpArrow:
		case KeyCode.DownArrow:
		case KeyCode.RightArrow:
		case KeyCode.LeftArrow:
			// Labels are set up for key glyphs with unique shapes. Save these and just return an empty string to save localization effort.
			return string.Empty;
		default:
			// Do no return any uppercase indication characters. LONG AND SHORT LABELS!
			return code.ToString();
		}
	}

	public float GetKeyboardGlyphLabelMaxSize( string label )
	{
		// Single labels can be huge.
		if( label.Length < 2 )
			return 40.0f;

		return DEFAULT_LABEL_SIZE;
	}


	public Sprite GetGamepadGlyph( EGamepadType gamepad, EGamepadInputCode code )
	{
		// Assign the dictionary and return glyph in case gamepad type has been set.
		GamepadGlyphDictionary gamepadDict = m_XboxDict;

		if( gamepadDict != null && gamepadDict.TryGetValue( code, out Sprite glyph ) )
		{
			return glyph;
		}

		return null;
	}

	public Sprite GetMouseGlyph( EMouseButton button )
	{
		switch( button )
		{
		case EMouseButton.Left: return m_MouseButtonLeft;
		case EMouseButton.Right: return m_MouseButtonRight;
		case EMouseButton.Middle: return m_MouseButtonMiddle;
		case EMouseButton.None: return m_MouseButtonNone;
		default: return m_MouseButtonLeft;
		}
	}
}
