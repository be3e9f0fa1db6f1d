using System;

namespace Intel.Alrovel.Windows.Core.LoggingAndTelemetry
{
	/// <summary>
	/// Get Application Type based on the application domain name.
	/// </summary>
	public static class ApplicationIdentifier
	{
		/// <summary>
		/// Gets the application type from the friendly name of the current application domain.
		/// </summary>
		public static ApplicationType GetApplicationType()
		{
			// The domain friendly name normally comes from the executable name, so renaming the
			// program changes the detected role.
			var name = AppDomain.CurrentDomain.FriendlyName;
			name = name.ToUpperInvariant(); //HUB and CLIENT are written in uppercase
			// HUB is tested before CLIENT, so a name containing both is treated as Hub; a name
			// with neither yields Unknown.
			if (name.Contains("HUB"))
			{
				return ApplicationType.Hub;
			}

			return name.Contains("CLIENT") ? ApplicationType.Client : ApplicationType.Unknown;
		}
	}
}
