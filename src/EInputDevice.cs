/*
 * Input devices InputManager tells apart from the last active controller, numbered from zero. None
 * is the "no override" value of the editor device spoof.
 */
public enum EInputDevice : int
{
	None,
	Mouse,
	Keyboard,
	Gamepad,
	Touch
}
