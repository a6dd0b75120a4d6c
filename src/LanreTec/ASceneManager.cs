/*
 * Base of the module that owns one scene; it registers itself with the app, which initializes it.
 */
namespace LanreTec
{
	public abstract class ASceneManager : AModule
	{
	}
}
