/*
 * Mouse buttons an input glyph can show, numbered from zero.
 */
public enum EMouseButton : int
{
	Left,
	Right,
	Middle,
	None
}
