/*
 * In-level UI sounds AudioManager.PlayUISFX plays, numbered from zero.
 */
public enum EUISFX : int
{
	RegularButton,
	UndoButton,
	ClearButton,
	PlayButton,
	FastForwardButton,
	SlowMotionButton,
	CancelButton,
	BuildSystemSwitchBuild,
	BuildSystemSwitchDestroy,
	BuildSystemSemaphore,
	FastForwardCancelButton,
	SlowMotionCancelButton,
	GridMove
}
