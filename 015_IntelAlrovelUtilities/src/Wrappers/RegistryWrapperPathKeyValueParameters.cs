/*
 * Adds a value name to the hive, view and key path, for RegistryWrapper calls that read, write or
 * delete a single value.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Win32;

namespace Intel.Alrovel.Utilities.Wrappers
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class RegistryWrapperPathKeyValueParameters : RegistryWrapperPathKeyParameters
    {
        public string ValueName { get; }

        public RegistryWrapperPathKeyValueParameters(RegistryHive hKey, RegistryView view, string keyPath, string valueName) : base(
            hKey, view, keyPath)
        {
            ValueName = valueName;
        }

        public override string ToString()
        {
            // The value name takes the place after the last backslash: CurrentUser,
            // Software\Example and Size give CurrentUser\Software\Example\Size.
            return HKey + "\\" + KeyPath + "\\" + ValueName;
        }
    }
}
