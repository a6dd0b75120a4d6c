/*
 * Gamepad buttons and sticks an input glyph can show, Xbox names, numbered from zero.
 */
public enum EGamepadInputCode : int
{
	A,
	B,
	X,
	Y,
	LB,
	RB,
	LT,
	RT,
	LeftStick,
	RightStick,
	DPadUp,
	DPadDown,
	DPadLeft,
	DPadRight,
	Start,
	Back
}
