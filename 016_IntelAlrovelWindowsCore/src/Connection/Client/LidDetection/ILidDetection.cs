using System;

namespace Intel.Alrovel.Windows.Core.Connection.Client.LidDetection
{
    /// <summary>
    /// Source of lid close and open events; the client connection manager subscribes to LidClose.
    /// </summary>
    public interface ILidDetection
    {
        /// <summary>
        /// Occurs when lid close.
        /// </summary>
        event EventHandler LidClose;

        /// <summary>
        /// Occurs when lid open.
        /// </summary>
        event EventHandler LidOpen;
    }
}
