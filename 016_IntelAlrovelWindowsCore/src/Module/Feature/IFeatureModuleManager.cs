using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Windows.Core.Module.Common;

namespace Intel.Alrovel.Windows.Core.Module.Feature
{
    /// <summary>
    ///     Feature module manager, for own modules enabled in the product like ourselves
    ///     and the third parties. They will have their own events to use with the Hub/Client endpoint communication.
    /// </summary>
    public interface IFeatureModuleManager : IModuleManager
    {
        /// <summary>
        /// Event handler that runs when the set of available modules changes. Its signature lets it
        /// subscribe directly to an EventHandler event.
        /// </summary>
        void OnModulesUpdated(object sender, EventArgs args);
        /// <summary>
        ///     Read the message received and decide what to do with them
        /// </summary>
        /// <param name="messageReceived">message coming from the hub or client</param>
        /// <returns></returns>
        bool MessageReceived(Message messageReceived);

        /// <summary>
        /// Is called when the a moderation mode has changed
        /// </summary>
        /// <param name="sender">who is calling this method</param>
        /// <param name="e">the moderation mode</param>
        void OnModerationModeUpdated(object sender, ModerationMode e);

        /// <summary>
        /// Called when a lock session has been requested
        /// </summary>
        /// <param name="sender">who is sending this event</param>
        /// <param name="e">additional arguments for this event</param>
        void OnLockSession(Object sender, EventArgs e);

        /// <summary>
        /// Called when an Unlock session has been requested
        /// </summary>
        /// <param name="sender">who is sending this event</param>
        /// <param name="e">additional arguments for this event</param>
        void OnUnlockSession(Object sender, EventArgs e);
        /// <summary>
        /// Called when a user has been connected
        /// </summary>
        void OnUserConnected(Object sender, UserInfo e);
        /// <summary>
        /// Called when the information of the userInfo has changed
        /// </summary>
        void OnUserInfoChanged(Object sender, UserInfo e);
        /// <summary>
        /// Called when an user is disconnected from the session
        /// </summary>
        void OnUserDisconnected(Object sender, UserInfo e);
    }
}
