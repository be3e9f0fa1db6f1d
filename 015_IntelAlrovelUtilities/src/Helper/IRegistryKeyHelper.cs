/*
 * Declares registry key operations selected by RegistryKeyType, an enum whose many names all
 * reduce to one of two values. Some lookups also return a RegistryKeyType through an out
 * parameter.
 */
using Microsoft.Win32;

namespace Intel.Alrovel.Utilities.Helper
{
    public enum RegistryKeyType
    {
        // Each alias is placed so that ToString still gives its member's own name.
        HKCU = CurrentUser,
        CURRENT_USER = CurrentUser,
        UserRoot = CurrentUser,
        /// <summary>
        /// CurrentUser is 0. HKCU, CURRENT_USER and UserRoot above it, and the three Registry names
        /// below it, all equal it. C# lets HKCU refer to CurrentUser before CurrentUser is
        /// declared.
        /// </summary>
        CurrentUser = 0,
        DefaultRegistry = CurrentUser,
        ProtocolRegistry = CurrentUser,
        PersistentRegistry = CurrentUser,
        /// <summary>
        /// LocalMachine is 1, and every name after it, DWORD and DWord included, equals it. A
        /// switch on this type can therefore hold only two distinct case labels, and any two
        /// aliases of one value compare equal.
        /// </summary>
        LocalMachine = 1,
        HKEY_LOCAL_MACHINE = LocalMachine,
        HLKM = LocalMachine,
        Local = LocalMachine,
        System = LocalMachine,
        Software = LocalMachine,
        Common = LocalMachine, // shared by all users of the machine
        DWORD = LocalMachine,
        DWord = LocalMachine
    }

    public interface IRegistryKeyHelper
    {        
        void DeleteSubKey( string keyName,  string subKey,  RegistryKeyType type);
        object GetRegistryValue( string key,  string registryName,  RegistryKeyType type);
        object GetRegistryValueWithLocalMachine(string keyName, string valueName);

        bool SubKeyExists( string subKey,  RegistryKeyType type);

        void DeleteValue( string keyName,  string valueName, RegistryKeyType type);
        void SaveRegistry( string keyName,  string valueName,  object value,  RegistryKeyType type, RegistryValueKind kind);

        object GetRegistryWithLocalMachinePrecedenceWithOrg( string keyName,  string valueName, out RegistryKeyType registryKeyType);
        object GetRegistryWithLocalMachinePrecedence( string keyName,  string valueName, out RegistryKeyType registryKeyType);

        object GetRegistry( string keyName,  string valueName,  RegistryKeyType type);

        string[] GetLocalMachineSubKey(string keyName);

        string[] GetSubKey(string keyName);
    }
}
