using System;
using System.Collections.ObjectModel;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Module.Common;
using Intel.Alrovel.Windows.Core.Module.Common;

namespace Intel.Alrovel.Windows.Core.Module.Feature.Hub
{
    /// <summary>
    ///     Feature module manager interface for the second endpoint connected like the hub or host side, also
    ///     with the API for TriggerMenu(htmlControls)* and Action
    ///     (In a future could be the access to PresentationStream.
    ///     Used for exposing methods to the third party modules or Core components running in the Hub-Side.
    ///     Also this interface contains the API to access specific properties and methods for the second
    ///     endpoint module manager (Hub).
    /// </summary>
    public interface IHubFeatureModuleManager : IFeatureModuleManager
    {
        /// <summary>
        ///     Gets the Module Information full of all the loaded modules.
        /// </summary>
        Collection<ModuleFullInfo> ModulesInformation { get; }

        /// <summary>
        ///     Gets the Module Host Base instance to facilitate interoperability with the
        ///     Core components like Module Actions.
        /// </summary>
        IModuleRuntimeContext RuntimeContext { get; }

        /// <summary>
        /// Gets the list of HTML trigger menu modules that are supported for a given userInfo 
        /// based on the licenses collection inside of it
        /// </summary>
        /// <param name="userInfo">The userInfo to retrieve its supported modules</param>
        /// <returns>HTML trigger menu modules collection or null if no list of modules was created yet.</returns>
        Collection<ModuleFullInfo> GetUserSupportedModules(UserInfo userInfo);

        /// <summary>
        /// Gets the module that the user is supporting from the license, if the module
        /// is not found, then null will be returned
        /// </summary>
        /// <param name="userInfo">the user</param>
        /// <param name="moduleId">the module to look</param>
        /// <returns>ModuleFullInfo if it's found, then it will be returned otherwise null</returns>
        ModuleFullInfo GetUserSupportedModule(UserInfo userInfo, Guid moduleId);

        /// <summary>
        /// Re-evaluates the supported modules for the given userId and checks whether the list
        /// still reflects the module availability based on the userInfo licenses. If not, a
        /// send to the client is trigger.
        /// </summary>
        /// <param name="userInfo">The user to re-evaluate.</param>
        void TrySendModuleStatusChangedOfSupportedModules(UserInfo userInfo);

        /// <summary>
        /// Called when the configuration loader of the hub finishes the process
        /// </summary>
        /// <param name="sender">Who is calling this event</param>
        /// <param name="eventArgs">Arguments for this event</param>
        void OnConfigurationLoaded(Object sender, EventArgs eventArgs);
    }
}
