using System;
using System.Collections.Generic;

namespace Intel.Alrovel.Common.Ui
{
    /// <summary>
    /// UxPropertiesUpdated carries a string; read the current values back from UxProperties.
    /// </summary>
    public interface ILookAndFeelManager
    {
        /// <summary>
        /// Notifies subscribers of updated UX Properties
        /// </summary>
        event EventHandler<string> UxPropertiesUpdated;

        /// <summary>
        /// Dictionary that holds the UX key-value pairs
        /// </summary>
        Dictionary<string, string> UxProperties { get; }
    }
}
