/*
 * Extends the common hub display manager with handlers for configuration events and a method that
 * receives entered text.
 */
using System;
using Intel.Alrovel.Common.Display.Hub;

namespace Intel.Alrovel.Windows.Core.Display.Hub
{
    public interface IHubCoreDisplayManager : IHubDisplayManager
    {
        void OnVipConfigurationLoaded(object sender, EventArgs e);
        void OnConfigurationUpdated(object sender, EventArgs eventArgs);
        void CloseIfPassWasIntroduce(string text);
    }
}
