using System;
// ReSharper disable once RedundantUsingDirective - Keep to be added only when needed.

using System.Collections.Generic;
// ReSharper disable once RedundantUsingDirective - Keep to be added only when needed.

using System.Collections.ObjectModel;
// ReSharper disable once RedundantUsingDirective - Keep to be added only when needed.

// ReSharper disable once RedundantUsingDirective - Keep to be added only when needed.

using Intel.Alrovel.Common.Configuration;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Windows.Core.Manifest;

namespace Intel.Alrovel.Windows.Core.Configuration
{
    /// <summary>
    /// Client Core Configuration manager.
    /// </summary>
    public interface ICoreConfigurationManager : IConfigurationManager
    {
        /// <summary>
        /// Modules configured on Configuration server.
        /// </summary>
        Collection<ManifestJson> Modules { get; }

        /// <summary>
        /// Loads configuration synchronously.
        /// </summary>
        void LoadConfigurationSync();

        /// <summary>
        /// Get core properties.
        /// </summary>
        /// <returns>Properties</returns>
        List<ConfigurationProperty> GetCoreProperties();

        /// <summary>
        /// Get core property
        /// </summary>
        /// <param name="wantedKey"></param>
        /// <returns>Property</returns>
        KeyValuePair GetCoreProperty(string wantedKey);

        /// <summary>
        /// Called on connection ready.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="userInfo">User info.</param>
        void OnConnectionReady(object sender, UserInfo userInfo);

        /// <summary>
        /// Called on connection lost.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="userInfo">User info.</param>
        void OnConnectionLost(object sender, UserInfo userInfo);

        /// <summary>
        /// Called on session start.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args .</param>
        void StartSession(object sender, EventArgs e);

        /// <summary>
        /// Called on session end.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args .</param>
        void EndSession(object sender, EventArgs e);

        /// <summary>
        /// Raise ConfigurationLoaded event 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">EventArgs</param>
        void RaiseConfigurationLoaded(object sender, EventArgs e);

        /// <summary>
        /// Raise ModulesUpdated event 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">EventArgs</param>
        void RaiseModulesUpdated(object sender, EventArgs e);

        /// <summary>
        /// Raise ConfigurationUpdated event 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void RaiseConfigurationUpdated(object sender, EventArgs e);

        /// <summary>
        /// Called when the Alrovel Uri is loaded.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="eventArgs">Event args.</param>
        void OnAlrovelUriLoaded(object sender, EventArgs eventArgs);

        /// <summary>
        /// Updates the common property. 
        /// </summary>
        /// <param name="key"></param>
        void UpdateCommonProperty(KeyValuePair key);

        /// <summary>
        /// Raise CommonPropertiesUpdated event 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">EventArgs</param>
        void RaiseCommonPropertiesUpdated(object sender, EventArgs e);
    }
}
