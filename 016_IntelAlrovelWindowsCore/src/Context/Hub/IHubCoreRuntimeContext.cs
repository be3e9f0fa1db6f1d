/*
 * Hub-side runtime context that extends the shared core context with hub display, session,
 * configuration, sensor, preview, background and feature-module services, hub device info and a
 * room capacity setting.
 */
using Intel.Alrovel.Windows.Core.Configuration.Hub;
using Intel.Alrovel.Windows.Core.Display.Hub;
using Intel.Alrovel.Windows.Core.Module.Background;
using Intel.Alrovel.Common.Sensor;
using Intel.Alrovel.Windows.Core.Preview.Hub;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Windows.Core.Module.Feature.Hub;

namespace Intel.Alrovel.Windows.Core.Context.Hub
{
    public interface IHubCoreRuntimeContext : ICoreRuntimeContext
    {
        /// <summary>
        /// The interface places no bound on this int.
        /// </summary>
        int RoomCapacityAllowedPercentage { get; set; }
        IHubCoreDisplayManager DisplayManager { get; set; }

        IHubCoreSessionContext SessionContext { get; set; }
        BackgroundModuleManager BackgroundModuleManager { get; set; }
        
        /// <summary>
        /// Hides the base ConfigurationManager, which has the type ICoreConfigurationManager. The
        /// reference's static type decides which property is reached.
        /// </summary>
        IHubCoreConfigurationManager ConfigurationManager { get; set; }
        
        ISensorManager SensorManager { get; set; }
        
        IHubCorePreviewManager HubCorePreviewManager { get; set; }

        /// <summary>
        /// Separate from the get-only PairingMode inherited from ICoreRuntimeContext. This one has
        /// a setter.
        /// </summary>
        PairingMode ClientPairingMode { get; set; }

        /// <summary>
        /// Hides the base FeatureModuleManager of type IFeatureModuleManager. Code holding an
        /// ICoreRuntimeContext reference sees the base property instead.
        /// </summary>
        IHubFeatureModuleManager FeatureModuleManager { get; set; }

        IHubDeviceInfo DeviceInfo { get; set; }
    }
}
