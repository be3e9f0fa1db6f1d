/*
 * Declares registry reads, writes and deletes addressed by parameter objects.
 * RegistryWrapperPathKeyParameters addresses keys and RegistryWrapperPathKeyValueParameters
 * addresses values. GetObjectFromRegistry also takes a defaultValue, and SetValue takes a
 * RegistryValueKind.
 */
using Microsoft.Win32;

namespace Intel.Alrovel.Utilities.Wrappers
{
    public interface IRegistryWrapper
    {
        object GetObjectFromRegistry(RegistryWrapperPathKeyValueParameters valueParameters, object defaultValue);

        string[] GetSubKeyNames(RegistryWrapperPathKeyParameters parameters);

        bool DoesKeyExist(RegistryWrapperPathKeyParameters parameters);

        void DeleteSubKeyTree(RegistryWrapperPathKeyParameters parameters);

        void CreateSubKey(RegistryWrapperPathKeyParameters parameters);

        void SetValue(RegistryWrapperPathKeyValueParameters parameters, object value, RegistryValueKind kind);

        void DeleteValue(RegistryWrapperPathKeyValueParameters valueParameters);
    }
}
