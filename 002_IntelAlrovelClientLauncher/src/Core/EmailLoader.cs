namespace Intel.Alrovel.ClientLauncher.Core
{
	using System;

	using Intel.Alrovel.Windows.Core.Connection;

	/// <summary>
	/// Loads the signed-in user's directory e-mail. EmailLoaded is raised on the thread that started
	/// the load (the UI thread), with null when no e-mail was found.
	/// </summary>
	public class EmailLoader : IEmailLoader
	{
		private readonly IActiveDirectoryHelper _activeDirectoryHelper;

		public event EventHandler<string> EmailLoaded;

		public EmailLoader(IActiveDirectoryHelper activeDirectoryHelper)
		{
			_activeDirectoryHelper = activeDirectoryHelper ?? throw new ArgumentNullException(nameof(activeDirectoryHelper));
		}

		public async void StartLoadingEmailAsync()
		{
			await _activeDirectoryHelper.LoadEmailAsync();
			EmailLoaded?.Invoke(this, _activeDirectoryHelper.Email);
		}
	}
}
