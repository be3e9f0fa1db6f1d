using System.Collections.Generic;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Context.Hub;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Display.Hub;
using Intel.Alrovel.Common.Module.Common;
using Intel.Alrovel.Common.Display;

namespace Intel.Alrovel.Common.Module.Background
{
    /// <summary>
    /// Background modules get the hub runtime context instead of the generic one.
    /// </summary>
    public interface IBackgroundModuleBase : IModuleBase
    {
        /// <summary>
        /// The runtime context for the background module
        /// </summary>
        IHubModuleRuntimeContext RuntimeContext { get; }

        /// <summary>
        /// Called right before the background is shown on Hub.
        /// </summary>
        void BackgroundActive();

        /// <summary>
        /// Called right before the background on Hub is hidden (most of the time because a session starts).
        /// </summary>
        void BackgroundInactive();

        /// <summary>
        /// Execute function OnCoreBackgroundPropertiesUpdated in PresentationViewModel
        /// </summary>
        void OnCoreBackgroundPropertiesUpdated(Dictionary<CoreBackgroundProperties, string> coreBackgroundProperties);

        /// <summary>
        /// Called when the core background pin is changed.
        /// </summary>
        /// <param name="property">The new value of the pin.</param>
        void OnCoreBackgroundInstructionsPinUpdated(KeyValuePair property);

        /// <summary>
        /// Called when the partial background is active.
        /// </summary>
        void OnPartialBackgroundActive(PhysicalDisplay physicalDisplay);

        /// <summary>
        /// Called when the partial background is inactive.
        /// </summary>
        void OnPartialBackgroundInactive(PhysicalDisplay physicalDisplay);
    }
}
