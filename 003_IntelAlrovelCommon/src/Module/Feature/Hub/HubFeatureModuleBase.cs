using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Context.Hub;

namespace Intel.Alrovel.Common.Module.Feature.Hub
{
    /// <summary>
    ///     Represents a HubFeatureModuleBase
    /// </summary>
    /// <seealso cref="FeatureModuleBase" />
    public abstract class HubFeatureModuleBase : FeatureModuleBase
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="HubFeatureModuleBase" /> class.
        /// </summary>
        /// <param name="runtimeContext">The runtime context.</param>
        protected HubFeatureModuleBase(IModuleRuntimeContext runtimeContext) : base(runtimeContext)
        {
            // The cast yields null when the context is not a hub context, so RuntimeContext here
            // can be null while the base class still holds the original context.
            RuntimeContext = runtimeContext as IHubModuleRuntimeContext;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="HubFeatureModuleBase" /> class.
        /// </summary>
        protected HubFeatureModuleBase()
        {
            // Parameterless constructor for MarshalByRefObjectBase
        }

        /// <summary>
        /// Gets or sets IHubModuleRuntimeContext
        /// </summary>
        public IHubModuleRuntimeContext RuntimeContext { get; set; }
    }
}
