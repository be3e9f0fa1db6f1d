using System;
using System.Collections.ObjectModel;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Display.Client;
using Intel.Alrovel.Common.Module.Common;
using Intel.Alrovel.Windows.Core.Module.Common;

namespace Intel.Alrovel.Windows.Core.Module.Feature.Client
{
    /// <summary>
    ///     Represents the different status of this manager.
    /// </summary>
    public enum ClientFeatureModuleManagerModulesState
    {
        /// <summary>
        /// Zero is Unloaded, so a default-initialised state means no modules are loaded.
        /// </summary>
        Unloaded = 0,
        /// <summary>
        /// The transitional state between Unloaded and Loaded.
        /// </summary>
        Loading = 1,
        Loaded = 2
    }

    /// <summary>
    ///     Feature module manager interface for the fourth endpoint connected like the client, also with
    ///     the access to the TriggerMenu(htmlControls) and Action. Used for exposing methods to the third party modules or
    ///     Core components running in the Client-Side.
    ///     Also this interface contains the API to access specific properties and methods for the fourth endpoint module
    ///     manager(client).
    /// </summary>
    public interface IClientFeatureModuleManager : IFeatureModuleManager
    {
        /// <summary>
        /// Runs once the connection to the hub is ready and receives the connecting user's info.
        /// Module work that needs the hub should wait for this event.
        /// </summary>
        void OnConnectionReady(Object sender, UserInfo e);
        /// <summary>
        ///     Used when the Module information is updated from the Hub side so it the client
        ///     and update the user interface controls like the HTMLIcons.
        /// </summary>
        /// <param name="modules">The modules with the updated values.</param>
        void UpdateHtmlModules(Collection<ModuleFullInfo> modules);

        /// <summary>
        ///     This method will update the entire LEGACY Menu (a Button and List of Buttons) It will keep the LegacyTriggerMenu
        ///     Model.
        /// </summary>
        /// <param name="moduleId">The Module Identifier.</param>
        /// <param name="userId">User Identifier.</param>
        /// <param name="text">Text in the Menu.</param>
        /// <param name="image">Image Name to be show.</param>
        /// <returns></returns>
        bool UpdateToolMenu(Guid moduleId, Guid userId, String text, String image);

        /// <summary>
        ///     Activate an Blink on the DropDown Button belong to the trigger menu.
        /// </summary>
        /// <param name="moduleId">The module Id to which the Blink should be applied.</param>
        /// <param name="userId">The user ID to blink the menu.</param>
        /// <returns>True if the New Legacy Trigger Model was updated.</returns>
        bool BlinkMenuButton(Guid moduleId, Guid userId);

        /// <summary>
        ///     Set number of notification for each module.
        /// </summary>
        /// <param name="moduleId">Module Guid</param>
        /// <param name="number">Number of notifications for this module</param>
        /// <returns></returns>
        bool SetNumberNotification(Guid moduleId, int number);

        /// <summary>
        ///     Connection lost with the hub endpoint so unload all the ModuleInformation and releases all the Modules Proxies.
        /// </summary>
        void OnConnectionLost(Object sender, UserInfo e);

        #region HtmlControlsAllocationCallbacks

        /// <summary>
        ///     Callback to assign html buttons when accepted in the Client side.
        /// </summary>
        /// <param name="clientAllocationResult">The allocation status obtained from the Client.</param>
        void AllocateCallbackForHtmlButton(ClientAllocationResult clientAllocationResult);

        /// <summary>
        ///     Callback to assign html webbrowsers when accepted in the Client side.
        /// </summary>
        /// <param name="clientAllocationResult">The allocation status obtained from the Client.</param>
        void AllocateCallbackForHtmlWebBrowser(ClientAllocationResult clientAllocationResult);

        #endregion

        /// <summary>
        /// Determines whether the module is loaded or not.
        /// </summary>
        /// <param name="moduleId">Module ID</param>
        /// <returns>True if loaded, False if not loaded.</returns>
        bool IsHtmlModuleLoaded(Guid moduleId);

        /// <summary>
        /// Loads a HTML module on this Module Manager.
        /// </summary>
        /// <param name="module">Information related to the Module.</param>
        /// <returns>Possible result of the Loaded command.</returns>
        bool LoadHtmlModule(ModuleFullInfo module);

        /// <summary>
        /// Unloads and html module.
        /// </summary>
        /// <param name="moduleId">Module ID to unload.</param>
        /// <returns>true if was released correctly or false otherwise.</returns>
        bool UnloadHtmlModule(Guid moduleId);

        /// <summary>
        /// Start Desktop sharing
        /// </summary>
        void StartDesktopScreenSharing();

        /// <summary>
        /// Stop screen sharing
        /// </summary>
        void StopScreenSharing();

        /// <summary>
        /// Shows or hides the persistent preview disclaimer in the client interface.
        /// </summary>
        void UpdateVisibilityPreviewPersistentDisclaimer(bool isVisible);
    }
}
