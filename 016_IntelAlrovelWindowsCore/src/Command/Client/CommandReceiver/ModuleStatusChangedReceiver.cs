/*
 * Reacts to a module status change. A blocked module is unloaded. An unblocked module that is not
 * yet loaded triggers a ModuleConfigurationByModuleIdRequest for that module id, queued on the
 * message router. An unblocked module that is already loaded only produces a trace entry.
 */
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Context.Client;

namespace Intel.Alrovel.Windows.Core.Command.Client.CommandReceiver
{
    class ModuleStatusChangedReceiver : BaseCommandReceiver
    {
        public override void ProcessCommand(Message messageReceived)
        {
            ModuleStatusChanged response =
                CommandSerializer.Deserialize<ModuleStatusChanged>(messageReceived.Data);

            ClientCoreRuntimeContext.Instance.LogManager.LogMessage(
                LogLevel.Trace, GetType().Name, $"At ProcessCommand, received command {response}");

            // IsBlocked alone picks the branch. No loaded check is made before UnloadHtmlModule is
            // called.
            if (response.IsBlocked)
            {
                ClientCoreRuntimeContext.Instance.FeatureModuleManager.UnloadHtmlModule(response.ModuleId);
            }
            else
            {
                // Checking first avoids requesting configuration for a module that is already
                // loaded.
                if (ClientCoreRuntimeContext.Instance.FeatureModuleManager.IsHtmlModuleLoaded(response.ModuleId))
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(
                        LogLevel.Trace, GetType().Name, $"At ProcessCommand, module {response.ModuleId} already loaded");
                }
                else
                {
                    // The request carries only the module id and is built with this receiver's
                    // serializer.
                    var moduleConfigurationByIdRequest =
                        new ModuleConfigurationByModuleIdRequest(CommandSerializer)
                        { ModuleId = response.ModuleId };

                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(
                        LogLevel.Trace, GetType().Name,
                        $"At ProcessCommand, sending command {moduleConfigurationByIdRequest}");

                    var message = moduleConfigurationByIdRequest.ToMessage();
                    // This receiver never loads the module itself; loading is left to whichever
                    // receiver handles the configuration reply.
                    ClientCoreRuntimeContext.Instance.MessageRouter.TryEnqueueMessage(message);
                }
            }
        }
    }
}
