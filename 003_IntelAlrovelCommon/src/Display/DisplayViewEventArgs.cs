using System;

namespace Intel.Alrovel.Common.Display
{
    /// <summary>
    ///     This is a DisplayViewArgs
    /// </summary>
    public class DisplayViewEventArgs : EventArgs
    {
        /// <summary>
        ///     Gets or sets the view.
        /// </summary>
        public DisplayView View { get; set; }
    }
}
