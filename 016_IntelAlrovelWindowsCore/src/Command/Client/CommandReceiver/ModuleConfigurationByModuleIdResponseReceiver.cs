/*
 * Handles the reply that carries a module's configuration. It deserializes the payload, writes the
 * response to the trace log, and asks the feature module manager to load the HTML module the reply
 * contains.
 */
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Context.Client;

namespace Intel.Alrovel.Windows.Core.Command.Client.CommandReceiver
{
    class ModuleConfigurationByModuleIdResponseReceiver : BaseCommandReceiver
    {
        public override void ProcessCommand(Message messageReceived)
        {
            ModuleConfigurationByModuleIdResponse response =
                CommandSerializer.Deserialize<ModuleConfigurationByModuleIdResponse>(messageReceived.Data);

            // The response is interpolated, so its ToString output is what appears in the trace
            // entry.
            ClientCoreRuntimeContext.Instance.LogManager.LogMessage(
                LogLevel.Trace, GetType().Name, $"At ProcessCommand, received command {response}");

            ClientCoreRuntimeContext.Instance.FeatureModuleManager.LoadHtmlModule(response.Module);
        }
    }
}
