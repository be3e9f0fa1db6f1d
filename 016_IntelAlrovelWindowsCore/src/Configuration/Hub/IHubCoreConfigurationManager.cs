using System;
using Intel.Alrovel.Common.Command.Serialize;
using Intel.Alrovel.Common.Configuration;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Utilities;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;

namespace Intel.Alrovel.Windows.Core.Configuration.Hub
{
    /// <summary>
    /// Hub Core Configuration manager.
    /// </summary>
    public interface IHubCoreConfigurationManager : ICoreConfigurationManager
    {
        /// <summary>
        /// VIP client configuration loaded.
        /// </summary>
        event EventHandler VipConfigurationLoaded;
    }
}
