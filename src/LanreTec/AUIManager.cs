/*
 * Base of the module that sets up and tears down one scene's UI.
 */
namespace LanreTec
{
	public abstract class AUIManager : AModule
	{
	}
}
