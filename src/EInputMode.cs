/*
 * Input modes InputManager derives from the device: Pointer for mouse and touch, Selection for
 * keyboard and gamepad.
 */
public enum EInputMode : int
{
	Pointer,
	Selection
}
