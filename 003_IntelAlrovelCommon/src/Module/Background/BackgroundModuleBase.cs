using System.Collections.Generic;
using Intel.Alrovel.Common.Context.Hub;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.Common.Display.Hub;
using Intel.Alrovel.Common.Module.Common;

namespace Intel.Alrovel.Common.Module.Background
{
    /// <summary>
    /// Instances from this class are able to manage the visibility in the innovation
    /// for a given module. To make the module able to be hidden from the Alrovel innovation
    /// this class contains all the methods that are resposible for manipulate this visibility.
    /// </summary>
    public abstract class BackgroundModuleBase : ModuleBase, IBackgroundModuleBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BackgroundModuleBase" /> class.
        /// </summary>
        /// <param name="currentModuleRuntimeContext">The current module runtime context.</param>
        protected BackgroundModuleBase(IHubModuleRuntimeContext currentModuleRuntimeContext) : base(
            currentModuleRuntimeContext)
        {
            // This property hides the base RuntimeContext with the hub-typed context; both refer
            // to the same object here. The parameterless constructor leaves this get-only property
            // null for good.
            RuntimeContext = currentModuleRuntimeContext;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BackgroundModuleBase" /> class.
        /// </summary>
        protected BackgroundModuleBase()
        {
            // Parameterless constructor for MarshalByRefObjectBase
        }

        /// <summary>
        /// Contains the context for making data managment and MO/UP communication. 
        /// </summary>
        public IHubModuleRuntimeContext RuntimeContext { get; }

        /// <summary>
        /// Makes this module on when the innovation is running.
        /// </summary>
        public abstract void BackgroundActive();

        /// <summary>
        /// Makes this module off in the innovation.
        /// </summary>
        public abstract void BackgroundInactive();

        /// <summary>
        /// Updates the Core Background properties on this module.
        /// </summary>
        /// <param name="coreBackgroundProperties">The core background properties.</param>
        public abstract void OnCoreBackgroundPropertiesUpdated(
            Dictionary<CoreBackgroundProperties, string> coreBackgroundProperties);

        /// <summary>
        /// Updates the core background instructions pin.
        /// </summary>
        /// <param name="property">The property.</param>
        public abstract void OnCoreBackgroundInstructionsPinUpdated(KeyValuePair property);

        /// <summary>
        /// Activates the background of a PhysicalDisplay <see cref="PhysicalDisplay"/>.
        /// </summary>
        /// <param name="physicalDisplay">
        /// Contains all the information about the physical display.
        /// </param>
        public virtual void OnPartialBackgroundActive(PhysicalDisplay physicalDisplay)
        {
            // It is empty on purpose.
        }

        /// <summary>
        /// Disables the background of the PhysicalDisplay <see cref="PhysicalDisplay"/>.
        /// </summary>
        /// <param name="physicalDisplay">
        /// Contains all the information about the physical display.
        /// </param>
        public virtual void OnPartialBackgroundInactive(PhysicalDisplay physicalDisplay)
        {
            // It is empty on purpose.
        }
    }
}
