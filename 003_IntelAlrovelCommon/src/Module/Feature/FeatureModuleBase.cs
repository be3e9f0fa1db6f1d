using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Module.Common;

namespace Intel.Alrovel.Common.Module.Feature
{
    /// <summary>
    ///     Represents a FeatureModuleBase
    /// </summary>
    /// <seealso cref="ModuleBase" />
    public abstract class FeatureModuleBase : ModuleBase
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="FeatureModuleBase" /> class.
        /// </summary>
        /// <param name="runtimeContext">The runtime context.</param>
        protected FeatureModuleBase(IModuleRuntimeContext runtimeContext) : base(runtimeContext)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="FeatureModuleBase" /> class.
        /// </summary>
        protected FeatureModuleBase()
        {
            // Parameterless constructor for MarshalByRefObjectBase
        }

        /// <summary>
        /// Gets the HTML URL or content.
        /// </summary>
        /// <value>
        /// The HTML URL or content.
        /// </value>
        public abstract string HtmlUrlOrContent { get; }

        /// <summary>
        /// Incoming message.
        /// </summary>
        /// <param name="message">The message.</param>
        public abstract void IncomingMessage(Message message);

        /// <summary>
        /// Sessions the key changed.
        /// </summary>
        /// <param name="sessionKey">The session key.</param>
        public abstract void SessionKeyChanged(KeyValuePair sessionKey);

        /// <summary>
        /// Users the connected.
        /// </summary>
        /// <param name="userInfo">The user information.</param>
        public abstract void UserConnected(UserInfo userInfo);

        /// <summary>
        /// User info changed
        /// </summary>
        /// <param name="userInfo">The user information.</param>
        public abstract void UserInfoChanged(UserInfo userInfo);

        /// <summary>
        /// Users the disconnected.
        /// </summary>
        /// <param name="userInfo">The user information.</param>
        public abstract void UserDisconnected(UserInfo userInfo);

        /// <summary>
        /// Hubs the connected.
        /// </summary>
        /// <param name="hubInfo">The hub information.</param>
        public abstract void HubConnected(HubInfo hubInfo);

        /// <summary>
        /// Hubs the information changed.
        /// </summary>
        /// <param name="hubInfo">The hub information.</param>
        public abstract void HubInfoChanged(HubInfo hubInfo);

        /// <summary>
        /// Hubs the disconnected.
        /// </summary>
        /// <param name="hubInfo">The hub information.</param>
        public abstract void HubDisconnected(HubInfo hubInfo);
        
        /// <summary>
        ///  Gets or sets FeatureModuleType
        /// </summary>
        public virtual FeatureModuleType FeatureModuleType { get; set; }
    }
}
