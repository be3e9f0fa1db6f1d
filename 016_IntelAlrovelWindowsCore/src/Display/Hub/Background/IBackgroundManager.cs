/*
 * Contract for the hub background manager. It holds the default and current background modules,
 * the core background properties and the custom background assemblies, and moves a background
 * through load, activate, inactivate and unload steps. Its On* members take (sender, argument)
 * pairs for attaching to configuration, module and per-display events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.Common.Display.Hub;
using Intel.Alrovel.Common.Module.Background;
using Intel.Alrovel.Windows.Core.Context.Hub;
using Intel.Alrovel.Windows.Core.Module.Common;

namespace Intel.Alrovel.Windows.Core.Display.Hub.Background
{
    public interface IBackgroundManager
    {
        IHubCoreRuntimeContext RuntimeContext { get; }
        IBackgroundModuleBase DefaultBackgroundModule { get; }
        IBackgroundModuleBase CurrentBackgroundModule { get; }
        /// <summary>
        /// A mutable dictionary behind a getter: the reference is fixed, but its entries are not.
        /// </summary>
        Dictionary<CoreBackgroundProperties, string> CoreBackgroundProperties { get; }
        Collection<ModuleStartupInfo> CustomBackgroundAssemblies { get; }
        void LoadBackground();
        void UnloadBackground();
        void ActivateBackground();
        void InactivateBackground();
        void OnConnectionModulePropertyUpdated(object sender, KeyValuePair keyValuePair);
        void OnConfigurationLoaded(object sender, EventArgs eventArgs);
        void OnModuleCrashed(object sender, Guid moduleId);
        void OnModulesUpdated(object sender, EventArgs args);
        void OnPartialBackgroundActive(object sender, PhysicalDisplay physicalDisplay);
        void OnPartialBackgroundInactive(object sender, PhysicalDisplay physicalDisplay);
    }
}
