/*
 * Another name the code uses for the settings: SettingsManager derives from it.
 */
public abstract class AppSettings
{
}
