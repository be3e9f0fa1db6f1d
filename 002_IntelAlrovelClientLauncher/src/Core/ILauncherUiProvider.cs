/*
 * Exposes the launcher window to code that needs to drive it.
 */
namespace Intel.Alrovel.ClientLauncher.Core
{
	public interface ILauncherUiProvider
	{
		ILauncherUi LauncherUi { get; }
	}
}
