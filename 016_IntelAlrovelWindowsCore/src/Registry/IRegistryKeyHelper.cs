/*
 * Reads and writes registry values through a RegistryKeyType argument, with a separate read named
 * for the local machine; writes also take a RegistryValueKind.
 */
using System;
using Intel.Alrovel.Common.Context;
using Microsoft.Win32;

namespace Intel.Alrovel.Windows.Core.Registry
{
    public interface IRegistryKeyHelper
    {
        object GetRegistryValue(string keyName, string valueName, Intel.Alrovel.Utilities.Helper.RegistryKeyType type);
        object GetRegistryValueWithLocalMachine(string keyName, string valueName);
        void SaveRegistry(String keyName, String valueName, Object value, Intel.Alrovel.Utilities.Helper.RegistryKeyType type,
            RegistryValueKind kind);
    }
}
