/*
 * Reads, writes and deletes registry keys and values in the current-user or local-machine hive,
 * and every call goes through one static registry wrapper shared by all instances and static
 * callers. Each method first turns a RegistryKeyType into a hive: only LocalMachine selects the
 * machine hive, and every other value selects the current user. It then builds a path parameter
 * object with the default view and hands it to the wrapper. Machine-hive reads can fall back to
 * the WOW6432Node copy of a key and then to the current user. The instance members, several of
 * them explicit interface implementations, forward to the static methods of the same names.
 */
using Intel.Alrovel.Utilities.Helper;
using Intel.Alrovel.Utilities.Wrappers;
using Microsoft.Win32;

namespace Intel.Alrovel.Windows.Core.Registry
{
    public class RegistryHelper : IRegistryKeyHelper
    {
        /// <summary>
        /// Static, so replacing it through SetRegistryWrapperForTestingOnly changes the backend for
        /// every instance and every static call until it is set again.
        /// </summary>
        private static IRegistryWrapper _registryWrapper = new RegistryWrapper();
        /// <summary>
        /// Null, and passed to the wrapper as the default for every read that doesn't supply its
        /// own, so the lookups below test their results against null.
        /// </summary>
        public static string DefaultReturnValue { get; } = null;

        public object GetRegistryValue(string keyName, string valueName, RegistryKeyType type)
        {
            return GetRegistry(keyName, valueName, type);
        }

        public object GetRegistryValueWithLocalMachine(string keyName, string valueName)
        {
            // Discards which hive answered; use the static with the out parameter when that
            // matters.
            return GetRegistryWithLocalMachinePrecedence(keyName, valueName, out _);
        }

        public static void SetRegistryWrapperForTestingOnly(IRegistryWrapper registryWrapper)
        {
            _registryWrapper = registryWrapper;
        }

        public static object GetRegistry(string keyName, string valueName, RegistryKeyType type)
        {
            // Only LocalMachine takes the machine path with its WOW fallback; CurrentUser and any
            // other value, such as DefaultRegistry, read the current user's hive.
            if (type == RegistryKeyType.LocalMachine)
            {
                return LookBothSimpleKeyAndWow(keyName, valueName);
            }
            var parameters = new RegistryWrapperPathKeyValueParameters(RegistryHive.CurrentUser,
                RegistryView.Default, keyName, valueName);
            return _registryWrapper.GetObjectFromRegistry(parameters, DefaultReturnValue);
        }

        public static object GetRegistry(string keyName, string valueName, RegistryKeyType type, object defaultReturnValue)
        {
            // On the machine path the supplied defaultReturnValue is not passed on, and the lookup
            // uses DefaultReturnValue instead.
            if (type == RegistryKeyType.LocalMachine)
            {
                // look local and WOW keys
                return LookBothSimpleKeyAndWow(keyName, valueName);
            }

            var parameters = new RegistryWrapperPathKeyValueParameters(RegistryHive.CurrentUser, RegistryView.Default, keyName, valueName);
            return _registryWrapper.GetObjectFromRegistry(parameters, defaultReturnValue);
        }

        /// <summary>
        /// Get registry value in HKEY_LOCAL_MACHINE with precedence to Local Machine registry value, if not found look in HKEY_CURRENT_USER
        /// </summary>
        /// <param name="keyName"></param>
        /// <param name="valueName"></param>
        /// <param name="registryKeyType"></param>
        /// <returns>Registry value</returns>
        public static object GetRegistryWithLocalMachinePrecedence(string keyName, string valueName, out RegistryKeyType registryKeyType)
        {
            var registryValue = LookBothSimpleKeyAndWow(keyName, valueName);
            // Assigned before the check so the out parameter is set on every path; it stays
            // CurrentUser even when the current-user read also finds nothing.
            registryKeyType = RegistryKeyType.CurrentUser;

            // A machine value counts as found only when it is non-null and its text differs from
            // DefaultReturnValue; for example a machine value of 5 returns 5 with LocalMachine,
            // while null falls through to the current-user read below.
            if (registryValue != null && registryValue.ToString() != DefaultReturnValue)
            {
                registryKeyType = RegistryKeyType.LocalMachine;
                return registryValue;
            }

            var param = new RegistryWrapperPathKeyValueParameters(RegistryHive.CurrentUser, RegistryView.Default, keyName, valueName);
            return _registryWrapper.GetObjectFromRegistry(param, DefaultReturnValue);
        }

        /// <summary>
        /// Only the given hive is checked, the current user's by default; the hub's URI handler,
        /// which writes under the machine hive, looks there.
        /// </summary>
        public static bool DoesKeyExist(string keyName, RegistryKeyType type = RegistryKeyType.CurrentUser)
        {
            // Any type other than LocalMachine checks the current user's hive.
            var registryHive = type == RegistryKeyType.LocalMachine ? RegistryHive.LocalMachine : RegistryHive.CurrentUser;
            var parameters = new RegistryWrapperPathKeyParameters(registryHive, RegistryView.Default, keyName);
            return _registryWrapper.DoesKeyExist(parameters);
        }

