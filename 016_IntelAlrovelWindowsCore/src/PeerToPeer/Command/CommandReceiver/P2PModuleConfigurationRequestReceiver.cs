/*
 * Answers a module configuration request by replying to its sender with a
 * ModuleConfigurationResponse listing the modules known to the peer-to-peer module manager.
 */
using Intel.Alrovel.Windows.Core.PeerToPeer.Module;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Windows.Core.Command;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;

namespace Intel.Alrovel.Windows.Core.PeerToPeer.Command.CommandReceiver
{
    /// <summary>
    /// Handles the ModuleConfigurationRequest command
    /// </summary>
    internal class P2PModuleConfigurationRequestReceiver : BaseCommandReceiver
    {
        /// <summary>
        /// Processes the specified command
        /// </summary>
        /// <param name="messageReceived">Command to process</param>
        public override void ProcessCommand(Message messageReceived)
        {
            var commandRequest = CommandSerializer.Deserialize<ModuleConfigurationRequest>(messageReceived.Data);
            var commandResponse = new ModuleConfigurationResponse(CommandSerializer);

            // The module list is filled only when ModuleManager is a PeerToPeerModuleManager. For
            // any other manager, or none, the response goes out with Modules left at its default.
            var peerToPeerModuleManager = PeerToPeerManager.Instance.ModuleManager as PeerToPeerModuleManager;

            if (peerToPeerModuleManager != null) commandResponse.Modules = peerToPeerModuleManager.ModulesInformation;

            Message configurationResponse = commandResponse.ToMessage();
            configurationResponse.TargetId = messageReceived.SourceId;
            // The reply is sent through MessageSender.TrySendMessage rather than queued on
            // MessageRouter, and it is addressed back to the SourceId of the request.
            PeerToPeerManager.Instance.MessageSender.TrySendMessage(configurationResponse);
        }
    }
}
