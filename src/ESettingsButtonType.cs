/*
 * Kinds of settings button, numbered from zero; the selection marker shows its glyph by kind.
 */
public enum ESettingsButtonType : int
{
	Button,
	LanguageButton,
	Shuffle,
	Toggle
}
