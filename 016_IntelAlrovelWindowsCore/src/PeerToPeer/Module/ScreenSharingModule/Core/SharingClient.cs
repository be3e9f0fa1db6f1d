using System;
using Intel.Alrovel.Common.Module.Common;
using Intel.Alrovel.Windows.Core.PeerToPeer.Module.ScreenSharingModule.Streamer;

namespace Intel.Alrovel.Windows.Core.PeerToPeer.Module.ScreenSharingModule.Core
{
    /// <summary>
    /// SharingClient class.
    /// </summary>
    /// <seealso cref="T:Intel.Alrovel.Common.Module.Common.MarshalByRefObjectBase" />
    public class SharingClient : MarshalByRefObjectBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SharingClient"/> class.
        /// </summary>
        /// <param name="uniqueId">The unique identifier.</param>
        /// <param name="streamer">The streamer.</param>
        public SharingClient(Guid uniqueId, IPeerToPeerStreamer streamer)
        {
            UniqueClientId = uniqueId;

            var currentStreamer = streamer as PeerToPeerRftStreamer;

            if (currentStreamer != null)
            {
                CurrentStreamer = currentStreamer;
            }

            Streamer = streamer;
        }

        /// <summary>
        ///     Gets the unique client identifier.
        /// </summary>
        /// <value>
        ///     The unique client identifier.
        /// </value>
        public Guid UniqueClientId { get; }

        /// <summary>
        ///     Gets the current streamer.
        /// </summary>
        /// <value>
        ///     The current streamer.
        /// </value>
        public PeerToPeerRftStreamer CurrentStreamer { get; }

        /// <summary>
        ///     Gets the streamer.
        /// </summary>
        /// <value>
        ///     The streamer.
        /// </value>
        public IPeerToPeerStreamer Streamer { get; }
        
        /// <summary>
        ///     Gets or sets a value indicating whether [remote annotations is allowed].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [remote annotations is allowed]; otherwise, <c>false</c>.
        /// </value>
        public bool AllowRemoteAnnotations { get; set; }
    }
}
