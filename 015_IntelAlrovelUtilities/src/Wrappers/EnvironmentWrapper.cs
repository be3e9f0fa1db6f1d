/*
 * Reads the machine name, user domain name and special folder paths from System.Environment
 * through overridable members.
 */
using System;

namespace Intel.Alrovel.Utilities.Wrappers
{
	public class EnvironmentWrapper : IEnvironmentWrapper
	{
		public virtual string MachineName => Environment.MachineName;
		public virtual string UserDomain => Environment.UserDomainName;

		public virtual string GetFolderPath(Environment.SpecialFolder specialFolder)
		{
			return Environment.GetFolderPath(specialFolder);
		}
    }
}
