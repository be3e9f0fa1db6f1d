/*
 * BackgroundManager picks and runs one background module at a time. It tries custom modules from
 * the module manager in list order and falls back to the injected default module. LoadBackground
 * refreshes the properties derived from configuration, reads the custom module list, and loads
 * either the entry at the current index or the default. It then replays a stored PIN and any
 * activation that was requested while no module was set. A failed load, activation or
 * inactivation, or a crash report, goes to RestoreCurrentBackground, which moves on to the next
 * custom entry and ends on the default module. Most members read or update the shared
 * CurrentBackgroundModule, _indexCurrentAssembly and CoreBackgroundProperties state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.Common.Display.Hub;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Module.Background;
using Intel.Alrovel.Common.Module.Common;
using Intel.Alrovel.Utilities.Helper;
using Intel.Alrovel.Windows.Core.Configuration.Hub;
using Intel.Alrovel.Windows.Core.Context.Hub;
using Intel.Alrovel.Windows.Core.Module.Common;
using Intel.Alrovel.Windows.Core.Ui;
using LogLevel = Intel.Alrovel.Common.Logging.LogLevel;

namespace Intel.Alrovel.Windows.Core.Display.Hub.Background
{
    // ReSharper disable once InconsistentNaming
    public class BackgroundManager : IBackgroundManager
    {
        #region Readonly Properties

        /// <summary>
        /// Reads the list of custom module startup entries, loads one entry into a module, and
        /// unloads a module by its id.
        /// </summary>
        private readonly IModuleManager _backgroundModuleManager;
        private readonly ILoggingManager _loggingManager;
        private readonly IHubCoreConfigurationManager _configurationManager;
        private readonly ICoreLookAndFeelManager _lafManager;
        private readonly IThreadHelper _threadHelper;

        #endregion

        #region Private Properties

        /// <summary>
        /// Guards LoadBackground and UnloadBackground against repeating. It is set after a load
        /// attempt even when the attempt fell back to the default module.
        /// </summary>
        private bool _backgroundLoaded;
        /// <summary>
        /// Last PIN pair seen, kept so that a module loaded later still receives it from
        /// LoadBackground.
        /// </summary>
        private KeyValuePair _pinNumber;
        /// <summary>
        /// Set when ActivateBackground found no current module. LoadBackground consumes it once,
        /// after loading finishes.
        /// </summary>
        private bool _tryActivateCurrentBackground;

        #endregion

        public IHubCoreRuntimeContext RuntimeContext { get; }

        public IBackgroundModuleBase DefaultBackgroundModule { get; }

        public IBackgroundModuleBase CurrentBackgroundModule { get; private set; }

        public Dictionary<CoreBackgroundProperties, string> CoreBackgroundProperties { get; }

        public Collection<ModuleStartupInfo> CustomBackgroundAssemblies { get; private set; }

        /// <summary>
        /// Position in CustomBackgroundAssemblies of the custom module being tried. It is -1 until
        /// a non-empty list is read, and RestoreCurrentBackground advances it past each failure.
        /// Neither a reread nor UnloadBackground resets it, so once every entry has failed it stays
        /// at or past the count and later loads fall straight through to the default.
        /// </summary>
        private int _indexCurrentAssembly = -1;

        /// <summary>
        /// Captured once so LoadDefaultBackground can check, by exact runtime type, that the
        /// current module is the default one.
        /// </summary>
        private readonly Type _defaultBackgroundModuleType;

        #region Constructors and Destructors

        public BackgroundManager(IHubCoreRuntimeContext runtimeContext, IBackgroundModuleBase defaultBackgroundModule, IModuleManager backgroundModuleManager, ILoggingManager loggingManager,
            IHubCoreConfigurationManager configurationManager, ICoreLookAndFeelManager lafManager, IThreadHelper threadHelper)
        {
            RuntimeContext = runtimeContext ?? throw new ArgumentNullException(nameof(runtimeContext));
            DefaultBackgroundModule = defaultBackgroundModule ?? throw new ArgumentNullException(nameof(defaultBackgroundModule));
            // Starting with the default as current gives property updates and inactivation calls a
            // target before any load has run.
            CurrentBackgroundModule = DefaultBackgroundModule;
            CoreBackgroundProperties = new Dictionary<CoreBackgroundProperties, string>();
            CustomBackgroundAssemblies = new Collection<ModuleStartupInfo>();

            _backgroundModuleManager = backgroundModuleManager ?? throw new ArgumentNullException(nameof(backgroundModuleManager));
            _loggingManager = loggingManager ?? throw new ArgumentNullException(nameof(loggingManager));
            _configurationManager = configurationManager ?? throw new ArgumentNullException(nameof(configurationManager));
            _lafManager = lafManager ?? throw new ArgumentNullException(nameof(lafManager));
            _threadHelper = threadHelper ?? throw new ArgumentNullException(nameof(threadHelper));

            _defaultBackgroundModuleType = DefaultBackgroundModule.GetType();

            // Each server configuration update recomputes only the occupancy entries, not the
            // properties read from configuration, and pushes the whole dictionary to the current
            // module.
            RuntimeContext.ServerConfigurationUpdated += RuntimeContextOnServerConfigurationUpdated;
        }

        #endregion

        #region Event Handlers

        private void RuntimeContextOnServerConfigurationUpdated(object sender, EventArgs e)
        {
            AddOccupancyProperties();

            CurrentBackgroundModule.OnCoreBackgroundPropertiesUpdated(CoreBackgroundProperties);
        }

        #endregion

        #region Public Functions - IBackgroundManager Members

        public void LoadBackground()
        {
            try
            {
                // A second load without an unload in between is refused, which also makes
                // module-update notifications a no-op while a background is loaded.
                if (_backgroundLoaded)
                {
                    _loggingManager.LogMessage(LogLevel.Warn, GetType().Name, "A background is already loaded. Unload to load again.");
                    return;
                }

                LoadCoreBackgroundProperties();
                ReadCustomBackgrounds();

                if (CustomBackgroundAssemblies.Count > 0)
                {
                    // Clearing the current module matters in two ways. ActivateBackground defers
                    // activation while loading, and if the first custom load fails,
                    // RestoreCurrentBackground does not mistake the still-set default for the
                    // failed module and stop with a fatal log.
                    CurrentBackgroundModule = null;
                    LoadNextCustomBackground();
                }
                else
                {
                    LoadDefaultBackground();
                }

                _backgroundLoaded = true;

                // Hands the last known PIN to whichever module ended up current.
                if (_pinNumber != null)
                {
                    OnConnectionModulePropertyUpdated(this, _pinNumber);
                }

                // Activation requested while CurrentBackgroundModule was null happens here, and
                // only once.
                if (!_tryActivateCurrentBackground)
                    return;

                _tryActivateCurrentBackground = false;
                ActivateBackground();
            }
            catch (Exception ex)
            {
                _loggingManager.LogException(GetType().Name, "Exception on BackgroundManager::LoadBackground", ex);
            }
        }

        public void UnloadBackground()
        {
            try
            {
                if (!_backgroundLoaded)
                {
                    _loggingManager.LogMessage(LogLevel.Warn, GetType().Name, "No background is loaded. Unable to do.");
                    return;
                }
                // The default module is only told to unload itself. A custom module is unloaded
                // through the manager by id, and the default becomes current again without its
                // Load being called.
                if (CurrentBackgroundModule is DefaultBackgroundModule)
                {
                    CurrentBackgroundModule.Unload();
                }
                else
                {
                    UnloadCurrentCustomBackground();
                    CurrentBackgroundModule = DefaultBackgroundModule;
                }

                _backgroundLoaded = false;
            }
            catch (Exception ex)
            {
                _loggingManager.LogException(GetType().Name, "Exception on BackgroundManager::UnloadBackground", ex);
            }
        }

        public void ActivateBackground()
        {
            try
            {
                // The module is null only while a custom load is in progress. The request is
                // stored, and LoadBackground activates the module after loading.
                if (CurrentBackgroundModule == null)
                {
                    _tryActivateCurrentBackground = true;
                    _loggingManager.LogMessage(LogLevel.Debug, GetType().Name, "Message on BackgroundManager::ActivateBackground, CurrentBackgroundModule is null. Setting _tryActivateCurrentBackground to true.");
                    return;
                }

                CurrentBackgroundModule.BackgroundActive();
            }
            catch (Exception ex)
            {
                _loggingManager.LogException(GetType().Name, "Exception on BackgroundManager::ActivateBackground", ex);
                // A failing activation is treated as a module failure, so the next custom module
                // or the default is loaded. The replacement is not activated here.
                RestoreCurrentBackground();
            }
        }

        public void InactivateBackground()
        {
            try
            {
                CurrentBackgroundModule.BackgroundInactive();
            }
            catch (Exception ex)
            {
                _loggingManager.LogException(GetType().Name, "Exception on BackgroundManager::InactivateBackground", ex);
                RestoreCurrentBackground();
            }
        }

        public void OnConnectionModulePropertyUpdated(object sender, KeyValuePair keyValuePair)
        {
            try
            {
                // Only the PIN key is handled, compared case-insensitively; every other key is
                // ignored.
                if (keyValuePair.Key.Equals("PIN", StringComparison.OrdinalIgnoreCase))
                {
                    _pinNumber = keyValuePair;
                    // The null check covers the loading window. The stored value is replayed by
                    // LoadBackground once a module is set.
                    CurrentBackgroundModule?.OnCoreBackgroundInstructionsPinUpdated(keyValuePair);
                }
            }
            catch (Exception ex)
            {
                _loggingManager.LogException(GetType().Name, "Exception on BackgroundManager::OnConnectionModulePropertyUpdated.", ex);
            }
        }

        public void OnConfigurationLoaded(object sender, EventArgs eventArgs)
        {
            try
            {
                // Rereads every configured property before pushing the full dictionary to the
                // current module.
                LoadCoreBackgroundProperties();

                CurrentBackgroundModule.OnCoreBackgroundPropertiesUpdated(CoreBackgroundProperties);

                // Runs without waiting for the result and pauses 300 ms through the thread helper
                // before reading BackgroundColor. Because nothing observes the task, its
                // exceptions are caught and logged inside it.
                _ = System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        _threadHelper.Sleep(300);
                        NotifyPluginsAboutNewBackgroundColor();
                    }
                    catch (Exception ex)
                    {
                        _loggingManager.LogException(GetType().Name, "Exception on BackgroundManager::OnConfigurationLoaded, NotifyPluginsAboutNewBackgroundColor", ex);
                    }
                });

            }
            catch (Exception ex)
            {
                _loggingManager.LogException(GetType().Name, "Exception on BackgroundManager::OnConfigurationLoaded", ex);
            }
        }

        public void OnModuleCrashed(object sender, Guid moduleId)
        {
            try
            {
                // A crash reported while the default module is current is only logged.
                if (CurrentBackgroundModule is DefaultBackgroundModule)
                {
                    _loggingManager.LogMessage(LogLevel.Warn, GetType().Name, $"At OnModuleCrashed, a BackgroundModule crashed, yet the " +
                        $"CurrentBackgroundModule running is the default one, not a custom one. No action will be taken. CrashedModuleId: {moduleId}");
                }
                else
                {
                    _loggingManager.LogMessage(LogLevel.Warn, GetType().Name, $"At OnModuleCrashed, a BackgroundModule crashed. A new BackgroundModule (default or custom) " +
                        $"will be loaded. CrashedModuleId: {moduleId}");
                    // The crashed id is not compared with the current module's id; any crash
                    // report while a custom module is current moves on to the next module.
                    RestoreCurrentBackground();
                }
            }
            catch (Exception ex)
            {
                _loggingManager.LogException(GetType().Name, $"At OnModuleCrashed, CrashedModuleId: {moduleId}", ex);
            }
        }

        public void OnModulesUpdated(object sender, EventArgs args)
        {
            try
            {
                // Loading runs on its own thread, so LoadBackground may run alongside calls from
                // the caller's thread.
                Thread backgroundLoaderThread = ThreadManager.Instance.CreateThread(StartLoadingProcess, GetType().Name + "LoadBackground");
                backgroundLoaderThread.Start();
            }
            catch (Exception ex)
            {
                _loggingManager.LogException(GetType().Name, "At OnModulesUpdated", ex);
            }
        }

        public void OnPartialBackgroundActive(object sender, PhysicalDisplay physicalDisplay)
        {
            try
            {
                // The thrown exception is caught and logged below, so callers never see it.
                if (physicalDisplay == null)
                    throw new ArgumentNullException(nameof(physicalDisplay));

                CurrentBackgroundModule.OnPartialBackgroundActive(physicalDisplay);
            }
            catch (Exception ex)
            {
                _loggingManager.LogException(GetType().Name, "At OnPartialBackgroundActive", ex);
            }
        }

        public void OnPartialBackgroundInactive(object sender, PhysicalDisplay physicalDisplay)
        {
            try
            {
                if (physicalDisplay == null)
                    throw new ArgumentNullException(nameof(physicalDisplay));

                CurrentBackgroundModule.OnPartialBackgroundInactive(physicalDisplay);
            }
            catch (Exception ex)
            {
                _loggingManager.LogException(GetType().Name, "At OnPartialBackgroundInactive", ex);
            }
        }

        #endregion

        #region Private Functions

        private void StartLoadingProcess()
        {
            try
            {
                LoadBackground();
            }
            catch (Exception ex)
            {
                _loggingManager.LogException(GetType().Name, "At StartLoadingProcess", ex);
            }
        }

        private void ReadCustomBackgrounds()
        {
            try
            {
                // A null result becomes an empty list, so the Count checks that follow never see
                // null. If ReadModules throws, the previous list is kept.
                CustomBackgroundAssemblies = _backgroundModuleManager.ReadModules() ?? new Collection<ModuleStartupInfo>();

                if (CustomBackgroundAssemblies.Count > 0)
                {
                    // Moves from -1 to the first entry. A later reread keeps the current position
                    // and does not reset it.
                    _indexCurrentAssembly = Math.Max(_indexCurrentAssembly, 0);
                }

            }
            catch (Exception ex)
            {
                _loggingManager.LogException(GetType().Name, "At ReadCustomBackgrounds", ex);
            }
        }

        private void UnloadCurrentCustomBackground()
        {
            try
            {
                // Unloads only a custom module that is actually current. The default module is
                // never passed to UnloadModule, and a null current module, as during a failed
                // first load, is skipped.
                if (CustomBackgroundAssemblies.Count > 0 && CurrentBackgroundModule != null &&
                    !(CurrentBackgroundModule is DefaultBackgroundModule) && _indexCurrentAssembly >= 0)
                {
                    _backgroundModuleManager.UnloadModule(CurrentBackgroundModule.ModuleInfo.Id);
                }
            }
            catch (Exception ex)
            {
                _loggingManager.LogException(GetType().Name, "Exception at UnloadCurrentCustomBackground", ex);
            }
        }

        private void LoadNextCustomBackground()
        {
            try
            {
                _loggingManager.LogMessage(LogLevel.Info, GetType().Name, "Loading a new Custom Background Module.");

                // Example: with two entries and index 2, this throws. The catch then calls
                // RestoreCurrentBackground, which advances the index to 3 and falls back to the
                // default.
                if (_indexCurrentAssembly >= CustomBackgroundAssemblies.Count)
                    throw new ArgumentOutOfRangeException(nameof(_indexCurrentAssembly), $"CurrentAssembly index {_indexCurrentAssembly} is greater " +
                                                                                         $"than the CustomBackgroundAssemblies list count: {CustomBackgroundAssemblies.Count}. Start RestoreCurrentBackground process...");

                // A null result counts as a failed load and goes through the same restore path.
                ModuleBase backgroundModule = _backgroundModuleManager.LoadModule(CustomBackgroundAssemblies[_indexCurrentAssembly]) ??
                                                     throw new Exception("Unable to Load Background Module. Start RestoreCurrentBackground process...");

                // A module that is not a BackgroundModuleBase throws InvalidCastException here,
                // which is also handled by moving on to the next module.
                CurrentBackgroundModule = (BackgroundModuleBase)backgroundModule;

                CurrentBackgroundModule.OnCoreBackgroundPropertiesUpdated(CoreBackgroundProperties);

                _loggingManager.LogMessage(LogLevel.Info, GetType().Name, $"Successfully loaded a new Custom Background Module: {backgroundModule.ModuleInfo?.Name}.");
            }
            catch (Exception ex)
            {
                _loggingManager.LogException(GetType().Name, "Exception at LoadNextCustomBackground", ex);
                RestoreCurrentBackground();
            }
        }

        private void LoadDefaultBackground()
        {
            try
            {
                // Compares exact runtime types, so this load is valid only when the current module
                // is the injected default instance's type.
                if (_defaultBackgroundModuleType != CurrentBackgroundModule.GetType())
                {
                    throw new Exception("To load Default Background Module, CurrentBackgroundModule has to be set to DefaultBackgroundModule. Invalid flow.");
                }

                CurrentBackgroundModule.Load();
                CurrentBackgroundModule.OnCoreBackgroundPropertiesUpdated(CoreBackgroundProperties);
                _loggingManager.LogMessage(LogLevel.Info, GetType().Name, "Successfully loaded the Default Background Module.");
            }
            catch (Exception ex)
            {
                _loggingManager.LogException(GetType().Name, "Exception on BackgroundManager::LoadDefaultBackground", ex);
                RestoreCurrentBackground();
            }
        }

        private void RestoreCurrentBackground()
        {
            try
            {
                _loggingManager.LogMessage(LogLevel.Info, GetType().Name, "Restoring a new Background Module.");

                // A failing default leaves nothing to fall back to, so it stays current and only a
                // fatal message is logged.
                if (CurrentBackgroundModule is DefaultBackgroundModule)
                {
                    _loggingManager.LogMessage(LogLevel.Fatal, GetType().Name, "At RestoreCurrentBackground, Default Background Module failed, there are no other Background Modules to restore. Fatal condition.");
                    return;
                }

                // Example: with three entries, a failure at index 0 unloads that module and loads
                // entry 1. If entry 2 later fails, the index becomes 3, which is past the count,
                // so the default loads. LoadNextCustomBackground calls back into this method on
                // failure, so failures chain until one module loads or the default is reached.
                if (_indexCurrentAssembly >= 0)
                {
                    UnloadCurrentCustomBackground();
                    _indexCurrentAssembly++;
                }

                // An index of -1 means no custom list was ever read, so the default is used.
                if (_indexCurrentAssembly >= 0 && _indexCurrentAssembly < CustomBackgroundAssemblies.Count)
                {
                    LoadNextCustomBackground();
                }
                else
                {
                    CurrentBackgroundModule = DefaultBackgroundModule;
                    LoadDefaultBackground();
                }
            }
            catch (Exception ex)
            {
                _loggingManager.LogException(GetType().Name, "Exception at RestoreCurrentBackground", ex);
            }
        }

        private void LoadCoreBackgroundProperties()
        {
            // Before configuration is loaded, the dictionary and the occupancy entries are left as
            // they are.
            if (!_configurationManager.IsConfigurationLoaded)
            {
                return;
            }

            // Each enum member's name is used as the configuration key.
            foreach (Common.Display.Hub.CoreBackgroundProperties corePropertyName in
                Enum.GetValues(typeof(Common.Display.Hub.CoreBackgroundProperties)))
            {
                KeyValuePair keyValuePair = _configurationManager.GetCoreProperty(corePropertyName.ToString());

                // A missing key keeps any value stored earlier rather than removing it.
                if (keyValuePair == null)
                {
                    continue;
                }

                CoreBackgroundProperties[corePropertyName] = keyValuePair.Value;
            }

            AddOccupancyProperties();
        }

        private void AddOccupancyProperties()
        {
            // The percentage entry is always written, even when RoomCapacity cannot be parsed.
            CoreBackgroundProperties[Common.Display.Hub.CoreBackgroundProperties.RoomCapacityAllowedPercentage] = RuntimeContext.RoomCapacityAllowedPercentage.ToString();
            
            CoreBackgroundProperties.TryGetValue(Common.Display.Hub.CoreBackgroundProperties.RoomCapacity, out string roomCapacity);
            // A missing or non-numeric RoomCapacity returns here, leaving any earlier
            // RoomCapacityAllowed value unchanged.
            if (!int.TryParse(roomCapacity, out int maximumRoomSize))
            {
                return;
            }

            // Rounds up. For example, a capacity of 25 at 50 percent gives 12.5, which becomes 13.
            var allowedRoomSize = (int)Math.Ceiling(maximumRoomSize * (double)RuntimeContext.RoomCapacityAllowedPercentage / 100);
            CoreBackgroundProperties[Common.Display.Hub.CoreBackgroundProperties.RoomCapacityAllowed] = allowedRoomSize.ToString();
        }

        private void NotifyPluginsAboutNewBackgroundColor()
        {
            // The color is read directly from configuration rather than from
            // CoreBackgroundProperties. A missing value means plugins are not notified.
            KeyValuePair updatedValue = _configurationManager.GetCoreProperty("BackgroundColor");
            if (updatedValue == null)
            {
                return;
            }

            _lafManager.UpdateUxProperty(updatedValue);
        }
        #endregion
    }
}
