/*
 * Loads this client's feature modules, and hosts HTML plugin modules in browser controls. The
 * module list comes from configuration when OTA updates are enabled, otherwise from a local JSON
 * file; the base manager then loads the assemblies, and each module is told the session state and,
 * once connected, that the connection is ready. Each HTML plugin gets a button icon and a
 * WebBrowser, both allocated through the display manager. Incoming messages and user and session
 * events are forwarded to the page by calling named JavaScript functions. HtmlModules,
 * HtmlClientDisplayViews and FeatureModuleBases are shared across threads: writers lock the
 * collection itself, and readers iterate snapshots taken with CloneCollectionWithLock or
 * CloneListWithLock. Loading starts once from OnModulesUpdated, and connection-ready notifications
 * depend on the modules state reaching Loaded.
 */
using Intel.Alrovel.Utilities.Extension;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Context.Client;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Display.Client;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Module.Common;
using Intel.Alrovel.Common.Module.Feature;
using Intel.Alrovel.Common.Module.Feature.Client;
using Intel.Alrovel.Common.Notification;
using Intel.Alrovel.Common.Utils;
using Intel.Alrovel.UiControls.Client.Display;
using Intel.Alrovel.UiControls.Common;
using Intel.Alrovel.UiControls.Lang;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Context;
using Intel.Alrovel.Windows.Core.Context.Client;
using Intel.Alrovel.Windows.Core.Manifest;
using Intel.Alrovel.Windows.Core.Module.Common;
using Intel.Alrovel.Windows.Core.Module.Html;
using Intel.Alrovel.Windows.Core.Module.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Media = System.Windows.Media;
using Navigation = System.Windows.Navigation;
using MediaAnimation = System.Windows.Media.Animation;

namespace Intel.Alrovel.Windows.Core.Module.Feature.Client
{
    /// <summary>
    /// Client-side feature module manager. Most public members catch and log every exception
    /// instead of propagating it, so a failure shows up to the caller as false or as no effect
    /// rather than as a throw.
    /// </summary>
    public class ClientFeatureModuleManager : FeatureModuleManagerBase, IClientFeatureModuleManager
    {
        #region Properties

        /// <summary>
        /// One holder per HTML plugin, matched everywhere by Information.Info.Id. LoadHtmlModule
        /// and UpdateHtmlModules check for an existing id before adding, so a second registration
        /// with the same id is refused.
        /// </summary>
        public Collection<HtmlModuleHolder> HtmlModules { get; } = new Collection<HtmlModuleHolder>();
        /// <summary>
        /// Display views allocated for HTML plugins. Both the button views and the browser views
        /// are added by the allocation callbacks, so they can be deallocated when the connection is
        /// lost and cleared on close.
        /// </summary>
        public List<ClientDisplayView> HtmlClientDisplayViews { get; } = new List<ClientDisplayView>();
        /// <summary>
        /// Fixed to the client singleton, so CoreRuntimeContext and
        /// ClientCoreRuntimeContext.Instance, which are used interchangeably below, refer to the
        /// same object.
        /// </summary>
        public override ICoreRuntimeContext CoreRuntimeContext { get; } = ClientCoreRuntimeContext.Instance;
        /// <summary>
        /// Supplies the icon view for each HTML plugin button and converts it to a framework
        /// element for allocation; the constructor rejects null.
        /// </summary>
        public IClientFeatureModuleManagerPresenter Presenter { get; }
        /// <summary>
        /// The FeatureModuleBase instances taken from loaded proxies in LoadModules.
        /// UpdateUserSupportsPreviewIfMissingModules checks this list for the two fixed module ids.
        /// </summary>
        public Collection<FeatureModuleBase> FeatureModuleBases { get; } = new Collection<FeatureModuleBase>();
        /// <summary>
        /// When true, LoadHtmlModule registers the holder and its button but skips creating the
        /// browser control; UpdateHtmlModules does not read this flag.
        /// </summary>
        public bool HasCodeOutOfUnitTestScope { get; set; }
        /// <summary>
        /// The moderation role for which the plugin notification was last shown. It stays null
        /// until the first notification, so the first unload seen with a role always shows it.
        /// </summary>
        public ModerationRole? MyModerationRole { get; set; }
        public override IModuleProxyFactory ModuleProxyFactory { get; }

        /// <summary>
        /// Set in LoadModules to the module whose id equals _screenSharingId. It is null until
        /// then, or when no such module loaded, and the start and stop screen sharing calls log an
        /// error and return while it is null.
        /// </summary>
        private FeatureModuleBase ClientScreenSharingModuleBase { get; set; }
        /// <summary>
        /// Set in LoadModules to the module whose id equals _remoteViewId;
        /// UpdateVisibilityPreviewPersistentDisclaimer returns early while it is null.
        /// </summary>
        private FeatureModuleBase ClientRemoteViewSharingModuleBase { get; set; }

        #endregion

        #region Fields

        /// <summary>
        /// Set by the first OnModulesUpdated so the loading sequence starts only once; nothing in
        /// this class resets it.
        /// </summary>
        private bool _modulesLoaded;
        /// <summary>
        /// Initialised to Guid.Empty here and replaced by the constructor with parsed fixed values,
        /// which LoadModules compares against each module's id.
        /// </summary>
        private readonly Guid _screenSharingId = Guid.Empty;
        private readonly Guid _remoteViewId = Guid.Empty;
        /// <summary>
        /// Stays Unloaded until LoadModules finishes its proxy loop. OnConnectionReady notifies
        /// modules only when this is Loaded, and StartLoadingProcess puts it back to Unloaded if it
        /// catches an exception.
        /// </summary>
        private ClientFeatureModuleManagerModulesState _modulesState;

        #endregion

        #region Constructors

        /// <summary>
        /// The null checks run before any other setup, so a manager missing its proxy factory or
        /// presenter is never half-built.
        /// </summary>
        public ClientFeatureModuleManager(IModuleRuntimeContext runtimeContext, IModuleProxyFactory moduleProxyFactory,
            IClientFeatureModuleManagerPresenter presenter) : base(runtimeContext)
        {
            ModuleProxyFactory = moduleProxyFactory ?? throw new ArgumentNullException(nameof(moduleProxyFactory));
            Presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));

            _modulesState = ClientFeatureModuleManagerModulesState.Unloaded;

            // Initialize private members
            try
            {
                // The same two literals are checked again in
                // UpdateUserSupportsPreviewIfMissingModules, so both places have to change
                // together.
                _screenSharingId = Guid.Parse("6E74DE91-1458-4793-9110-50DD087E6FCF");
                _remoteViewId = Guid.Parse("964767AA-99E7-42ff-BD0B-B2A030EB5658");
            }
            catch {}
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Entry point of the loading sequence. Only the first call does anything, and later calls
        /// log a warning and return. The work runs through TaskHelper.RunAsync, off the caller's
        /// thread, and exceptions from that task reach the error callback instead of the caller.
        /// </summary>
        public override void OnModulesUpdated(object sender, EventArgs args)
        {
            try
            {
                if (_modulesLoaded)
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Warn, GetType().Name,
                        "Loading feature modules more than once is not a valid action.");
                    return;
                }

                // The flag is set before the task starts, so a second event that arrives while the
                // first load is still running is also rejected.
                _modulesLoaded = true;

