/*
 * Event data carrying the SettingsInfo that the Settings panel sends when settings are saved.
 */
using System;

namespace Intel.Alrovel.UiControls.Client.Display
{
    public class SettingsEventArgs : EventArgs
    {
        public SettingsInfo SettingsInformation { get; set; }
    }
}
