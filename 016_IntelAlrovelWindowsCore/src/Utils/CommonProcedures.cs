/*
 * Groups static helpers of two kinds. One finds the earliest-started process that shares the
 * current process name and brings its visible, titled top-level windows forward through user32
 * calls: GetPreviousExecutionWindowsHandles finds that process,
 * GetWindowHandlesByPreviousExecutionId enumerates its windows, and BringWindowsToFront calls
 * SetActiveWindow on each handle. The other reads typed hub, client and module configuration
 * properties from the runtime context singletons or from a supplied module context. Whenever a
 * value is missing, unparsable, malformed or outside the given range, these readers return a
 * per-name default from private switch tables.
 */
namespace Intel.Alrovel.Windows.Core.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text.RegularExpressions;
    using Context.Client;
    using Context.Hub;
    using Intel.Alrovel.Common.Configuration;
    using Intel.Alrovel.Common.Context.Hub;
    using Intel.Alrovel.Common.Core;

    public class CommonProcedures
    {
        /// <summary>
        /// Logging source passed to LogException by both client-core property readers when a stored
        /// value cannot be converted to the requested type.
        /// </summary>
        private const string logSource = "GetValueFromClientCorePropertyInContext";

        /// <summary>
        /// Matches only '#' followed by exactly six lowercase hex digits, so callers trim and
        /// lowercase before testing. '#FFF', '#AABBCCDD' or a value without '#' fails and leads to
        /// a default.
        /// </summary>
        private static readonly Regex BackgroundColorHexRegex = new Regex("^#([a-f0-9]){6}$");

        [DllImport("USER32.DLL")]
        private static extern IntPtr GetShellWindow();

        [DllImport("USER32.DLL")]
        private static extern bool EnumWindows(EnumWindowsProc enumFunc, int lParam);

        [DllImport("USER32.DLL")]
        private static extern int GetWindowTextLength(IntPtr hWnd);

        [DllImport("USER32.DLL")]
        private static extern bool IsWindowVisible(IntPtr hWnd);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);

        [DllImport("User32.dll")]
        static extern bool SetForegroundWindow(IntPtr handle);

        [DllImport("User32.dll")]
        static extern bool ShowWindow(IntPtr handle, int nCmdShow);

        [DllImport("User32.dll")]
        static extern bool IsIconic(IntPtr handle);


        /// <summary>
        /// Callback shape for EnumWindows: returning true asks Windows to keep enumerating, and
        /// returning false stops the enumeration.
        /// </summary>
        private delegate bool EnumWindowsProc(IntPtr hWnd, int lParam);

        /// <summary>
        /// Returns the process with the earliest StartTime among the processes that share the
        /// current process name. Returns null when only one such process exists. With two instances
        /// running, the one that started first is returned.
        /// </summary>
        public static Process GetPreviousExecutionProcess()
        {
            var processes = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);

            if (processes.Length > 1)
            {
                return processes
                    .OrderBy(p => p.StartTime)
                    .FirstOrDefault();
            }

            return null;
        }

        /// <summary>
        /// A zero handle is ignored. Any other handle is restored if minimized and then
        /// foregrounded through SetActiveWindow.
        /// </summary>
        public static void BringWindowToFront(IntPtr previousExecutionWindowHandle)
        {
            if (previousExecutionWindowHandle != IntPtr.Zero)
            {
                SetActiveWindow(previousExecutionWindowHandle);
            }
        }

        /// <summary>
        /// Picks the earliest-started same-name process in the same way as
        /// GetPreviousExecutionProcess and returns its qualifying window handles. With a single
        /// instance the result is an empty list, not null.
        /// </summary>
        public static List<IntPtr> GetPreviousExecutionWindowsHandles()
        {
            var processes = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);

            if (processes.Length > 1)
            {
                int? previousExecutionId = processes
                    .OrderBy(p => p.StartTime)
                    .FirstOrDefault()?.Id;

                if (previousExecutionId != null)
                {
                    return GetWindowHandlesByPreviousExecutionId((int)previousExecutionId);
                }
            }

            return new List<IntPtr>();
        }

        /// <summary>
        /// Activates the handles in list order, so the last handle in the list is the one
        /// foregrounded last.
        /// </summary>
        public static void BringWindowsToFront(List<IntPtr> previousExecutionWindowsHandles)
        {
            foreach (var windowHandle in previousExecutionWindowsHandles)
            {
                SetActiveWindow(windowHandle);
            }
        }

        /// <summary>
        /// Walks all top-level windows and keeps those owned by processId. It skips the shell
        /// window, invisible windows and windows whose title length is zero. The callback runs
        /// synchronously inside EnumWindows, so the list is complete when it is returned.
        /// </summary>
        public static List<IntPtr> GetWindowHandlesByPreviousExecutionId(int processId)
        {
            var shellWindow = GetShellWindow();

            var windowHandles = new List<IntPtr>();

            EnumWindows(delegate (IntPtr window, int lParam)
            {
                if (window == shellWindow || !IsWindowVisible(window))
                {
                    return true;
                }

                int length = GetWindowTextLength(window);
                if (length == 0) return true;

                uint pid;
                GetWindowThreadProcessId(window, out pid);
                if (pid != processId)
                    return true;

                windowHandles.Add(window);

                // Always true, so enumeration continues past a match and every qualifying window
                // of the process is collected.
                return true;

            }, 0);

            return windowHandles;
        }

        /// <summary>
        /// bool.TryParse accepts 'true' or 'false' in any letter case. Any other text, or a missing
        /// property, yields the value from GetDefaultBooleanPropertyValue; for example, 'yes'
        /// stored for IsPinVisible returns true.
        /// </summary>
        public static bool GetHubConfigurationBooleanPropertyValue(string propertyName)
        {
            var coreConfigurationManager = HubCoreRuntimeContext.Instance.ConfigurationManager;

            var keyValuePair = coreConfigurationManager.GetCoreProperty(propertyName);

            if (keyValuePair == null || !bool.TryParse(keyValuePair.Value, out var _value))
            {
                return GetDefaultBooleanPropertyValue(propertyName);
            }

            return _value;
        }

        /// <summary>
        /// Delegates to GetConfigurationStringPropertyValue with the hub manager, so blank values
        /// and malformed PinColor values fall back to GetDefaultStringPropertyValue.
        /// </summary>
        public static string GetHubConfigurationStringPropertyValue(string propertyName)
        {
            return GetConfigurationStringPropertyValue(
                propertyName,
                HubCoreRuntimeContext.Instance.ConfigurationManager);
        }

        /// <summary>
        /// A missing, blank or malformed color is replaced by the per-name default hex string. For
        /// a name without a default, that string is empty and GetBrushColorFromString turns it into
        /// Brushes.White.
        /// </summary>
        public static System.Windows.Media.Brush GetHubConfigurationBrushColorPropertyValue(string propertyName)
        {
            var coreConfigurationManager = HubCoreRuntimeContext.Instance.ConfigurationManager;

            var keyValuePair = coreConfigurationManager.GetCoreProperty(propertyName);

            if (string.IsNullOrEmpty(keyValuePair?.Value) || string.IsNullOrWhiteSpace(keyValuePair.Value)
                || !BackgroundColorHexRegex.IsMatch(keyValuePair.Value.Trim().ToLower()))
            {
                return GetBrushColorFromString(GetDefaultHubBrushColorPropertyValue(propertyName));
            }

            return GetBrushColorFromString(keyValuePair.Value.Trim());
        }

        /// <summary>
        /// Parses a hub core property as a long, with optional inclusive bounds. A missing,
        /// unparsable or out-of-range value returns the per-name default. For example, PinSize
        /// stored as '500' with max 200 returns 48, while '200' is kept.
        /// </summary>
        public static long GetHubConfigurationLongPropertyValue(string propertyName, long? min = null, long? max = null)
        {
            var coreConfigurationManager = HubCoreRuntimeContext.Instance.ConfigurationManager;

            var keyValuePair = coreConfigurationManager.GetCoreProperty(propertyName);

            if (keyValuePair == null
                || !long.TryParse(keyValuePair.Value, out long _value)
                || (min != null && _value < min)
                || (max != null && _value > max))
            {
                return GetDefaultLongPropertyValue(propertyName);
            }

            return _value;
        }

        /// <summary>
        /// Applies the same parse and inclusive-bound rules as the hub variant, but reads from the
        /// client runtime context and uses the same long default table.
        /// </summary>
        public static long GetClientConfigurationLongPropertyValue(string propertyName, long? min = null, long? max = null)
        {
            var coreConfigurationManager = ClientCoreRuntimeContext.Instance.ConfigurationManager;

            var keyValuePair = coreConfigurationManager.GetCoreProperty(propertyName);

            if (keyValuePair == null
                || !long.TryParse(keyValuePair.Value, out long _value)
                || (min != null && _value < min)
                || (max != null && _value > max))
            {
                return GetDefaultLongPropertyValue(propertyName);
            }

            return _value;
        }

        /// <summary>
        /// Reads through the hub singleton. A null result, a null Property, or text other than
        /// 'true'/'false' falls back to GetDefaultBooleanPropertyValue, which keys only on
        /// propertyName and ignores moduleId.
        /// </summary>
        public static bool GetModuleConfigurationBooleanPropertyValue(Guid moduleId, string propertyName)
        {
            var value = HubCoreRuntimeContext.Instance.ConfigurationManager.GetModuleProperty(moduleId, propertyName);

            if (value?.Property == null
                || !bool.TryParse(value.Property.Value, out var _value))
            {
                return GetDefaultBooleanPropertyValue(propertyName);
            }

            return _value;
        }

        /// <summary>
        /// Takes an explicit module context instead of the hub singleton; the fallback rules are
        /// the same.
        /// </summary>
        public static bool GetModuleConfigurationBooleanPropertyValue(IHubModuleRuntimeContext context, Guid moduleId, string propertyName)
        {
            var value = context.ConfigurationManager.GetModuleProperty(moduleId, propertyName);

            if (value?.Property == null
                || !bool.TryParse(value.Property.Value, out var _value))
            {
                return GetDefaultBooleanPropertyValue(propertyName);
            }

            return _value;
        }

        /// <summary>
        /// A null result, or a result whose Property is null, falls back to the default value.
        /// </summary>
        public static long GetModuleConfigurationLongPropertyValue(IHubModuleRuntimeContext context, Guid moduleId, string propertyName, long? min = null, long? max = null)
        {
            var value = context.ConfigurationManager.GetModuleProperty(moduleId, propertyName);

            if (value?.Property == null
                || !long.TryParse(value.Property.Value, out long _value)
                || (min != null && _value < min)
                || (max != null && _value > max))
            {
                return GetDefaultLongPropertyValue(propertyName);
            }

            return _value;
        }

        /// <summary>
        /// Hub-singleton counterpart of the context overload above, with the same null, parse and
        /// inclusive-bound checks.
        /// </summary>
        public static long GetModuleConfigurationLongPropertyValue(Guid moduleId, string propertyName, long? min = null, long? max = null)
        {
            var value = HubCoreRuntimeContext.Instance.ConfigurationManager.GetModuleProperty(moduleId, propertyName);

            if (value?.Property == null
                || !long.TryParse(value.Property.Value, out long _value)
                || (min != null && _value < min)
                || (max != null && _value > max))
            {
                return GetDefaultLongPropertyValue(propertyName);
            }

            return _value;
        }

        /// <summary>
        /// Returns defaultValue when the client context is absent, when the property is missing, or
        /// when Convert.ChangeType throws. A throw is logged, not rethrown. For example, '42' with
        /// T=int gives 42, while 'abc' logs a FormatException and returns defaultValue.
        /// </summary>
        public static T GetValueFromClientCorePropertyInContext<T>(string key, T defaultValue = default(T))
        {
            // This check comes before the try block because the catch below uses the same
            // singleton for logging.
            if (ClientCoreRuntimeContext.Instance == null)
            {
                return defaultValue;
            }
            try
            {
                var value = ClientCoreRuntimeContext.Instance.ConfigurationManager.GetCoreProperty(key);
                if (value != null)
                {
                    return (T)Convert.ChangeType(value.Value, typeof(T));
                }
            }
            catch(Exception ex)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(logSource, $"There was an error casting the configuration value.",
                        ex);
            }
            return defaultValue;

        }

        /// <summary>
        /// The returned pair always carries the key. Its Value is the stored value after a round
        /// trip through T, or defaultValue.ToString() otherwise. A null defaultValue gives a null
        /// Value when no stored value is used.
        /// </summary>
        public static KeyValuePair GetClientCorePropertyInContext<T>(string key, T defaultValue = default(T))
        {
            var result = new KeyValuePair() { Key = key, Value = defaultValue?.ToString() };
            if (ClientCoreRuntimeContext.Instance == null)
            {
                return result;
            }
            try
            {
                var value = ClientCoreRuntimeContext.Instance.ConfigurationManager.GetCoreProperty(key);
                if (value != null)
                {
                    // Converting to T and back to text normalizes the stored form, so '007' with
                    // T=int becomes '7'. If the conversion throws, result keeps the default text
                    // set above.
                    result.Value = Convert.ChangeType(value.Value, typeof(T)).ToString();
                }
            }
            catch (Exception ex)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(logSource, $"There was an error casting the configuration value.",
                        ex);
            }
            return result;
        }

        /// <summary>
        /// Default table for the hub and module boolean getters. Any name not listed, including a
        /// misspelled one, defaults to false.
        /// </summary>
        private static bool GetDefaultBooleanPropertyValue(string propertyName)
        {
            switch (propertyName)
            {
                case "IsPinVisible":
                    return true;
                case "IsBackgroundClockVisible":
                    return true;
                case "IsPinChangedDuringMeeting":
                    return true;
                case "IsRemoteViewDisabled":
                    return false;
                case "IsBackgroundImageStretched":
                    return true;
                case "IsKeyboardLocked":
                    return true;
                case "IsBackgroundVisible":
                    return true;
                case "IsAudioVideoStreamingSupported":
                    return true;
                case "IsHubPresenter":
                    return false;
                case "IsQuickAccessVisible":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns null when no manager is given. A null, empty or whitespace value returns the
        /// per-name default. PinColor must also pass the hex regex after trimming and lowercasing.
        /// A valid value is returned as stored, untrimmed, so ' #abcdef' keeps its leading space.
        /// </summary>
        private static string GetConfigurationStringPropertyValue(
            string propertyName,
            Configuration.ICoreConfigurationManager configurationManager)
        {
            if (configurationManager != null)
            {
                var keyValuePair = configurationManager.GetCoreProperty(propertyName);

                if (string.IsNullOrWhiteSpace(keyValuePair?.Value)
                    || (propertyName.Equals("PinColor")
                    && !BackgroundColorHexRegex.IsMatch(keyValuePair.Value.Trim().ToLower())))
                {
                    return GetDefaultStringPropertyValue(propertyName);
                }

                return keyValuePair.Value;
            }

            return null;
        }

        /// <summary>
        /// String defaults. The {n} and {pin} placeholders in BackgroundInstructions are returned
        /// unexpanded, and names not listed get an empty string.
        /// </summary>
        private static string GetDefaultStringPropertyValue(string propertyName)
        {
            switch (propertyName)
            {
                case "BackgroundInstructions":
                    return "1. Install Intel Alrovel® app{n}2. Enter PIN {pin}{n}3. Click Present";
                case "BackgroundInstructionsFont":
                    return "";
                case "BackgroundInstructionsTitle":
                    return "Welcome";
                case "BackgroundImageUrl":
                    return "";
                case "AvailableDisplays":
                    return "";
                case "PinColor":
                    return "#FFFFFF";
                case "PasswordToCloseApp":
                    return "";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Only three color names have defaults. Any other name yields an empty string, which
        /// GetBrushColorFromString turns into white.
        /// </summary>
        private static string GetDefaultHubBrushColorPropertyValue(string propertyName)
        {
            switch (propertyName)
            {
                case "PinColor":
                    return "#FFFFFF";
                case "BackgroundInstructionsColor":
                    return "#FFFFFF";
                case "BackgroundColor":
                    return "#0071C5";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Default table shared by every long getter, hub, client and module alike. Several entries
        /// and the fallback are zero, so a zero result cannot be told apart from an unknown name.
        /// </summary>
        private static long GetDefaultLongPropertyValue(string propertyName)
        {
            switch (propertyName)
            {
                case "PinTransparency":
                    return 100;
                case "PinSize":
                    return 48;
                case "ToastMessageMaxVisibilityTime":
                    return 3;
                case "ModerationMode":
                    return 0;
                case "ListenPort":
                    return 0;
                case "TileSize":
                    return 128;
                case "TileCompression":
                    return 85;
                case "MessageQueueCapacity":
                    return 16;
                case "MessageQueueRatio":
                    return 4;
                case "MessageMaxSize":
                    return 65535;
                case "PeerToPeerListenPort":
                    return 0;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Separate default table used only by GetClientConfigurationBoolPropertyValue. Because it
        /// differs from GetDefaultBooleanPropertyValue, a name such as IsPinVisible defaults to
        /// false on this path.
        /// </summary>
        private static bool GetDefaultBoolPropertyValue(string propertyName)
        {
            switch (propertyName)
            {
                case "IsPinChangedDuringPeerToPeer":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// A minimized window first goes through ShowWindow and is then passed to
        /// SetForegroundWindow. A window that is not minimized skips the ShowWindow call.
        /// </summary>
        public static void SetActiveWindow(IntPtr windowHandle)
        {
            if (IsIconic(windowHandle))
            {
                ShowWindow(windowHandle, 9);
            }
            SetForegroundWindow(windowHandle);
        }

        /// <summary>
        /// Lowercases only to test the regex, then uppercases before BrushConverter parses the
        /// text. Input that fails the test, including the empty default for unknown names, gives
        /// Brushes.White instead of a parse attempt.
        /// </summary>
        private static System.Windows.Media.Brush GetBrushColorFromString(string str)
        {
            if (string.IsNullOrWhiteSpace(str) || !BackgroundColorHexRegex.IsMatch(str.Trim().ToLower()))
            {
                return System.Windows.Media.Brushes.White;
            }

            return new System.Windows.Media.BrushConverter().ConvertFromString(str.Trim().ToUpper()) as System.Windows.Media.SolidColorBrush;
        }

        /// <summary>
        /// Client-side boolean getter. Missing or unparsable values fall back to
        /// GetDefaultBoolPropertyValue, not to the hub boolean table.
        /// </summary>
        public static bool GetClientConfigurationBoolPropertyValue(string propertyName)
        {
            var coreConfigurationManager = ClientCoreRuntimeContext.Instance.ConfigurationManager;

            var keyValuePair = coreConfigurationManager.GetCoreProperty(propertyName);

            if (keyValuePair == null || !bool.TryParse(keyValuePair.Value, out var _value))
            {
                return GetDefaultBoolPropertyValue(propertyName);
            }

            return _value;
        }
    }
}