        public static void DeleteSubKey(string keyName, string subKey, RegistryKeyType type)
        {
            var registryHive = type == RegistryKeyType.LocalMachine ? RegistryHive.LocalMachine : RegistryHive.CurrentUser;
            // For keyName "A\B" and subKey "C" the target is "A\B\C", in the hive chosen above.
            var parameters = new RegistryWrapperPathKeyParameters(registryHive, RegistryView.Default, JoinRegKeys(keyName, subKey));
            _registryWrapper.DeleteSubKeyTree(parameters);
        }

        private static string JoinRegKeys(string keyName, string subKey)
        {
            // string.Join treats a null subKey as empty, which gives a trailing backslash such as
            // "A\"; an empty keyName gives a leading one.
            return string.Join(@"\", keyName, subKey);
        }

        public static void SaveSubKey(string keyName, string subKey, RegistryKeyType type)
        {
            var registryHive = type == RegistryKeyType.LocalMachine ? RegistryHive.LocalMachine : RegistryHive.CurrentUser;
            var parameters = new RegistryWrapperPathKeyParameters(registryHive, RegistryView.Default, JoinRegKeys(keyName, subKey));
            // Creates keyName\subKey in the chosen hive; no value is written.
            _registryWrapper.CreateSubKey(parameters);
        }

        public static void SaveRegistryStatic(string keyName, string valueName, object value, RegistryKeyType type, RegistryValueKind kind)
        {
            var registryHive = type == RegistryKeyType.LocalMachine ? RegistryHive.LocalMachine : RegistryHive.CurrentUser;
            var parameters = new RegistryWrapperPathKeyValueParameters(registryHive, RegistryView.Default, keyName, valueName);
            // Every write path ends here, including the interface SaveRegistry and the static
            // SaveRegistry.
            _registryWrapper.SetValue(parameters, value, kind);
        }

        /// <summary>
        /// Explicit because the static SaveRegistry below has the same parameter list, which an
        /// ordinary instance method could not share.
        /// </summary>
        void IRegistryKeyHelper.SaveRegistry(string keyName, string valueName, object value, RegistryKeyType type, RegistryValueKind kind)
        {
            SaveRegistryStatic(keyName, valueName, value, type, kind);
        }

        /// <summary>
        /// The static form the launchers call; without a hive and kind it writes a string under
        /// the current user.
        /// </summary>
        public static void SaveRegistry(string keyName, string valueName, object value, RegistryKeyType type = RegistryKeyType.DefaultRegistry, RegistryValueKind kind = RegistryValueKind.String)
        {
            SaveRegistryStatic(keyName, valueName, value, type, kind);
        }

        public static void DeleteValue(string keyName, string valueName, RegistryKeyType type = RegistryKeyType.DefaultRegistry)
        {
            var registryHive = type == RegistryKeyType.LocalMachine ? RegistryHive.LocalMachine : RegistryHive.CurrentUser;
            var parameters = new RegistryWrapperPathKeyValueParameters(registryHive, RegistryView.Default, keyName, valueName);
            // With the default type the value is removed from the current user's key.
            _registryWrapper.DeleteValue(parameters);
        }

        public bool SubKeyExists(string subKey, RegistryKeyType type)
        {
            var registryHive = type == RegistryKeyType.LocalMachine ? RegistryHive.LocalMachine : RegistryHive.CurrentUser;
            // Same lookup as the static DoesKeyExist, but the caller must name the hive.
            return _registryWrapper.DoesKeyExist(new RegistryWrapperPathKeyParameters(registryHive, RegistryView.Default, subKey));
        }

        /// <summary>
        /// Like GetRegistryWithLocalMachinePrecedence, for an organization's key under the client or
        /// hub key: the machine key, then its 32-bit copy under WOW6432Node (where the organizations
        /// are also listed), then the current user.
        /// </summary>
        public object GetRegistryWithLocalMachinePrecedenceWithOrg(string keyName, string valueName, out RegistryKeyType registryKeyType)
        {
            // Reported as LocalMachine for both machine reads, and switched to CurrentUser only
            // when the last read is reached.
            registryKeyType = RegistryKeyType.LocalMachine;
            var parameters = new RegistryWrapperPathKeyValueParameters(RegistryHive.LocalMachine, RegistryView.Default, keyName, valueName);
            var value = _registryWrapper.GetObjectFromRegistry(parameters, DefaultReturnValue);
            // Unlike GetRegistryWithLocalMachinePrecedence, only a null result counts as missing,
            // with no text comparison.
            if (value != null)
            {
                return value;
            }

            // Replace rewrites every case-sensitive occurrence, so "SOFTWARE\Intel\Intel
            // Alrovel\Client\X" becomes "SOFTWARE\WOW6432Node\Intel\Intel Alrovel\Client\X"; a key
            // without that prefix stays unchanged, and the machine read is repeated.
            var wowKeyName = keyName.Replace(@"SOFTWARE\Intel\", @"SOFTWARE\WOW6432Node\Intel\");
            parameters = new RegistryWrapperPathKeyValueParameters(RegistryHive.LocalMachine, RegistryView.Default, wowKeyName, valueName);
            value = _registryWrapper.GetObjectFromRegistry(parameters, DefaultReturnValue);
            if (value != null)
            {
                return value;
            }

            registryKeyType = RegistryKeyType.CurrentUser;
            parameters = new RegistryWrapperPathKeyValueParameters(RegistryHive.CurrentUser, RegistryView.Default, keyName, valueName);
            return _registryWrapper.GetObjectFromRegistry(parameters, DefaultReturnValue);
        }

        public string[] GetLocalMachineSubKey(string keyName)
        {
            // Lists the subkeys of the machine key in the default view only, with no WOW6432Node
            // fallback.
            return _registryWrapper.GetSubKeyNames(new RegistryWrapperPathKeyParameters(RegistryHive.LocalMachine, RegistryView.Default, keyName));
        }

        public string[] GetSubKey(string keyName)
        {
            // The same listing in the current user's hive.
            return _registryWrapper.GetSubKeyNames(new RegistryWrapperPathKeyParameters(RegistryHive.CurrentUser, RegistryView.Default, keyName));
        }

        // The statics of the same names carry the logic.
        void IRegistryKeyHelper.DeleteSubKey(string keyName, string subKey, RegistryKeyType type) => DeleteSubKey(keyName, subKey, type);

        void IRegistryKeyHelper.DeleteValue(string keyName, string valueName, RegistryKeyType type) => DeleteValue(keyName, valueName, type);

        /// <summary>
        /// The out value from the static is passed straight through to the caller.
        /// </summary>
        object IRegistryKeyHelper.GetRegistryWithLocalMachinePrecedence(string keyName, string valueName, out RegistryKeyType registryKeyType) =>
            GetRegistryWithLocalMachinePrecedence(keyName, valueName, out registryKeyType);

        object IRegistryKeyHelper.GetRegistry(string keyName, string valueName, RegistryKeyType type) => GetRegistry(keyName, valueName, type);

        private static object LookBothSimpleKeyAndWow(string keyName, string valueName)
        {
            var wowKeyName = "";
            // Equals is an exact, case-sensitive match, so only these three paths get a WOW
            // counterpart; a trailing backslash or different casing leaves wowKeyName empty.
            if (keyName.Equals("SOFTWARE\\Intel\\Intel Alrovel\\Client"))
                wowKeyName = "SOFTWARE\\WOW6432Node\\Intel\\Intel Alrovel\\Client";
            else if (keyName.Equals("SOFTWARE\\Intel\\Intel Alrovel\\Hub"))
                wowKeyName = "SOFTWARE\\WOW6432Node\\Intel\\Intel Alrovel\\Hub";
            else if (keyName.Equals("SOFTWARE\\Intel\\Intel Alrovel"))
                wowKeyName = "SOFTWARE\\WOW6432Node\\Intel\\Intel Alrovel\\";

            // Every read uses RegistryView.Default, so the 32-bit copy is reached by naming its
            // WOW6432Node path rather than by switching view.
            var parameters = new RegistryWrapperPathKeyValueParameters(RegistryHive.LocalMachine, RegistryView.Default, keyName, valueName);
            // Built from the machine parameters so that hive, view and value name match; it is
            // created even when no WOW path applies, but only the else branch uses it.
            var wowParameters = new RegistryWrapperPathKeyValueParameters(parameters.HKey, parameters.View, wowKeyName, parameters.ValueName);

            // With no mapping there is a single machine read, and whatever the wrapper gives for
            // it is returned.
            if (wowKeyName.Equals(""))
            {
                return _registryWrapper.GetObjectFromRegistry(parameters, DefaultReturnValue);
            }
            else
            {
                // 1. Look local machine key
                var localValue = _registryWrapper.GetObjectFromRegistry(parameters, DefaultReturnValue);
                // The WOW key is read only after the native key yields null; for the Hub key, a
                // missing value is then looked up under WOW6432Node\Intel\Intel Alrovel\Hub.
                if (localValue != null)
                {
                    return localValue;
                }

                // 2. Look machine WOW key
                return _registryWrapper.GetObjectFromRegistry(wowParameters, DefaultReturnValue);
            }
        }
    }
}
