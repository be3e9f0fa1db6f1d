/*
 * Contract for the launcher window. It raises events for the user's choices and accepts calls that
 * switch screens, list organizations, load settings and drive a download progress bar.
 */
namespace Intel.Alrovel.ClientLauncher.Core
{
	using System;
	using System.Collections.Generic;

	using Intel.Alrovel.ClientLauncher.LauncherUI;
	using Intel.Alrovel.UiControls.Client.Display;

	using System.Windows;

	public interface ILauncherUi
	{
		Visibility Visibility { get; set; }
		void Close();
		string Email { get; set; }

		event EventHandler<string> SettingsUpdated;
		event EventHandler ShowSettings;
		event EventHandler<bool> SilentVersionSelected;
		event EventHandler<string> ConnectToOrganization;
		event EventHandler<string> RemoveOrganization;

		void SubmitInformation();
		/// <summary>
		/// Title and message are optional; PairingManager passes only the state for the email
		/// screen and adds a title for the loading screen.
		/// </summary>
		void UpdateUi(ClientLauncherUiState state, string title = null, string message = null);
		void UpdateUiWithMultipleOrgs(List<Organization> organizations);
		void UpdateDownloadBar(int progress);
		void ResetDownloadBar();
		void OnLauncherDone(object sender, EventArgs e);
		void LoadSettings(string rangerUrl, string version, string orgId, string orgName, string supportLink);
		/// <summary>
		/// PairingManager shows the email screen when this returns false.
		/// </summary>
		bool GetCurrentUiSettings();
	}
}
