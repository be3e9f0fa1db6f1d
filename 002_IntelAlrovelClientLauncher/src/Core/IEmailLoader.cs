/*
 * Contract for loading an email asynchronously and reporting it through an event.
 */
namespace Intel.Alrovel.ClientLauncher.Core
{
	using System;

	public interface IEmailLoader
	{
		void StartLoadingEmailAsync();

		event EventHandler<string> EmailLoaded;
	}
}
