/*
 * Carries the hive, registry view and key path that RegistryWrapper opens, fixed at construction.
 * ToString joins hive and path with backslashes plus a trailing one, for example
 * LocalMachine\Software\Example\.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Win32;

namespace Intel.Alrovel.Utilities.Wrappers
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
	public class RegistryWrapperPathKeyParameters
	{
		public RegistryWrapperPathKeyParameters(RegistryHive hKey, RegistryView view, string keyPath)
		{
			HKey = hKey;
			View = view;
			KeyPath = keyPath;
		}

		public RegistryHive HKey { get; }
		public RegistryView View { get; }
		public string KeyPath { get; }

		public override string ToString()
		{
			return HKey + "\\" + KeyPath + "\\";
		}
	}
}
