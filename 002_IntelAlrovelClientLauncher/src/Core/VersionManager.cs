/*
 * Installs the client version at most once per instance, choosing the installation strategy by
 * whether OTA updates are enabled. It forwards that strategy's launch and download events to its
 * own subscribers.
 */
namespace Intel.Alrovel.ClientLauncher.Core
{
	using System;

	using Intel.Alrovel.Windows.Core.Context.Client;

	public class VersionManager
	{
		private bool _installingVersion;
		private readonly object _sync;
		private VersionInstallation _installation;

		public event EventHandler ClientLaunched;
		public event EventHandler VersionDownloaded;

		public VersionManager()
		{
			_sync = new object();
		}

		public void InstallVersion()
		{
			// Only the check-and-set is locked. A concurrent or repeated call returns at once, and
			// the flag is never cleared, so every later call returns without installing.
			lock (_sync)
			{
				if (_installingVersion)
				{
					return;
				}

				_installingVersion = true;
			}

			if (ClientCoreRuntimeContext.Instance.OtaUpdateEnabled)
			{
				_installation = new RegularVersionInstallation();
			}
			else
			{
				_installation = new OtaUpdatesDisabledInstallation();
			}

			// The forwarders pass on the installation's own sender, not this manager.
			_installation.ClientLaunched += (sender, args) => { ClientLaunched?.Invoke(sender, args); };
			_installation.VersionDownloaded += (sender, args) => { VersionDownloaded?.Invoke(sender, args); };

			_installation.InstallVersion();
		}

		public void LaunchClientApp(string uri)
		{
			// Does nothing until InstallVersion has created an installation; the same holds for
			// UpdateDownloadForeground.
			_installation?.LaunchApp(uri);
		}

		public void UpdateDownloadForeground()
		{
			_installation?.UpdateDownloadForeground();
		}
	}

}
