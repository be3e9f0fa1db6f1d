using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Context.Client;

namespace Intel.Alrovel.Common.Module.Feature.Client
{
    /// <summary>
    ///     Represents a ClientFeatureModuleBase
    /// </summary>
    /// <seealso cref="FeatureModuleBase" />
    public abstract class ClientFeatureModuleBase : FeatureModuleBase
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ClientFeatureModuleBase" /> class.
        /// </summary>
        /// <param name="runtimeContext">The runtime context.</param>
        protected ClientFeatureModuleBase(IModuleRuntimeContext runtimeContext) : base(runtimeContext)
        {
            // The cast yields null for a non-client context; this property then hides a non-null
            // base RuntimeContext of the broader type, so which one a caller sees depends on the
            // static type used.
            RuntimeContext = runtimeContext as IClientModuleRuntimeContext;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ClientFeatureModuleBase" /> class.
        /// </summary>
        protected ClientFeatureModuleBase()
        {
            // Parameterless constructor for MarshalByRefObjectBase
        }

        /// <summary>
        ///     Gets or sets IClientModuleRuntimeContext
        /// </summary>
        public IClientModuleRuntimeContext RuntimeContext { get; set; }
        
        /// <summary>
        /// Abstract method for on connection ready.
        /// </summary>
        /// <param name="hubInfo">Hub info is required.</param>
        public abstract void OnConnectionReady(UserInfo hubInfo);

        /// <summary>
        /// Abstract method for on connection lost.
        /// </summary>
        /// <param name="hubInfo">Hub info is required.</param>
        public abstract void OnConnectionLost(UserInfo hubInfo);
    }
}
