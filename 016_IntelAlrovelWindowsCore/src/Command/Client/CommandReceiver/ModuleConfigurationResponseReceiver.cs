/*
 * Decodes a module configuration response, hands its Modules list to the feature module manager,
 * and then raises CommandReceived.
 */
using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Context.Client;
using Intel.Alrovel.Windows.Core.Command.Core;

namespace Intel.Alrovel.Windows.Core.Command.Client.CommandReceiver
{
    class ModuleConfigurationResponseReceiver : BaseCommandReceiver
    {
        public override event EventHandler<CommandBase> CommandReceived;

        public override void ProcessCommand(Message messageReceived)
        {
            var moduleConfigResponse = CommandSerializer.Deserialize<ModuleConfigurationResponse>(messageReceived.Data);
            // Modules are applied before the event fires, so subscribers observe the updated
            // module set.
            ClientCoreRuntimeContext.Instance.FeatureModuleManager.UpdateHtmlModules(moduleConfigResponse.Modules);

            var commandName = "ModuleConfigurationResponse";

            CommandReceived?.Invoke(commandName, moduleConfigResponse);
        }
    }
}
