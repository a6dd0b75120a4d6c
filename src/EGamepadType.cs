/*
 * Gamepad families a glyph map can serve, numbered from zero.
 */
public enum EGamepadType : int
{
	Xbox
}
