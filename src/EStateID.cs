/*
 * Ids of the flow states, numbered from zero; -1 stays free for "no state".
 */
public enum EStateID : int
{
	LevelLoad,
	LevelPlay,
	LevelPlayBuild,
	LevelPlayBuildRail,
	LevelPlayBuildSemaphore,
	LevelPlayExecute,
	LevelPlayForceCancel,
	LevelPlayComplete,
	LevelUnload,
	MenuLevelSelect,
	MenuLevelSelectPanelLoad,
	MenuSettings,
	MenuSettingsPanel,
	MenuClearSaveConfirmation,
	MenuExitConfirmation,
	StoryLoad,
	StoryCard,
	CreditsScroll
}
