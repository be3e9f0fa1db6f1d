using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Core;

namespace Intel.Alrovel.Windows.Core.Command.Client
{
    /// <summary>
    /// Client-side command manager; adds core command notification and the hook that sets up
    /// routing once a connection to the hub is ready.
    /// </summary>
    public interface IClientCommandManager : ICommandManager
    {
        /// <summary>
        /// Raised when the core receives a command
        /// </summary>
        event EventHandler<CommandBase> CoreCommandReceived;
        
        /// <summary>
        /// Responsible for setting up the session context and routing messages
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="userInfo"></param>
        void OnConnectionReady(object sender, UserInfo userInfo);
    }
}
