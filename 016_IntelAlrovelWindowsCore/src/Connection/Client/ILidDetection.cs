using System;

namespace Intel.Alrovel.Windows.Core.Connection.Client
{
    /// <summary>
    /// The lid detection interface.
    /// </summary>
    public interface ILidDetection
    {
        /// <summary>
        /// The Lid Close event.
        /// </summary>
        event EventHandler LidClose;

        /// <summary>
        /// The Lid Open event.
        /// </summary>
        event EventHandler LidOpen;
    }
}
