/*
 * Keeps the set of credential modules and turns a raw credential into the form a chosen module
 * produces, selected by module ID. The collection starts with only a built-in pass-through module.
 * LoadModules runs either directly or on a new thread from OnModulesUpdated. It first asks the
 * runtime context's credential module manager which modules exist, and only if there are any does
 * it replace the whole collection with the modules it loads. Translate searches that collection
 * and falls back to the pass-through module on a miss or an error. OnModuleCrashed drops a module,
 * so later lookups for its ID take the fallback. The public methods log exceptions instead of
 * throwing them.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Module.Credentials;
using Intel.Alrovel.Windows.Core.Context.Hub;
using Intel.Alrovel.Windows.Core.Module.Common;

namespace Intel.Alrovel.Windows.Core.Credentials
{
    // ReSharper disable once InconsistentNaming
    public class CredentialsManager : ICredentialsManager
    {
        #region Private Properties

        /// <summary>
        /// Set after the first LoadModules attempt, whether or not any module was found. Once it is
        /// true, later LoadModules calls in this class only log a warning.
        /// </summary>
        private bool _credentialsLoaded;

        private Collection<CredentialsModuleBase> CredentialsModules { get; set; }

        private Collection<ModuleStartupInfo> CredentialsAssemblies { get; set; }

        /// <summary>
        /// Held apart from CredentialsModules because LoadCredentialModules replaces that
        /// collection, and the new collection may not contain this module. Translate still uses
        /// this module as its fallback.
        /// </summary>
        private CredentialsModuleBase DefaultCredentialModule { get; }

        #endregion

        #region Constructor
        public CredentialsManager()
        {
            CredentialsAssemblies = new Collection<ModuleStartupInfo>();
            CredentialsModules = new Collection<CredentialsModuleBase>();
            _credentialsLoaded = false;

            DefaultCredentialModule = new DefaultCredentialsModule();
            CredentialsModules.Add(DefaultCredentialModule);
        }
        #endregion

        #region Public Methods
        // ReSharper disable once UnusedMember.Global
        public void OnModulesUpdated(object sender, EventArgs args)
        {
            try
            {
                // Each call starts its own thread, so the caller returns before loading finishes.
                // If modules are already loaded, the thread only logs the warning in LoadModules.
                Thread credentialsLoaderThread = ThreadManager.Instance.CreateThread(StartLoadingProcess, GetType().Name + "LoadCredentialModules");
                credentialsLoaderThread.Start();
            }
            catch (Exception ex)
            {
                HubCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, "At OnModulesUpdated", ex);
            }
        }

        public void LoadModules()
        {
            try
            {
                if (_credentialsLoaded)
                {
                    HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Warn, GetType().Name, "The credentials modules are already loaded. Perform an Unload to be able to use LoadModules again.");
                    return;
                }

                // The load step runs only when the read step found at least one module. An empty
                // or failed read keeps the current collection, including the default module.
                if (ReadCredentialModules())
                {
                    LoadCredentialModules();
                }

                _credentialsLoaded = true;
            }
            catch (Exception ex)
            {
                HubCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, "At LoadModules", ex);
            }
        }

        public string Translate(string credential, Guid credentialsModuleId)
        {
            try
            {
                // Matches on ModuleInfo.Id. If several modules share an ID, the first one in the
                // collection wins.
                CredentialsModuleBase cred = CredentialsModules.FirstOrDefault(x => x.ModuleInfo.Id == credentialsModuleId);

                if (cred != null)
                {
                    return cred.Translate(credential);
                }

                HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Error, GetType().Name, $"Credential Module with id {credentialsModuleId} not found. No translation.");
            }
            catch (Exception ex)
            {
                HubCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, "At OnModulesUpdated", ex);
            }

            // Reached when no module matches and on any exception from the lookup or from the
            // module's own Translate. The default module returns the credential unchanged.
            return DefaultCredentialModule.Translate(credential);
        }

        public void OnModuleCrashed(object sender, Guid moduleId)
        {
            try
            {
                CredentialsModuleBase cred = CredentialsModules.FirstOrDefault(x => x.ModuleInfo.Id == moduleId);

                // After removal, Translate with this ID falls back to the default module. An
                // unknown ID removes nothing, but the warning is still logged.
                if (cred != null) CredentialsModules.Remove(cred);

                HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Warn, GetType().Name, $"At OnModuleCrashed, a CredentialModule crashed. CrashedModuleId: {moduleId}");
            }
            catch (Exception ex)
            {
                HubCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, $"At OnModuleCrashed, CrashedModuleId: {moduleId}", ex);
            }
        }

        #endregion

        #region Private Methods

        private void StartLoadingProcess()
        {
            try
            {
                LoadModules();
            }
            catch (Exception ex)
            {
                HubCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, "At StartLoadingProcess", ex);
            }
        }

        private void LoadCredentialModules()
        {
            try
            {
                // Replaces the collection as a whole. If the manager throws, the previous
                // collection stays in place.
                CredentialsModules = HubCoreRuntimeContext.Instance.CredentialModuleManager.LoadModules();
            }
            catch (Exception ex)
            {
                HubCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, "At LoadCredentialModules", ex);
            }
        }

        private bool ReadCredentialModules()
        {
            try
            {
                // A null result is treated as an empty list, so the Count check cannot throw and
                // the method returns false.
                CredentialsAssemblies = HubCoreRuntimeContext.Instance.CredentialModuleManager.ReadModules() ?? new Collection<ModuleStartupInfo>();

                if (CredentialsAssemblies.Count > 0)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                HubCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, "At ReadCredentialModules", ex);
            }

            return false;
        }
        #endregion
    }
}
