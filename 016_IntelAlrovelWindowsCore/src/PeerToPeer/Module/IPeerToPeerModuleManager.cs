using Intel.Alrovel.Windows.Core.Module.Common;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Command;
using System;
using Intel.Alrovel.Common.Display;

namespace Intel.Alrovel.Windows.Core.PeerToPeer.Module
{
    /// <summary>
    /// Interface for PeerToPeerModuleManager.
    /// </summary>
    public interface IPeerToPeerModuleManager
    {
        /// <summary>
        /// Messages received from the hub or client.
        /// </summary>
        /// <param name="messageReceived">Message received.</param>
        /// <returns></returns>
        bool MessageReceived(Message messageReceived);

        /// <summary>
        /// Add a new presentation
        /// </summary>
        /// <param name="presentationId">Presentation id</param>
        /// <param name="userInfo">User info</param>
        void AddNewPresentation(Guid presentationId, UserInfo userInfo);

        /// <summary>
        /// Remove a presentation
        /// </summary>
        /// <param name="presentationId">Presentation id</param>
        void RemovePresentation(Guid presentationId);

        /// <summary>
        /// Remove all presentations
        /// </summary>
        void RemoveAllPresentations();

        /// <summary>
        /// Called when the info of a user has changed
        /// </summary>
        void OnUserInfoChanged(Object sender, UserInfo e);

        /// <summary>
        /// Called when the moderation mode has been changed
        /// </summary>
        void OnModerationModeUpdated(object sender, ModerationMode e);

        /// <summary>
        /// Called when a lock session is requested
        /// </summary>
        void OnLockSession(Object sender, EventArgs e);

        /// <summary>
        /// Called when an Unlock session is requested
        /// </summary>
        void OnUnlockSession(Object sender, EventArgs e);

        /// <summary>
        /// Send annotations
        /// </summary>
        void SendAnnotations(Guid userId, Stroke annotation);

        /// <summary>
        /// Current frame of a presentation, null when no streamer has that id
        /// </summary>
        byte[] GetScreenShot(Guid displayViewId);

        /// <summary>
        /// Disable annotations for this module
        /// </summary>
        void StopModules();

        /// <summary>
        /// Update remote annotations
        /// </summary>
        /// <param name="presentationId">Presentation id</param>
        /// <param name="enableRemoteAnnotations">True remote annotations are enable, false otherwise</param>
        void UpdateRemoteAnnotations(Guid presentationId, Boolean enableRemoteAnnotations);
    }
}
