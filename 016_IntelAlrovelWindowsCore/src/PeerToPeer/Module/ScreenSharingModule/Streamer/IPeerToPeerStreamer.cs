using System;
using System.Windows.Media.Imaging;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Display;

namespace Intel.Alrovel.Windows.Core.PeerToPeer.Module.ScreenSharingModule.Streamer
{
    /// <summary>
    /// Interface for a PeerToPeer Streamer
    /// </summary>
    public interface IPeerToPeerStreamer
    {
        #region Properties

        /// <summary>
        /// Gets or sets the cursor x position.
        /// </summary>
        double CursorX { get; set; }

        /// <summary>
        /// Gets or sets the cursor y position.
        /// </summary>
        double CursorY { get; set; }

        /// <summary>
        /// Gets or sets the original source id.
        /// </summary>
        Guid OriginalSourceId { get; set; }

        /// <summary>
        /// Gets the module instance.
        /// </summary>
        PeerToPeerManager RuntimeContext { get; }

        /// <summary>
        /// Gets the display view id from the client.
        /// </summary>
        Guid SimulatedDisplayViewId { get; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Start streamer
        /// </summary>
        void Start();

        /// <summary>
        /// Stop streamer
        /// </summary>
        void Stop();

        /// <summary>
        /// Incoming message.
        /// </summary>
        /// <param name="message">message content.</param>
        void IncomingMessage(Message message);

        /// <summary>
        /// Set size of capture rectangle.
        /// </summary>
        /// <param name="width">capture rectangle width.</param>
        /// <param name="height">capture rectangle height.</param>
        void SetSize(int width, int height);

        /// <summary>
        /// Returns the current capture as encoded bytes, while GetFrame returns it as a bitmap that
        /// WPF can display. GetFrame's WriteableBitmap belongs to the thread that created it, so it
        /// should be used on that dispatcher thread.
        /// </summary>
        byte[] GetScreenShot();
        WriteableBitmap GetFrame();

        #endregion Methods
    }
}