                // StartLoadingProcess reads the module list, loads the modules, then checks
                // whether the two fixed modules are present.
                CoreRuntimeContext.TaskHelper.RunAsync(StartLoadingProcess,
                    exception =>
                    {
                        ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                            $"At {nameof(OnModulesUpdated)}, " +
                            $"RunAsync {nameof(StartLoadingProcess)}", exception);
                    });
            }
            catch(Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                    $"At {nameof(OnModulesUpdated)}", exception);
            }
        }

        /// <summary>
        /// Picks the source of the module list from OtaUpdateEnabled. Any exception from either
        /// reader, such as the missing JSON file in the disabled path, is logged and turned into an
        /// empty collection, so the caller always gets a non-null result.
        /// </summary>
        public override Collection<ModuleStartupInfo> ReadModules()
        {
            try
            {
                var modules = ClientCoreRuntimeContext.Instance.OtaUpdateEnabled ? ReadModulesOtaUpdatesEnabled() : ReadModulesOtaUpdatesDisabled();

                ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Info, GetType().Name,
                    $"At {nameof(ReadModules)}, found {modules.Count} modules.");

                return modules;
            }
            catch(Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                    $"At {nameof(ReadModules)}", exception);
                return new Collection<ModuleStartupInfo>();
            }
        }

        /// <summary>
        /// Selects the configured modules that this manager loads: core modules and any module
        /// whose Type is not DotNet are skipped. The first entry for a ManifestId wins. For
        /// example, configured entries A (id 1), B (id 2) and C (id 1) load A and B, and C is
        /// logged at Fatal and skipped.
        /// </summary>
        private Collection<ModuleStartupInfo> ReadModulesOtaUpdatesEnabled()
        {
            // Get startup directory for module dlls
            string dllDirectory = ClientCoreRuntimeContext.Instance.PathHelper.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + @"\FeatureModules";

            var manifestsToLoad = new Collection<ManifestJson>();

            foreach (var module in ClientCoreRuntimeContext.Instance.ConfigurationManager.Modules)
            {
                if (module.IsCore || module.Type != ModuleType.DotNet)
                {
                    continue;
                }

                // The duplicate check scans the manifests accepted so far, so a later entry's
                // name, version and entry point appear only in the log.
                if (manifestsToLoad.Any(x => x.ManifestId == module.ManifestId))
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Fatal, GetType().Name,
                            "Unable to load Feature-module with a duplicated ModuleId: " + module.ManifestId +
                            ". -- ModuleName: " + module.Name + ", ModuleVersion: " + module.VersionId + ", EntryPoint: " + module.EntryPoint);

                    continue;
                }
                manifestsToLoad.Add(module);
            }

            // The base overload resolves the manifests against the FeatureModules folder beside
            // the executable. A null result is replaced by an empty collection so ReadModules can
            // read Count safely.
            return ReadModules(dllDirectory, manifestsToLoad) ?? new Collection<ModuleStartupInfo>();
        }

        /// <summary>
        /// Builds the module list from OtaDisabledModules.json beside the executable, a flat JSON
        /// object whose values are paths relative to that directory; the keys are not read. A
        /// missing directory or file throws InvalidOperationException, which ReadModules logs
        /// before returning an empty list.
        /// </summary>
        private Collection<ModuleStartupInfo> ReadModulesOtaUpdatesDisabled()
        {
            // throws on failure
            string applicationExecutablePath = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
            if (string.IsNullOrEmpty(applicationExecutablePath))
            {
                throw new InvalidOperationException("Invalid main executable3 found. System.Windows.Forms.Application.ExecutablePath returned null");
            }

            // Read OtaDisabledModules.json
            string otaDisabledModulesJsonPath = Path.Combine(applicationExecutablePath, "OtaDisabledModules.json");

            if (!File.Exists(otaDisabledModulesJsonPath))
                throw new InvalidOperationException("OtaDisabledModules.json not found and OTA is disabled");

            // The file must be a JSON object of string values, or deserialization throws. A file
            // containing only null gives a null dictionary, and the loop then throws; in both
            // cases ReadModules logs the exception and returns an empty list.
            var json = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(otaDisabledModulesJsonPath));
            foreach (var namePathPair in json)
            {
                // Path.Combine joins each value to the executable directory. For example, value
                // Mods\A.dll under directory D gives D\Mods\A.dll, and the name without extension
                // becomes A. An absolute value is used as it stands.
                string modulePath = Path.Combine(applicationExecutablePath, namePathPair.Value);
                string moduleNoExtensiony = null;
                try
                {
                    // If the file name cannot be extracted, the full path is used as the name
                    // without extension, and loading continues.
                    moduleNoExtensiony = CoreRuntimeContext.PathHelper.GetFileNameWithoutExtension(modulePath);
                }
                catch (Exception exception)
                {
                    CoreRuntimeContext.LogManager.LogException(GetType().Name,
                        $"At {nameof(ReadModules)}, GetFileNameWithoutExtension of moduleDllPath. Set AssemblyName instead.", exception);

                    moduleNoExtensiony = modulePath;
                }

                // AssemblyName, MainClass, FullAssemblyPath and Parameters all receive the same
                // full path, and Bits is 0; only AssemblyFileNameNoExtension differs.
                ModuleStartupInfo moduleStartupInfo = new ModuleStartupInfo
                {
                    Bits = 0,
                    AssemblyName = modulePath,
                    MainClass = modulePath,
                    FullAssemblyPath = modulePath,
                    Parameters = modulePath,
                    AssemblyFileNameNoExtension = moduleNoExtensiony
                };

                // Entries are appended to the inherited ModuleAssemblyInfo collection, and that
                // same collection is returned. LoadModules reads it there, and anything already in
                // it is kept.
                ModuleAssemblyInfo.Add(moduleStartupInfo);
            }

            return ModuleAssemblyInfo;
        }

        /// <summary>
        /// After the base loader has built the proxies, each loaded module is recorded, checked
        /// against the two fixed ids and sent the current moderation mode. Each proxy is handled in
        /// its own try block so one faulty module does not stop the rest. The state becomes Loaded
        /// only after the connection-ready notification has been scheduled.
        /// </summary>
        public override void LoadModules()
        {
            try
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Info, GetType().Name,
                    $"At {nameof(LoadModules)}, modules to load: {ModuleAssemblyInfo.Count}");

                base.LoadModules();

                ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Info, GetType().Name,
                    $"At {nameof(LoadModules)}, modules loaded:{ModuleAssemblyInfo.Count} " +
                    $"out of {ModuleProxyList.Count}");

                // The proxy list is iterated as a snapshot, so a proxy added or removed on another
                // thread does not break the loop.
                var moduleProxyBases = ModuleProxyList.CloneCollectionWithLock();
                foreach (var moduleProxyBase in moduleProxyBases)
                {
                    try
                    {
                        // A null proxy, loader or module is skipped. The cast is direct, so a
                        // module that is not a FeatureModuleBase throws InvalidCastException,
                        // which is logged for that proxy alone.
                        var module = (FeatureModuleBase)moduleProxyBase?.GetModuleLoader()?.Module;
                        if (module == null)
                            continue;

                        lock (FeatureModuleBases)
                        {
                            FeatureModuleBases.Add(module);
                        }

                        // An id can match at most one of the two fixed modules; a second module
                        // with the same id would replace the first reference.
                        if (module.ModuleInfo.Id == _screenSharingId)
                            ClientScreenSharingModuleBase = module;
                        else if (module.ModuleInfo.Id == _remoteViewId)
                            ClientRemoteViewSharingModuleBase = module;

                        // "Sending information to the new module about the current session"
                        module.SessionKeyChanged(new KeyValuePair("LockSession",
                            ((int) ClientCoreRuntimeContext.Instance.SessionContext.ModerationMode).ToString())
                        );

                        // The same ModerationMode value is sent twice, in two forms: under
                        // LockSession as its integer value written as text, and under
                        // ModerationMode as the enum member's name. For example, a member with
                        // underlying value 1 gives "1" for LockSession and the member's name for
                        // ModerationMode.
                        module.SessionKeyChanged(new KeyValuePair("ModerationMode",
                            ClientCoreRuntimeContext.Instance.SessionContext.ModerationMode.ToString()));
                    }
                    catch(Exception exception)
                    {
                        ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                            $"At {nameof(LoadModules)}, setting local lists and sending SessionKeyChanged" +
                            $" for moduleProxyBase {moduleProxyBase?.ModuleInfoCopy?.Name}",
                            exception);
                    }
                }

                // Notify all loaded modules that connection is ready as last line in this function
                ClientCoreRuntimeContext.Instance.TaskHelper.RunAsync(() =>
                    {
                        // The notification runs asynchronously, so it may run after the state
                        // below has become Loaded. It reads MyUserInfo when it runs, and
                        // OnConnectionReadyModulesNotification itself does nothing while
                        // disconnected.
                        OnConnectionReadyModulesNotification(ClientCoreRuntimeContext.Instance.SessionContext.MyUserInfo);
                    },
                    exception =>
                    {
                        ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                            $"At {nameof(LoadModules)}, " +
                            $"RunAsync {nameof(OnConnectionReadyModulesNotification)}", exception);
                    }
                );

                // If OnConnectionReady arrives before this line, it skips notifying modules, and
                // the asynchronous notification scheduled above covers that case as long as the
                // connection is up.
                _modulesState = ClientFeatureModuleManagerModulesState.Loaded;
            }
            catch(Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                    $"At {nameof(LoadModules)}", exception);
            }
        }

        /// <summary>
        /// HTML plugins are unloaded first. That call only starts background tasks, so plugin
        /// unloads and the final clearing of HtmlModules may finish after this method returns. The
        /// base close then runs, and the views and module lists are cleared. Only the screen
        /// sharing reference is reset here.
        /// </summary>
        public override void CloseModules()
        {
            try
            {
                UnloadHtmlPlugins();

                base.CloseModules();

                // Make sure to clear the list of buttons used by HTML plugins
                lock (HtmlClientDisplayViews)
                {
                    // Clears the tracked view list so that views from a closed session are not
                    // deallocated again later.
                    HtmlClientDisplayViews.Clear();
                }
                lock (FeatureModuleBases)
                {
                    FeatureModuleBases.Clear();
                }

                ClientScreenSharingModuleBase = null;
            }
            catch (Exception exception)
            {
                CoreRuntimeContext.LogManager.LogException(GetType().Name,
                    $"At {nameof(CloseModules)}", exception);
            }
        }

        /// <summary>
        /// The method returns true whether or not the message was consumed, either by the base
        /// handler or by an HTML plugin.
        /// </summary>
        public override bool MessageReceived(Message messageReceived)
        {
            // "Core message handling (Modules list/info + user list) and forward when not a core message"
            ProcessMessageReceived(messageReceived);

            return true;
        }

        /// <summary>
        /// The base handler runs first. The script call is then queued on the dispatcher, because
        /// the WPF WebBrowser has thread affinity, and the UserInfo reaches each page as JSON
        /// through onUserConnected.
        /// </summary>
        public override void OnUserConnected(object sender, UserInfo e)
        {
            try
            {
                base.OnUserConnected(sender, e);
                ClientCoreRuntimeContext.Instance.DispatcherHelper.BeginInvokeAction(() =>
                    {
                        InvokeScript(e, "onUserConnected");
                    },
                    exception =>
                    {
                        ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                            $"At {nameof(OnUserConnected)}, InvokeScript", exception);
                    }
                );
            }
            catch(Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                    $"At {nameof(OnUserConnected)}", exception);
            }
        }

        /// <summary>
        /// Same pattern as OnUserConnected: the base handler runs, then the loaded pages receive
        /// the serialized UserInfo through onUserDisconnected on the dispatcher thread.
        /// </summary>
        public override void OnUserDisconnected(object sender, UserInfo e)
        {
            try
            {
                base.OnUserDisconnected(sender, e);
                ClientCoreRuntimeContext.Instance.DispatcherHelper.BeginInvokeAction(() =>
                    {
                        InvokeScript(e, "onUserDisconnected");
                    },
                    exception =>
                    {
                        ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                            $"At {nameof(OnUserDisconnected)}, InvokeScript", exception);
                    }
                );
            }
            catch(Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                    $"At {nameof(OnUserDisconnected)}", exception);
            }
        }

        /// <summary>
        /// With Json.NET defaults the ModerationMode enum is serialized as its numeric value, so
        /// onModerationModeUpdated receives a number rather than the member name.
        /// </summary>
        public override void OnModerationModeUpdated(object sender, ModerationMode e)
        {
            try
            {
                base.OnModerationModeUpdated(sender, e);
                ClientCoreRuntimeContext.Instance.DispatcherHelper.BeginInvokeAction(() =>
                    {
                        InvokeScript(e, "onModerationModeUpdated");
                    },
                    exception =>
                    {
                        ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                            $"At {nameof(OnModerationModeUpdated)}, InvokeScript", exception);
                    }
                );
            }
            catch(Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                    $"At {nameof(OnModerationModeUpdated)}", exception);
            }
        }

        /// <summary>
        /// A plain EventArgs has no public properties, so onLockSession receives an empty JSON
        /// object unless e is a subtype that carries properties.
        /// </summary>
        public override void OnLockSession(object sender, EventArgs e)
        {
            try
            {
                base.OnLockSession(sender, e);
                ClientCoreRuntimeContext.Instance.DispatcherHelper.BeginInvokeAction(() =>
                    {
                        InvokeScript(e, "onLockSession");
                    },
                    exception =>
                    {
                        ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                            $"At {nameof(OnLockSession)}, InvokeScript", exception);
                    }
                );
            }
            catch(Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                    $"At {nameof(OnLockSession)}", exception);
            }
        }

        /// <summary>
        /// Mirrors OnLockSession: the base handler runs, then onUnlockSession is called with the
        /// serialized event args.
        /// </summary>
        public override void OnUnlockSession(object sender, EventArgs e)
        {
            try
            {
                base.OnUnlockSession(sender, e);
                ClientCoreRuntimeContext.Instance.DispatcherHelper.BeginInvokeAction(() =>
                    {
                        InvokeScript(e, "onUnlockSession");
                    },
                    exception =>
                    {
                        ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                            $"At {nameof(OnUnlockSession)}, InvokeScript", exception);
                    }
                );
            }
            catch(Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                    $"At {nameof(OnUnlockSession)}", exception);
            }
        }

        /// <summary>
        /// The base handler runs, then onUserInfoChanged receives the updated UserInfo as JSON on
        /// each loaded page.
        /// </summary>
        public override void OnUserInfoChanged(object sender, UserInfo e)
        {
            try
            {
                base.OnUserInfoChanged(sender, e);
                ClientCoreRuntimeContext.Instance.DispatcherHelper.BeginInvokeAction(() =>
                    {
                        InvokeScript(e, "onUserInfoChanged");
                    },
                    exception =>
                    {
                        ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                            $"At {nameof(OnUserInfoChanged)}, InvokeScript", exception);
                    }
                );
            }
            catch(Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                    $"At {nameof(OnUserInfoChanged)}", exception);
            }
        }

        // Called when connection to a core module is ready (e.g. can start sending messages)
        public void OnConnectionReady(object sender, UserInfo e)
        {
            // The id is copied from the event into the session's own user info before anything
            // else, because ForceToRenderBrowserControl later passes MyUserInfo.Id to each
            // plugin's JsLibrary.
            ClientCoreRuntimeContext.Instance.SessionContext.MyUserInfo.Id = e.Id;

            // HTML: request new set of modules
            RequestHtmlModules();

            // The HTML module request has already been sent above. Native modules are notified
            // only once loaded; otherwise the notification scheduled at the end of LoadModules
            // reaches them.
            if(_modulesState != ClientFeatureModuleManagerModulesState.Loaded)
                return;

            OnConnectionReadyModulesNotification(e);
        }

        // "Connects to the core module. Let them know we are ready"
        private void OnConnectionReadyModulesNotification(UserInfo userInfo)
        {
            // The call does nothing while the connection manager reports it is disconnected, so a
            // notification queued earlier and run after a disconnect sends nothing.
            if(ClientCoreRuntimeContext.Instance.ConnectionManager.IsConnected == false)
                return;

            // Every proxy is cast to ClientFeatureModuleBase. A proxy whose module is null or of
            // another type throws, and that failure is logged for that proxy alone.
            var moduleProxyBases = ModuleProxyList.CloneCollectionWithLock();
            foreach (var moduleProxyBase in moduleProxyBases)
            {
                try
                {
                    ((ClientFeatureModuleBase) moduleProxyBase.GetModuleLoader().Module).OnConnectionReady(userInfo);
                }
                catch(Exception exception)
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                        $"At {nameof(OnConnectionReadyModulesNotification)}", exception);
                }
            }
        }

        // HTML. Update list
        public void UpdateHtmlModules(Collection<ModuleFullInfo> modules)
        {
            try
            {
                // A module is kept only if its type is not Undefined, its HTML content or URL is
                // not blank, and its Info is set. For example, five modules with one Undefined and
                // one blank gives three valid, logged as found 3 out of the total 5.
                var listOfValidHtmlModules = modules.Where(c => c.FeatureModuleType != FeatureModuleType.Undefined
                                                        && string.IsNullOrWhiteSpace(c.HtmlContentOrUrl) == false
                                                        && c.Info != null).ToList();

                ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name,
                             $"At {nameof(UpdateHtmlModules)}, found {listOfValidHtmlModules.Count} valid html modules to load" +
                             $" out of the total {modules.Count} modules.");

                foreach (var module in listOfValidHtmlModules)
                {
                    try
                    {
                        // The snapshot is retaken on each pass, so a module added earlier in this
                        // same call is seen. If the input repeats an id, only its first occurrence
                        // is registered.
                        var htmlModules = HtmlModules.CloneCollectionWithLock();
                        if (htmlModules.Any(x => x.Information.Info.Id == module.Info.Id))
                        {
                            ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Warn, GetType().Name,
                                $"At {nameof(UpdateHtmlModules)}, module (Name: {module.Info.Name}) already loaded.");
                            continue;
                        }

                        // IsLoaded stays false until AllocateCallbackForHtmlWebBrowser runs, so
                        // messages and script events skip this plugin until then.
                        var holder = new HtmlModuleHolder()
                        {
                            Information = module,
                            IsLoaded = false
                        };

                        lock (HtmlModules)
                        {
                            HtmlModules.Add(holder);
                        }

                        // The icon and browser are built later on the dispatcher, while the holder
                        // is already listed. Until then HtmlIcon and BrowserControl are unset, so
                        // a call such as UpdateToolMenu for this id throws and is logged in that
                        // window.
                        ClientCoreRuntimeContext.Instance.DispatcherHelper.BeginInvokeAction(() =>
                        {
                            ConfigureButtonIcon(holder);
                            ConfigureBrowserControl(holder);
                        },
                        exception =>
                        {
                            ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                                $"At {nameof(UpdateHtmlModules)}, Configuring ButtonIcon and BrowserControl", exception);
                        });

                        // Success is logged once the UI work is queued, before the icon or browser
                        // actually exist.
                        ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Info, GetType().Name,
                            $"At {nameof(UpdateHtmlModules)}, module: {module.Info.Name} successfully loaded.");
                    }
                    catch (Exception exception)
                    {
                        ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                            "At UpdateHTMLModule, a HTML plugin fails at load", exception);
                    }
                }
            }
            catch (Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                    $"At {nameof(UpdateHtmlModules)}", exception);
            }
        }

        /// <summary>
        /// Updates the button of every registered holder with this id and returns true even when
        /// none matched. The image is base64 decoded, using BytesHelper with UTF-8, and passed to
        /// the icon. The label is then set from the module's Info.Name, and userId is not read.
        /// </summary>
        public bool UpdateToolMenu(Guid moduleId, Guid userId, string text, string image)
        {
            var htmlModules = HtmlModules.CloneCollectionWithLock();
            var modules = htmlModules.Where(c => c.Information.Info.Id == moduleId);
            foreach (var module in modules)
            {
                try
                {
                    // A null or empty image leaves the current icon unchanged, and only the label
                    // is refreshed.
                    if (!String.IsNullOrEmpty(image))
                    {
                        var bytes = BytesHelper.DecodeBase64(System.Text.Encoding.UTF8, image);
                        module.HtmlIcon.SetIcon(bytes);
                    }
                    module.HtmlIcon.SetText(module.Information.Info.Name);
                }
                catch (Exception exception)
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                        $"At {nameof(UpdateToolMenu)}," +
                        $" Error trying to assign tool image", exception);
                }
            }

            return true;
        }

        /// <summary>
        /// Gives each matching button a new brush animated from AliceBlue to Blue over 7000 ms.
        /// AutoReverse makes one full cycle 14 seconds, and it repeats forever. The method returns
        /// true whether or not a module matched.
        /// </summary>
        public bool BlinkMenuButton(Guid moduleId, Guid userId)
        {
            var htmlModules = HtmlModules.CloneCollectionWithLock();
            var modules = htmlModules.Where(c => c.Information.Info.Id == moduleId);
            foreach (var module in modules)
            {
                try
                {
                    var mySolidColorBrush = new Media.SolidColorBrush();
                    mySolidColorBrush.Color = Media.Colors.Blue;

                    var myDoubleAnimation = new MediaAnimation.ColorAnimation();
                    myDoubleAnimation.From = Media.Colors.AliceBlue;
                    myDoubleAnimation.To = Media.Colors.Blue;
                    myDoubleAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(7000));
                    myDoubleAnimation.AutoReverse = true;
                    myDoubleAnimation.RepeatBehavior = MediaAnimation.RepeatBehavior.Forever;

                    // The animation is started on the brush before the brush is handed to the
                    // icon, so the background is already animating when assigned.
                    mySolidColorBrush.BeginAnimation(Media.SolidColorBrush.ColorProperty, myDoubleAnimation);

                    module.HtmlIcon.SetHtmlButtonBackground(mySolidColorBrush);
                }
                catch (Exception exception)
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                        $"At {nameof(BlinkMenuButton)}", exception);
                }
            }

            return true;
        }

        /// <summary>
        /// Passes the number to the icon of each registered holder with this id and returns true
        /// whether or not any matched; what the icon does with zero or negative values depends on
        /// the icon.
        /// </summary>
        public bool SetNumberNotification(Guid moduleId, int number)
        {
            var htmlModules = HtmlModules.CloneCollectionWithLock();
            var modules = htmlModules.Where(c => c.Information.Info.Id == moduleId);
            foreach (var module in modules)
            {
                try
                {
                    module.HtmlIcon.SetNumberNotification(number);
                }
                catch (Exception exception)
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                        $"At {nameof(SetNumberNotification)}", exception);
                }
            }

            return true;
        }

        /// <summary>
        /// The base check covers the loaded .NET modules, and HTML plugins are checked only if it
        /// says no. Any exception makes the result false.
        /// </summary>
        public override bool CheckModuleId(Guid moduleId)
        {
            try
            {
                var existModule = base.CheckModuleId(moduleId);

                if (existModule)
                    return true;

                //If the module doesnt belong to the Modules, check for the HTML Modules
                var htmlModules = HtmlModules.CloneCollectionWithLock();
                var isInHtmlModules = htmlModules.Any(x => x.Information.Info.Id == moduleId);

                return isInHtmlModules;
            }
            catch (Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                    $"At {nameof(CheckModuleId)}", exception);
            }

            return false;
        }

        /// <summary>
        /// Tells each native module the connection was lost, and starts deallocation of every
        /// tracked HTML view. The tracked list is cleared right away, so
        /// DeallocateCallbackForHtmlButton usually finds nothing left to remove. On the dispatcher,
        /// every browser is then disposed and HtmlModules is cleared.
        /// </summary>
        public void OnConnectionLost(object sender, UserInfo e)
        {
            try
            {
                var moduleProxies = ModuleProxyList.CloneCollectionWithLock();
                foreach (var moduleProxy in moduleProxies)
                {
                    try
                    {
                        ((ClientFeatureModuleBase)moduleProxy.GetModuleLoader().Module).OnConnectionLost(e);
                    }
                    catch (Exception exception)
                    {
                        ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                            $"At {nameof(OnConnectionLost)}, notifying module", exception);
                    }
                }

                //Deallocate HTML Button
                var myHtmlClientDisplayViews = HtmlClientDisplayViews.CloneListWithLock();
                foreach (var clientDisplayView in myHtmlClientDisplayViews)
                {
                    try
                    {
                        // Deallocation is asynchronous; DeallocateCallbackForHtmlButton receives
                        // the result and removes the view only if it is still tracked.
                        ClientCoreRuntimeContext.Instance.DisplayManager.DeallocateUiFromClientDisplayAsync(clientDisplayView, DeallocateCallbackForHtmlButton);
                    }
                    catch (Exception exception)
                    {
                        ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                            $"At {nameof(OnConnectionLost)}, htmlDisplayView DeallocateUiFromClientDisplayAsync", exception);
                    }
                }
                lock (HtmlClientDisplayViews)
                {
                    HtmlClientDisplayViews.Clear();
                }

                ClientCoreRuntimeContext.Instance.DispatcherHelper.InvokeAction(() =>
                {
                    var htmlModules = HtmlModules.CloneCollectionWithLock();
                    foreach (var htmlModule in htmlModules)
                    {
                        try
                        {
                            // A holder whose browser was never created throws here; that failure
                            // is logged and the remaining browsers are still disposed before the
                            // list is cleared.
                            htmlModule.BrowserControl.Browser.Dispose();
                        }
                        catch (Exception exception)
                        {
                            ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                                $"At {nameof(OnConnectionLost)}, disposing Browser for htmlModule", exception);
                        }
                    }
                    lock (HtmlModules)
                    {
                        //HTML Modules
                        HtmlModules.Clear();
                    }
                },
                exception =>
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                        $"At {nameof(OnConnectionLost)}, trying to dispose Browsers and clearing HtmlModules", exception);
                });
            }
            catch (Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                    $"At {nameof(OnConnectionLost)}", exception);
            }
        }

        /// <summary>
        /// Used as the deallocation callback for both button views and browser views. A null or
        /// failed result is logged with the view's tag. On success the view is removed only if it
        /// is still tracked, so a view that was already removed is not touched.
        /// </summary>
        private void DeallocateCallbackForHtmlButton(ClientAllocationResult clientAllocationResult)
        {
            try
            {
                if(clientAllocationResult == null || !clientAllocationResult.Success)
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Error, GetType().Name,
                        $"At {nameof(DeallocateCallbackForHtmlButton)}, unable to deallocate HtmlDisplayView " +
                        $"{clientAllocationResult?.AllocatedView?.AllocationInfo?.Tag}. " +
                        $"AllocationResultType: {clientAllocationResult?.ResultType}");
                    return;
                }

                var currentList = HtmlClientDisplayViews.CloneListWithLock();
                if(!currentList.Contains(clientAllocationResult.AllocatedView))
                    return;

                lock (HtmlClientDisplayViews)
                {
                    HtmlClientDisplayViews.Remove(clientAllocationResult.AllocatedView);
                }
            }
            catch(Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                    $"At {nameof(DeallocateCallbackForHtmlButton)}", exception);
            }
        }

        /// <summary>
        /// Called by the display manager after the button allocation started in
        /// ConfigureButtonIcon. The owning holder is found through ModuleOwnerId. If the holder was
        /// unloaded before the callback arrived, the method returns without recording the view.
        /// </summary>
        public void AllocateCallbackForHtmlButton(ClientAllocationResult clientAllocationResult)
        {
            try
            {                
                if (clientAllocationResult == null || !clientAllocationResult.Success)
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Error, GetType().Name,
                        $"At {nameof(AllocateCallbackForHtmlButton)}, unable to allocate HtmlButton. " +
                        $"AllocationResultType: {clientAllocationResult?.ResultType}");
                    return;
                }

                Guid moduleId = clientAllocationResult.AllocatedView.AllocationInfo.ModuleOwnerId;

                var htmlModules = HtmlModules.CloneCollectionWithLock();
                var htmlModuleHolder = htmlModules.FirstOrDefault(x => x.Information.Info.Id == moduleId);
                if (htmlModuleHolder == null )
                    return;

                htmlModuleHolder.ButtonView = clientAllocationResult.AllocatedView;

                lock (HtmlClientDisplayViews)
                {
                    HtmlClientDisplayViews.Add(clientAllocationResult.AllocatedView);
                }
            }
            catch (Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                    $"At {nameof(AllocateCallbackForHtmlButton)}", exception);
            }
        }

        /// <summary>
        /// Completes loading of an HTML plugin. Setting IsLoaded here is what lets
        /// ProcessMessageReceived and InvokeScript start delivering to the page, and the JsLibrary
        /// learns the id of its allocated view.
        /// </summary>
        public void AllocateCallbackForHtmlWebBrowser(ClientAllocationResult clientAllocationResult)
        {
            try
            {
                if (clientAllocationResult == null || !clientAllocationResult.Success)
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Error, GetType().Name,
                        $"At {nameof(AllocateCallbackForHtmlWebBrowser)}, unable to allocate HtmlWebBrowser." +
                        $" AllocationResultType: {clientAllocationResult?.ResultType}");
                    return;
                }

                Guid moduleId = clientAllocationResult.AllocatedView.AllocationInfo.ModuleOwnerId;

                var htmlModules = HtmlModules.CloneCollectionWithLock();
                var htmlModuleHolder = htmlModules.FirstOrDefault(x => x.Information.Info.Id == moduleId);
                if (htmlModuleHolder != null)
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name,
                        $"At {nameof(AllocateCallbackForHtmlWebBrowser)}, module (Name: {htmlModuleHolder.Information.Info.Name}) WebBrowserView successfully allocated and loaded.");
                    htmlModuleHolder.IsLoaded = true;
                    htmlModuleHolder.WebBrowserView = clientAllocationResult.AllocatedView;

                    lock(HtmlClientDisplayViews)
                    {
                        HtmlClientDisplayViews.Add(clientAllocationResult.AllocatedView);
                        // ViewId is assigned inside the same lock as the list update, so the view
                        // is tracked and known to the plugin library in one step.
                        htmlModuleHolder.JsLibrary.ViewId = clientAllocationResult.AllocatedView.Id;
                    }
                }
            }
            catch(Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                    $"At {nameof(AllocateCallbackForHtmlWebBrowser)}", exception);
            }
        }

        /// <summary>
        /// Returns true whenever a holder with this id is registered, whatever its IsLoaded flag.
        /// Null-conditional access means a holder without Information or Info simply does not
        /// match.
        /// </summary>
        public bool IsHtmlModuleLoaded(Guid moduleId)
        {
            try
            {
                var htmlModules = HtmlModules.CloneCollectionWithLock();
                return htmlModules.Any(x => x.Information?.Info?.Id == moduleId);
            }
            catch(Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                    $"At {nameof(IsHtmlModuleLoaded)}", exception);
            }
            return false;
        }

        /// <summary>
        /// Registers a single HTML plugin after checking, in order, for a null module, a null Info,
        /// an Undefined type, blank content and an id already registered. Each rejection after the
        /// null check logs a warning and returns false.
        /// </summary>
        public bool LoadHtmlModule(ModuleFullInfo module)
        {
            try
            {
                if (module == null)
                    return false;

                if (module.Info == null)
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Warn, GetType().Name,
                        $"At {nameof(LoadHtmlModule)}, unable to load module with null {nameof(module.Info)} (of type {nameof(ModuleInfo)}).");
                    return false;
                }

                if (module.FeatureModuleType == FeatureModuleType.Undefined)
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Warn, GetType().Name,
                        $"At {nameof(LoadHtmlModule)}, unable to load module (Name: {module.Info.Name}) with {nameof(module.FeatureModuleType)}: {module.FeatureModuleType}.");
                    return false;
                }

                if (string.IsNullOrWhiteSpace(module.HtmlContentOrUrl))
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Warn, GetType().Name,
                        $"At {nameof(LoadHtmlModule)}, unable to load module (Name: {module.Info.Name}) with null/empty {nameof(module.HtmlContentOrUrl)}: {module.HtmlContentOrUrl}.");
                    return false;
                }

                var htmlModules = HtmlModules.CloneCollectionWithLock();
                if (htmlModules.Any(x => x.Information.Info.Id == module.Info.Id))
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Warn, GetType().Name,
                        $"At {nameof(LoadHtmlModule)}, module (Name: {module.Info.Name}) already loaded.");
                    return false;
                }

                var holder = new HtmlModuleHolder()
                {
                    Information = module,
                    IsLoaded = false
                };

                lock (HtmlModules)
                {
                    HtmlModules.Add(holder);
                }

                ClientCoreRuntimeContext.Instance.DispatcherHelper.BeginInvokeAction(() =>
                {
                    ConfigureButtonIcon(holder);

                    // The button is always configured, but the browser, and with it the later
                    // allocation that sets IsLoaded, is created only when this flag is false.
                    if (!HasCodeOutOfUnitTestScope)
                    {
                        //This method cannot be unit tested, this if statement allows to avoid create the WebBrowser control
                        ConfigureBrowserControl(holder);
                    }
                },
                exception =>
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                        $"At {nameof(LoadHtmlModule)}, Configuring ButtonIcon and BrowserControl", exception);
                });

                ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name,
                    $"At {nameof(LoadHtmlModule)}, HTML module successfully loaded: {holder}");

                // True means the holder is registered and its UI setup queued, not that the page
                // has loaded.
                return true;
            }
            catch(Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                    $"At {nameof(LoadHtmlModule)}", exception);
            }
            return false;
        }

        /// <summary>
        /// Unloads one plugin and then offers the moderation notification whether or not anything
        /// was removed; it returns whether the holder was actually taken out of HtmlModules.
        /// </summary>
        public bool UnloadHtmlModule(Guid moduleId)
        {
            try
            {
                var removed = UnloadAnHtmlPlugin(moduleId, out var htmlModule);
                ShowPluginModerationNativeNotification();

                ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name,
                    $"At {nameof(UnloadHtmlModule)}, HTML module unloaded {removed}: {htmlModule}");

                return removed;
            }
            catch (Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                    $"At {nameof(UnloadHtmlModule)}", exception);
            }
            return false;
        }

        /// <summary>
        /// Asks the captured screen sharing module to start desktop sharing by sending it the
        /// ScreenSharing key with value StartDesktop.
        /// </summary>
        public void StartDesktopScreenSharing()
        {
            try
            {
                if (ClientScreenSharingModuleBase == null)
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Error, GetType().Name,
                        $"At {nameof(StartDesktopScreenSharing)}, cannot do it if {nameof(ClientScreenSharingModuleBase)} is null.");

                    return;
                }

                ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name,
                    $"At {nameof(StartDesktopScreenSharing)}, starting the request to {ClientScreenSharingModuleBase}.");

                ClientScreenSharingModuleBase.SessionKeyChanged(new KeyValuePair("ScreenSharing", "StartDesktop"));
            }
            catch(Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                    $"At {nameof(StartDesktopScreenSharing)}", exception);
            }
        }

        /// <summary>
        /// Sends ScreenSharing with value Stop to the same captured module, and logs an error
        /// instead if none was loaded.
        /// </summary>
        public void StopScreenSharing()
        {
            try
            {
                if (ClientScreenSharingModuleBase == null)
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Error, GetType().Name,
                        $"At {nameof(StopScreenSharing)}, cannot do it if {nameof(ClientScreenSharingModuleBase)} is null.");

                    return;
                }

                ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name,
                    $"At {nameof(StopScreenSharing)}, starting the request to {ClientScreenSharingModuleBase}.");

                ClientScreenSharingModuleBase.SessionKeyChanged(new KeyValuePair("ScreenSharing", "Stop"));
            }
            catch(Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                    $"At {nameof(StopScreenSharing)}", exception);
            }
        }

        /// <summary>
        /// Sends the Preview key to the remote view module, with PreviewDisclaimerVisible when
        /// isVisible is true and PreviewDisclaimerNotVisible otherwise.
        /// </summary>
        public void UpdateVisibilityPreviewPersistentDisclaimer(bool isVisible)
        {
            try
            {
                if (ClientRemoteViewSharingModuleBase == null)
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Error, GetType().Name,
                        $"At {nameof(UpdateVisibilityPreviewPersistentDisclaimer)}, cannot do it if {nameof(ClientRemoteViewSharingModuleBase)} is null.");

                    return;
                }

                ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name,
                    $"At {nameof(UpdateVisibilityPreviewPersistentDisclaimer)}, starting the request to {ClientRemoteViewSharingModuleBase}.");

                //"Call module and update the visibility of the preview persistent disclaimer"
                ClientRemoteViewSharingModuleBase.SessionKeyChanged(isVisible ?
                    new KeyValuePair("Preview", "PreviewDisclaimerVisible") :
                    new KeyValuePair("Preview", "PreviewDisclaimerNotVisible"));
            }
            catch (Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                    $"At {nameof(UpdateVisibilityPreviewPersistentDisclaimer)}", exception);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Each module is unloaded on its own task so one failure does not stop the others. The
        /// Clear below runs only after all those tasks finish, without blocking the caller.
        /// </summary>
        private void UnloadHtmlPlugins()
        {
            try
            {
                var htmlModules = HtmlModules.CloneCollectionWithLock();

                List<Task> allTask = new List<Task>();

                // Iterate each module and unload it if possible.
                foreach (var htmlModuleHolder in htmlModules)
                {
                    // foreach creates a fresh variable for each pass, so each task captures its
                    // own holder.
                    var t = Task.Run(() =>
                        {
                            try
                            {
                                // This runs on a thread-pool thread, so the hide and deallocate
                                // calls inside UnloadAnHtmlPlugin reach the display manager from
                                // that thread.
                                UnloadAnHtmlPlugin(htmlModuleHolder.Information.Info.Id, out HtmlModuleHolder holder);
                            }
                            catch(Exception exception)
                            {
                                CoreRuntimeContext.LogManager.LogException(GetType().Name,
                                    $"At {nameof(CloseModules)}, unloading {nameof(HtmlModules)}." +
                                    " Exception will not be propagated to continue unloading other Html module.",
                                    exception);
                            }
                        }
                    );

                    allTask.Add(t);
                }

                Task.WhenAll(allTask.ToArray()).ContinueWith(_ =>
                {
                    lock (HtmlModules)
                    {
                        HtmlModules.Clear();
                    }
                });
            }
            catch (Exception exception)
            {
                CoreRuntimeContext.LogManager.LogException(GetType().Name,
                    $"At {nameof(UnloadHtmlPlugins)}", exception);
            }
        }

        /// <summary>
        /// Returns false with a null out value when no holder has this id. Otherwise it hides the
        /// plugin, starts asynchronous deallocation of its browser and button views, drops both
        /// from tracking at once and removes the holder. The result is false if another caller
        /// removed the holder between the snapshot and the lock.
        /// </summary>
        private bool UnloadAnHtmlPlugin(Guid moduleId, out HtmlModuleHolder htmlModule)
        {
            htmlModule = null;
            var htmlModules = HtmlModules.CloneCollectionWithLock();
            var htmlModuleHolder = htmlModules.FirstOrDefault(x => x.Information.Info.Id == moduleId);

            if (htmlModuleHolder == null)
                return false;

            htmlModule = htmlModuleHolder;
            HideHtmlModule(htmlModuleHolder);

            if (htmlModuleHolder.WebBrowserView != null)
            {
                // The callback passed here also covers the browser view; since the view is removed
                // from tracking just below, the callback normally finds it already gone.
                ClientCoreRuntimeContext.Instance.DisplayManager.DeallocateUiFromClientDisplayAsync(htmlModuleHolder.WebBrowserView, DeallocateCallbackForHtmlButton);

                lock (HtmlClientDisplayViews)
                {
                    HtmlClientDisplayViews.Remove(htmlModuleHolder.WebBrowserView);
                }
            }

            if (htmlModuleHolder.ButtonView != null)
            {
                ClientCoreRuntimeContext.Instance.DisplayManager.DeallocateUiFromClientDisplayAsync(htmlModuleHolder.ButtonView, DeallocateCallbackForHtmlButton);

                lock (HtmlClientDisplayViews)
                {
                    HtmlClientDisplayViews.Remove(htmlModuleHolder.ButtonView);
                }
            }

            bool removed;
            lock (HtmlModules)
            {
                removed = HtmlModules.Remove(htmlModuleHolder);
            }

            return removed;
        }

        /// <summary>
        /// Shows a toast only when the current user has a role whose moderation role differs from
        /// the last one shown. For example, with MyModerationRole null and role R, it shows once
        /// and stores R, and a later unload under R shows nothing.
        /// </summary>
        private void ShowPluginModerationNativeNotification()
        {
            if (ClientCoreRuntimeContext.Instance.SessionContext.MyUserInfo?.Role == null ||
                MyModerationRole == ClientCoreRuntimeContext.Instance.SessionContext.MyUserInfo.Role.ModerationRole)
                return;

            MyModerationRole = ClientCoreRuntimeContext.Instance.SessionContext.MyUserInfo.Role.ModerationRole;
            ClientCoreRuntimeContext.Instance.NotificationManager.TryShowNotification(
                new ToastRequest
                {
                    Title = StringResources.U4_LocalNotification_IntelAlrovelApp,
                    Body = StringResources.U4_Notification_LocalNotification_DisablePluginForNonModerators
                });
        }

        /// <summary>
        /// The browser view is hidden only if one was allocated, but the screen selector is always
        /// taken out of slide-up mode and hidden.
        /// </summary>
        private void HideHtmlModule(HtmlModuleHolder htmlModuleHolder)
        {
            try
            {
                if (htmlModuleHolder.WebBrowserView != null)
                    ClientCoreRuntimeContext.Instance.DisplayManager.HideDisplayView(htmlModuleHolder.WebBrowserView.Id, ClientDisplayViewType.Permanent);

                ClientCoreRuntimeContext.Instance.DisplayManager.SetSlideUpModeForScreenSelector(false);
                ClientCoreRuntimeContext.Instance.DisplayManager.HideScreenSelectorView();
            }
            catch (Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                    $"At {nameof(HideHtmlModule)}", exception);
            }
        }

        /// <summary>
        /// LoadModules reads the inherited ModuleAssemblyInfo, so ReadModules must run first; its
        /// returned collection is not used here. The preview check comes last because it inspects
        /// the modules that LoadModules recorded.
        /// </summary>
        private void StartLoadingProcess()
        {
            try
            {
                ReadModules();
                LoadModules();
                UpdateUserSupportsPreviewIfMissingModules();
            }
            catch(Exception exception)
            {
                // Marking the state Unloaded keeps OnConnectionReady from notifying modules after
                // a failed load.
                _modulesState = ClientFeatureModuleManagerModulesState.Unloaded;
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                    $"At {nameof(StartLoadingProcess)}", exception);
            }
        }

        /// <summary>
        /// Forces SupportsPreview to false when either fixed module is absent from
        /// FeatureModuleBases; it never sets it to true. With an empty list, All returns true for
        /// both checks, so both count as missing and the value becomes false.
        /// </summary>
        private void UpdateUserSupportsPreviewIfMissingModules()
        {
            try
            {
                var featureModulesBases = FeatureModuleBases.CloneCollectionWithLock();
                var isRemoteViewMissing = featureModulesBases.All(x => x.ModuleInfo.Id != Guid.Parse("964767AA-99E7-42ff-BD0B-B2A030EB5658"));
                var isScreenSharingModuleMissing = featureModulesBases.All(x => x.ModuleInfo.Id != Guid.Parse("6E74DE91-1458-4793-9110-50DD087E6FCF"));
                if (isRemoteViewMissing || isScreenSharingModuleMissing)
                {
                    var defaultValue = false;
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Fatal, GetType().Name,
                        $"At {nameof(UpdateUserSupportsPreviewIfMissingModules)} " +
                        $"{(isRemoteViewMissing ? ", RemoteView is missing" : "")} " +
                        $"{(isScreenSharingModuleMissing ? ", ScreenSharing is missing" : "")}, " +
                        $"therefore Client's {nameof(IClientSessionContext.MyUserInfo)} {nameof(UserInfo.SupportsPreview)}" +
                        $" set to default value: {defaultValue}.");
                    ClientCoreRuntimeContext.Instance.SessionContext.MyUserInfo.SupportsPreview = defaultValue;
                }
            }
            catch (Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                    $"At {nameof(UpdateUserSupportsPreviewIfMissingModules)}, exception will not propagate further.", exception);
            }
        }

        // HTML
        private void RequestHtmlModules()
        {
            // Sends a ModuleConfigurationRequest, serialized with the shared command serializer. A
            // send failure is only logged; nothing retries it.
            var request = new ModuleConfigurationRequest(ClientCoreRuntimeContext.Instance.CommandSerializer);

            if(!ClientCoreRuntimeContext.Instance.MessageSender.TrySendMessage(request.ToMessage()))
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Error, "LoadHtmlModules", "Error sending HTML modules request");
            }
        }

        /// <summary>
        /// Messages go to the base handler first, and if it consumes them nothing else happens.
        /// Otherwise the message is delivered only to the registered HTML plugin whose id equals
        /// TargetModuleId and whose page has finished loading; the rest are dropped.
        /// </summary>
        private void ProcessMessageReceived(Message messageReceived)
        {
            try
            {
                // "This will dispatch the Modules load request from a core module to the rest of the world"
                if (base.MessageReceived(messageReceived)) return;

                var htmlModules = HtmlModules.CloneCollectionWithLock();
                var holder = htmlModules.FirstOrDefault(x => x.Information.Info.Id == messageReceived.TargetModuleId);

                if (holder == null || !holder.IsLoaded) return;

                ClientCoreRuntimeContext.Instance.DispatcherHelper.BeginInvokeAction(() =>
                    {
                        // "The message is for the current plugin, pass it along"
                        string dataBase64 = Convert.ToBase64String(messageReceived.Data);

                        // The page receives these six fields as JSON, with the payload in base64
                        // and DataType as an integer. For example, Data bytes 1, 2, 3 arrive as
                        // Base64Data AQID.
                        var publicClassIpcForPlugin = new
                        {
                            Base64Data = dataBase64,
                            TargetId = messageReceived.TargetId,
                            DataType = (int)messageReceived.DataType,
                            Priority = messageReceived.Priority,
                            SourceId = messageReceived.SourceId,
                            SourceModuleId = messageReceived.SourceModuleId
                        };

                        string jsonSerialized;
                        try
                        {
                            jsonSerialized = JsonConvert.SerializeObject(publicClassIpcForPlugin);
                        }
                        catch(Exception exception)
                        {
                            string message = $"At {nameof(ProcessMessageReceived)}," +
                                $" Serializing to Json the {nameof(MessageReceived)}," +
                                $" {nameof(HtmlModuleHolder)} name: {holder.Information?.Info?.Name}.";
                            ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, message, exception);
                            return;
                        }

                        try
                        {
                            // Browser is the WebBrowser that Browser_LoadCompleted moved into the
                            // holder control, and onMessage receives the JSON text as its only
                            // argument.
                            holder.BrowserControl.Browser.InvokeScript("onMessage", jsonSerialized);
                        }
                        catch (Exception exception)
                        {
                            string message = $"At {nameof(ProcessMessageReceived)}," +
                                $" calling InvokeScript onMessage," +
                                $" {nameof(HtmlModuleHolder)} name: {holder.Information?.Info?.Name}.";
                            ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, message, exception);
                        }
                    },
                    exception =>
                    {
                        ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                                $"At {nameof(ProcessMessageReceived)}," +
                                $" parse bytes to encode as base64 the {nameof(MessageReceived)}," +
                                $" {nameof(HtmlModuleHolder)} name: {holder.Information?.Info?.Name}.", exception);
                    }
                );
            }
            catch (Exception exception)
            {
                string uiMessage = $"At {nameof(ProcessMessageReceived)}," +
                    $" Error receiving message onCompleteMessage to HTML modules, please check the" +
                    $" stack trace on telemetry logs";
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, uiMessage, exception);
            }
        }

        /// <summary>
        /// The module id is stored as the control's Tag, so WebBrowserClosed can find the holder
        /// from the control alone.
        /// </summary>
        private void ConfigureBrowserControl(HtmlModuleHolder holder)
        {
            holder.BrowserControl = new HtmlModuleHolderControl();
            holder.BrowserControl.Tag = holder.Information.Info.Id;
            //Allow to run java script and accept js calls
            ForceToRenderBrowserControl(holder);
        }

        /// <summary>
        /// Builds the page's WebBrowser and exposes the plugin's JsLibrary to page script as
        /// ObjectForScripting. The browser is placed in a 1x1 minimized window so that it is part
        /// of a shown window while it loads. Browser_LoadCompleted later moves it into the holder
        /// control and closes that window.
        /// </summary>
        private void ForceToRenderBrowserControl(HtmlModuleHolder holder)
        {
            var webBrowser = new WebBrowser();
            webBrowser.Tag = holder.Information.Info.Id;
            webBrowser.LoadCompleted += Browser_LoadCompleted;
            // The library receives the user id current at this moment; later changes to
            // MyUserInfo.Id are not passed to it here.
            holder.JsLibrary = new JsLibrary(
                holder.Information.Info.Id,
                holder.Information.Info.Name, ClientCoreRuntimeContext.Instance.SessionContext.MyUserInfo.Id,
                ClientCoreRuntimeContext.Instance,
                webBrowser
            );

            webBrowser.ObjectForScripting = holder.JsLibrary;

            if (holder.Information.FeatureModuleType == FeatureModuleType.Embedded)
            {
                // Embedded modules render the stored HTML string. The Navigating handler added
                // next cancels navigation events raised after it is attached, which keeps the page
                // from leaving that content.
                webBrowser.NavigateToString(holder.Information.HtmlContentOrUrl);
                webBrowser.Navigating += WebBrowser_Navigating;
            }
            else
            {
                try
                {
                    // An invalid URL throws here and is logged. No page loads in that case, so
                    // LoadCompleted never fires and the holder stays not loaded.
                    webBrowser.Navigate(new System.Uri(holder.Information.HtmlContentOrUrl));
                }
                catch(Exception exception)
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                        $"At {nameof(ForceToRenderBrowserControl)}, failed to process URL of the HTML module" +
                        $" (Name: {holder.Information.Info.Name}).",
                        exception);
                }
            }

            // The temporary window is shown on the dispatcher; Browser_LoadCompleted finds it
            // through the browser's parent and closes it.
            ClientCoreRuntimeContext.Instance.DispatcherHelper.BeginInvokeAction(() =>
            {
                var w = new Window();
                var stackPanel = new StackPanel { Orientation = System.Windows.Controls.Orientation.Vertical };
                stackPanel.Children.Add(webBrowser);
                w.Content = stackPanel;
                w.Width = 1;
                w.Height = 1;
                w.WindowState = WindowState.Minimized;
                w.Show();
            },
            exception =>
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                        $"At {nameof(ForceToRenderBrowserControl)}, creating Window for {nameof(HtmlModuleHolder)} " +
                        $"{holder.Information?.Info?.Name}", exception);
            });
        }

        /// <summary>
        /// Subscribed only for embedded modules, and it cancels every navigation it sees.
        /// </summary>
        private void WebBrowser_Navigating(object sender, Navigation.NavigatingCancelEventArgs e)
        {
            e.Cancel = true;
        }

        /// <summary>
        /// Runs once per browser: it unsubscribes itself, finds the holder through the Tag guid,
        /// moves the browser out of the temporary panel into row 1 of the holder grid, and requests
        /// a Permanent display allocation. It then closes the temporary window.
        /// </summary>
        private void Browser_LoadCompleted(object sender, Navigation.NavigationEventArgs e)
        {
            try
            {
                var browser = sender as WebBrowser;
                // A sender that is not a WebBrowser gives null, which is not a Guid, so the
                // handler returns.
                if (browser?.Tag is Guid == false)
                    return;

                // Unsubscribing first keeps later page loads, such as links followed inside a URL
                // module, from reparenting and allocating again.
                browser.LoadCompleted -= Browser_LoadCompleted;

                Guid moduleId = (Guid)browser.Tag;
                var htmlModules = HtmlModules.CloneCollectionWithLock();
                var htmlModuleHolder = htmlModules.FirstOrDefault(x => x.Information.Info.Id == moduleId);
                if (htmlModuleHolder == null)
                    return;

                ClientAllocationInfo clientAllocationInfo = new ClientAllocationInfo();
                htmlModuleHolder.BrowserControl.Closed += WebBrowserClosed;
                clientAllocationInfo.ModuleOwnerId = htmlModuleHolder.Information.Info.Id;
                clientAllocationInfo.Tag = htmlModuleHolder.Information.Info.Id;
                clientAllocationInfo.ViewType = ClientDisplayViewType.Permanent;

                // A WPF element can have only one parent, so the browser must leave the temporary
                // panel before it is added to the grid.
                var row = browser.Parent as Panel;
                row?.Children.Remove(browser);

                htmlModuleHolder.BrowserControl.GridHolder.Children.Add(browser);
                Grid.SetRow(browser, 1);

                htmlModuleHolder.BrowserControl.Browser = browser;
                ClientCoreRuntimeContext.Instance.DisplayManager.AllocateUiInClientDisplayAsync(htmlModuleHolder.BrowserControl, clientAllocationInfo, AllocateCallbackForHtmlWebBrowser);

                if (row == null)
                    return;

                // The panel is still inside the temporary window after the browser is removed, so
                // its window can still be found and closed.
                Window parentWindow = Window.GetWindow(row);
                parentWindow?.Close();
            }
            catch (Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                    $"At {nameof(Browser_LoadCompleted)}", exception);
            }
        }

        /// <summary>
        /// Builds the plugin's button and requests its allocation as an HtmlButton view;
        /// AllocateCallbackForHtmlButton then records the ButtonView. A module without image data
        /// gets SetIcon(null).
        /// </summary>
        private void ConfigureButtonIcon(HtmlModuleHolder holder)
        {
            holder.HtmlIcon = Presenter.GetHtmlIconView();

            try
            {
                byte[] icon = null;
                if (holder.Information.Image?.Data != null)
                {
                    icon = holder.Information.Image.Data;
                }
                holder.HtmlIcon.SetIcon(icon);
                // A fixed prefix is removed from the display name for the label, and names without
                // it are unchanged. A null Name throws, which is logged, but the allocation below
                // still runs.
                holder.HtmlIcon.SetText(holder.Information.Info.Name.Replace("Intel Alrovel® Plugin for ", string.Empty));
            }
            catch(Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException("UpdateHtmlModules",
                    "Error setting HTML module image for button", exception);
            }

            // The module id on the icon is how OnHtmlButtonClicked finds the holder again when the
            // button is clicked.
            holder.HtmlIcon.ModuleId = holder.Information.Info.Id;
            holder.HtmlIcon.HtmlButtonClicked += OnHtmlButtonClicked;

            // Allocate HtmlButtonIcon
            var clientAllocationInfo = new ClientAllocationInfo();
            clientAllocationInfo.ModuleOwnerId = holder.Information.Info.Id;
            clientAllocationInfo.FriendlyName = holder.Information.Info.Name;
            clientAllocationInfo.Tag = holder.Information.Info.Id;
            clientAllocationInfo.ViewType = ClientDisplayViewType.HtmlButton;

            ClientCoreRuntimeContext.Instance.DisplayManager.AllocateUiInClientDisplayAsync(
                Presenter.ToFrameworkElement(holder.HtmlIcon),
                clientAllocationInfo, AllocateCallbackForHtmlButton);
        }

        /// <summary>
        /// Closing the browser control only hides the plugin's views; the holder stays registered
        /// and can be shown again from its button.
        /// </summary>
        private void WebBrowserClosed(object sender, EventArgs eventArgs)
        {
            try
            {
                var htmlModuleControl = sender as HtmlModuleHolderControl;
                if (htmlModuleControl?.Tag is Guid == false)
                    return;

                Guid moduleId = (Guid)htmlModuleControl.Tag;
                var htmlModules = HtmlModules.CloneCollectionWithLock();
                var htmlModuleHolder = htmlModules.FirstOrDefault(x => x.Information.Info.Id == moduleId);
                if (htmlModuleHolder != null)
                {
                    HideHtmlModule(htmlModuleHolder);
                }
            }
            catch (Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                    $"At {nameof(WebBrowserClosed)}", exception);
            }
        }

        /// <summary>
        /// Shows the plugin's permanent browser view. If the browser view has not been allocated
        /// yet, WebBrowserView is null, and the resulting exception is logged under the module's
        /// name.
        /// </summary>
        private void OnHtmlButtonClicked(object sender, EventArgs ev)
        {
            try
            {
                var button = sender as HtmlIcon;
                if (button == null)
                    return;

                Guid moduleId = button.ModuleId;
                var modules = HtmlModules.CloneCollectionWithLock();
                var module = modules.FirstOrDefault(x => x.Information.Info.Id == moduleId);
                if (module == null)
                    return;

                try
                {
                    ClientCoreRuntimeContext.Instance.DisplayManager.SetDisplayViewVisible(module.WebBrowserView.Id, ClientDisplayViewType.Permanent);
                }
                catch (Exception exception)
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogException(module.Information.Info.Name,
                        "Error when we tried to show the HTML module", exception);
                }
            }
            catch (Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                    $"At {nameof(OnHtmlButtonClicked)}", exception);
            }
        }

        /// <summary>
        /// Calls the named JavaScript function on every loaded page, passing e serialized by
        /// Json.NET as the only argument. A failure on one page is logged with that plugin's name
        /// and does not stop delivery to the others.
        /// </summary>
        private void InvokeScript(object e, string functionJs)
        {
            try
            {
                var htmlModules = HtmlModules.CloneCollectionWithLock();
                foreach (var htmlItem in htmlModules)
                {
                    try
                    {
                        if (htmlItem.IsLoaded)
                        {
                            htmlItem.BrowserControl.Browser.InvokeScript(functionJs, JsonConvert.SerializeObject(e));
                        }
                    }
                    catch(Exception exception)
                    {
                        string uiMessage = $"Error calling {functionJs} to HTML modules, please check the" +
                            $" stack trace on telemetry logs";
                        ClientCoreRuntimeContext.Instance.LogManager.LogException(htmlItem.Information.Info.Name, uiMessage, exception);
                    }
                }
            }
            catch(Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                    $"At {nameof(InvokeScript)}, Error calling jsFunction {functionJs} to HTML modules", exception);
            }
        }

        #endregion
    }
}
