/*
 * Reads and changes the Windows registry for a hive, registry view and key path given as parameter
 * objects. Each method opens the base key for the hive and view, works on the subkey, and disposes
 * every key it opened before returning. A missing key is handled without an exception: reads
 * return the default value, null or false, and deletes do nothing.
 */
using Microsoft.Win32;

namespace Intel.Alrovel.Utilities.Wrappers
{
    public class RegistryWrapper : IRegistryWrapper
	{
		public virtual object GetObjectFromRegistry(RegistryWrapperPathKeyValueParameters valueParameters, object defaultValue)
		{
		    using (var localMachine = RegistryKey.OpenBaseKey(valueParameters.HKey, valueParameters.View))
		    using (var registryKey = localMachine.OpenSubKey(valueParameters.KeyPath))
			{
				if (registryKey == null)
				{
					return defaultValue;
				}

				// GetValue also returns defaultValue when the key exists but holds no value of
				// that name.
				var value = registryKey.GetValue(valueParameters.ValueName, defaultValue);
				return value;
			}
		}

		public virtual string[] GetSubKeyNames(RegistryWrapperPathKeyParameters parameters)
		{
			using (var localMachine = RegistryKey.OpenBaseKey(parameters.HKey, parameters.View))
			using (var registryKey = localMachine.OpenSubKey(parameters.KeyPath))
			{
				// Null when the key is missing, which callers must tell apart from an empty array.
				return registryKey?.GetSubKeyNames();
			}
		}

		public virtual bool DoesKeyExist(RegistryWrapperPathKeyParameters parameters)
		{
			using (var localMachine = RegistryKey.OpenBaseKey(parameters.HKey, parameters.View))
			using (var registryKey = localMachine.OpenSubKey(parameters.KeyPath))
			{
				return registryKey != null;
			}
		}

		public virtual void DeleteSubKeyTree(RegistryWrapperPathKeyParameters parameters)
		{
			using (var localMachine = RegistryKey.OpenBaseKey(parameters.HKey, parameters.View))
			{
				// Removes the key with all its subkeys and values; a missing key path is not an
				// error.
				localMachine.DeleteSubKeyTree(parameters.KeyPath, throwOnMissingSubKey:false);
			}
		}

		public virtual void CreateSubKey(RegistryWrapperPathKeyParameters parameters)
		{
		    using (var localMachine = RegistryKey.OpenBaseKey(parameters.HKey, parameters.View))
		    using (localMachine.CreateSubKey(parameters.KeyPath))
			{
				return;
			}
		}

		public virtual void SetValue(RegistryWrapperPathKeyValueParameters parameters, object value, RegistryValueKind kind)
		{
		    using (var localMachine = RegistryKey.OpenBaseKey(parameters.HKey, parameters.View))
		    using (var registryKey = localMachine.CreateSubKey(parameters.KeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree))
			{
				registryKey?.SetValue(parameters.ValueName, value, kind);
			}
		}

		public virtual void DeleteValue(RegistryWrapperPathKeyValueParameters valueParameters)
		{
		    using (var localMachine = RegistryKey.OpenBaseKey(valueParameters.HKey, valueParameters.View))
		    using (var registryKey = localMachine.OpenSubKey(valueParameters.KeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree))
			{
				registryKey?.DeleteValue(valueParameters.ValueName, throwOnMissingValue: false);
			}
		}
	}
}
