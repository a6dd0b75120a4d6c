/*
 * The arrows of a settings shuffle, valued as the step each one makes: Left -1, Right +1.
 */
public enum SettingsButtons : int
{
	Left = -1,
	Right = 1
}
