/*
 * Replies to a ModuleConfigurationRequest with the module list of the peer-to-peer module manager,
 * sent straight through MessageSender to the requesting peer's SourceId.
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
            // The request is deserialized, but none of its fields affect the reply.
            var commandRequest = CommandSerializer.Deserialize<ModuleConfigurationRequest>(messageReceived.Data);
            var commandResponse = new ModuleConfigurationResponse(CommandSerializer);

            // When ModuleManager is not a PeerToPeerModuleManager the cast yields null, and the
            // response is still sent with Modules left at the response's default value.
            var pp2ModuleManager = PeerToPeerManager.Instance.ModuleManager as PeerToPeerModuleManager;

            if (pp2ModuleManager != null) commandResponse.Modules = pp2ModuleManager.ModulesInformation;

            Message configurationResponse = commandResponse.ToMessage();
            configurationResponse.TargetId = messageReceived.SourceId;
            PeerToPeerManager.Instance.MessageSender.TrySendMessage(configurationResponse);
        }
    }
}
