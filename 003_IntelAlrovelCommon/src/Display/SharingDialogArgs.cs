using System;
using System.Collections.ObjectModel;

namespace Intel.Alrovel.Common.Display
{
    /// <summary>
    /// Represents a SharingDialogArgs
    /// </summary>
    /// <seealso cref="EventArgs" />
    public class SharingDialogArgs : EventArgs
    {
        /// <summary>
        /// The default constructor.
        /// </summary>
        public SharingDialogArgs()
        {
            // Starts empty so callers can add targets without a null check.
            TargetDisplayIds = new Collection<Guid>();
        }

        /// <summary>
        /// Shows if the request is cancelled.
        /// </summary>
        public bool RequestCancelled { get; set; }

        /// <summary>
        /// Gets the TakeOverToken
        /// </summary>
        /// <value>
        /// The take over token.
        /// </value>
        public TakeOverToken TakeOverToken { get; set; }

        /// <summary>
        /// Gets the Collection of Guids
        /// </summary>
        /// <value>
        /// The target display ids.
        /// </value>
        public Collection<Guid> TargetDisplayIds { get; set; }
    }
}
