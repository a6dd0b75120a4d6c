/*
 * Level flow sounds AudioManager.PlayLevelFlowSFX plays, numbered from zero.
 */
public enum ELevelFlowSFX : int
{
	LevelEnter,
	LevelExit,
	LevelComplete,
	LevelFail
}
