using System;
using System.Linq;
using Intel.Alrovel.Common.Command;
using System.Collections.ObjectModel;
using Intel.Alrovel.Windows.Core.Command;
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;

namespace Intel.Alrovel.Windows.Core.PeerToPeer.Command.CommandReceiver
{
    /// <summary>
    /// Provides receiver functionality for the ConfigurationRequest command
    /// </summary>
    internal class P2PConfigurationRequestReceiver : BaseCommandReceiver
    {
        /// <summary>
        /// Processes command
        /// </summary>
        /// <param name="messageReceived">Command to be processed</param>
        public override void ProcessCommand(Message messageReceived)
        {
            SendConfigurationResponse(messageReceived.SourceId);
        }

        /// <summary>
        /// Handles the DisplayManager.DisplaysChanged event.
        /// </summary>
        /// <param name="sender">DisplayManager who raised the event</param>
        /// <param name="e">Updated PhysicalDisplays</param>
        private void DisplayManager_DisplaysChanged(object sender, Collection<PhysicalDisplay> e)
        {
            foreach (var user in PeerToPeerManager.Instance.SessionContext.Users)
            {
                SendConfigurationResponse(user.Id);
            }
        }

        /// <summary>
        /// Prepares and sends a ConfigurationResponse to the specificed UserId
        /// </summary>
        /// <param name="targetUserId">Id of the User to send message</param>
        private void SendConfigurationResponse(Guid targetUserId)
        {
            var commandResponse = new ConfigurationResponse(CommandSerializer);

            commandResponse.AvailableDisplays = new Collection<PhysicalDisplay>();
            commandResponse.AvailableDisplays.Add(PeerToPeerManager.Instance.DisplayManager.ClientDisplays.FirstOrDefault(x => x.IsPrimary));
            commandResponse.MessageSize = PeerToPeerManager.Instance.MessageRouter.CurrentMessageSize;

            Message configurationResponseMessage = commandResponse.ToMessage();
            configurationResponseMessage.TargetId = targetUserId;
            PeerToPeerManager.Instance.MessageSender.TrySendMessage(configurationResponseMessage);
        }
    }
}
