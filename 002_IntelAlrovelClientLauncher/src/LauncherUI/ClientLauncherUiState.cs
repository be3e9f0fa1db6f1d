/*
 * Screens the launcher window can show, passed to ILauncherUi.UpdateUi.
 */
namespace Intel.Alrovel.ClientLauncher.LauncherUI
{
	public enum ClientLauncherUiState
	{
		Loading,
		Email,
		EmailPairingSucceeded,
		EmailPairingFailed,
		ContactIt,
		DownloadingManifest,
		Settings,
		SilentVersionRequest
	}
}
