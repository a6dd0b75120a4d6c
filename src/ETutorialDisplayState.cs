/*
 * Build states a tutorial panel shows in, as flags so one panel can show in both.
 */
[System.Flags]
public enum ETutorialDisplayState : int
{
	BuildRail = 1,
	BuildSemaphore = 2
}
