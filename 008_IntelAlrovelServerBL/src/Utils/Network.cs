/*
 * Builds the local machine's fully qualified host name.
 */
namespace Intel.Alrovel.Server.BL.Utils
{
	using System.Net.NetworkInformation;

	public class Network
	{
		public static string GetLocalhostFqdn()
		{
			var ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
			// A blank or whitespace domain returns the bare host name, so no trailing dot is
			// added.
			if (ipGlobalProperties.DomainName.Trim() == string.Empty)
			{
				return ipGlobalProperties.HostName;
			}

			return ipGlobalProperties.HostName + "." + ipGlobalProperties.DomainName;
		}
	}
}
