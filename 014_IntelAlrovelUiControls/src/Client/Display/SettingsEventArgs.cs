/*
 * Carries the form's settings to handlers of the settings-updated event.
 */
using System;

namespace Intel.Alrovel.UiControls.Client.Display;

public class SettingsEventArgs : EventArgs
{
	/// <summary>
	/// Filled from the form's current field values when Save is clicked.
	/// </summary>
	public SettingsInfo SettingsInformation { get; set; }
}
