/*
 * Menu UI sounds AudioManager.PlayMenuUISFX plays, numbered from zero.
 */
public enum EMenuUISFX : int
{
	LevelSelectButton,
	RegularButton,
	LockedLevelButton,
	WorldSelect,
	LevelSelectMove,
	LevelSelectComplete,
	InactiveButton,
	OutOfBoundsWorld
}
