/*
 * Applies a configuration response to the client: it replaces the hub display list, passes the
 * message size to the message router, and then raises CommandReceived with the decoded response.
 */
using System;
using System.Collections.ObjectModel;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Context.Client;
using Intel.Alrovel.Windows.Core.Command.Core;

namespace Intel.Alrovel.Windows.Core.Command.Client.CommandReceiver
{
    class ConfigurationResponseReceiver : BaseCommandReceiver
    {
        public override event EventHandler<CommandBase> CommandReceived;

        public override void ProcessCommand(Message messageReceived)
        {
            const string commandName = "ConfigurationResponse";
            var configurationResponse = CommandSerializer.Deserialize<ConfigurationResponse>(messageReceived.Data);
            ClientCoreRuntimeContext.Instance.LogManager.LogMessage(
                LogLevel.Debug,
                GetType().Name,
                $"Processing {commandName} message received.{Environment.NewLine}{configurationResponse}");

            // A missing AvailableDisplays becomes an empty collection, so HubDisplays is never
            // assigned null from here.
            ClientCoreRuntimeContext.Instance.DisplayManager.HubDisplays = configurationResponse.AvailableDisplays ?? new Collection<PhysicalDisplay>();
            ClientCoreRuntimeContext.Instance.MessageRouter.UpdateMessageSize(configurationResponse.MessageSize);

            // The event fires after both updates, so subscribers already see the new displays and
            // message size.
            CommandReceived?.Invoke(commandName, configurationResponse);
        }
    }
}
