/*
 * Receives screen-sharing messages for one simulated display view and keeps a WPF WriteableBitmap,
 * the master frame, that remote image tiles are painted into. IncomingMessage routes each message
 * by DataType: image blocks are decoded, written into the master frame and acknowledged to
 * OriginalSourceId, cursor messages update CursorX and CursorY, resolution notices rebuild the
 * frame, and capability requests pass the annotation flag to the manager. Each replacement of the
 * master frame and each pixel read or write runs on a dispatcher under _masterFrameSync, and
 * callers get frozen clones from GetFrame rather than the live bitmap.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Intel.Alrovel.Common.Command.Serialize;
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.Windows.Core.PeerToPeer.Module.ScreenSharingModule.Protocol;

namespace Intel.Alrovel.Windows.Core.PeerToPeer.Module.ScreenSharingModule.Streamer
{
    /// <summary>
    ///     PeerToPeerRftStreamer class.
    /// </summary>
    /// <seealso cref="IPeerToPeerStreamer" />
    public class PeerToPeerRftStreamer : IPeerToPeerStreamer
    {
        /// <summary>
        /// Used both to deserialize incoming JSON payloads and to serialize the acknowledgements
        /// built in DataBlockResponse.
        /// </summary>
        private readonly JsonCommandSerializer _serializer = new JsonCommandSerializer();

        /// <summary>
        /// Size changes replace this bitmap with a new blank one instead of resizing it, so earlier
        /// content is lost.
        /// </summary>
        private WriteableBitmap _masterFrame;
        /// <summary>
        /// Guards each replacement of _masterFrame and each pixel read or write on it.
        /// </summary>
        private readonly object _masterFrameSync;

        /// <summary>
        /// Initializes a new instance of the <see cref="PeerToPeerRftStreamer"/> class.
        /// </summary>
        /// <param name="runtimeContext">The runtime context.</param>
        /// <param name="width">Image width.</param>
        /// <param name="height">Image height.</param>
        /// <param name="simulatedDisplayViewId">Simulated Display View ID.</param>
        public PeerToPeerRftStreamer(PeerToPeerManager runtimeContext, int width, int height, Guid simulatedDisplayViewId)
        {
            RuntimeContext = runtimeContext;
            SimulatedDisplayViewId = simulatedDisplayViewId;
            
            _masterFrameSync = new object();
            _masterFrame = null;
            // SetSize dispatches through Application.Current, so a WPF Application must exist
            // before this streamer is built.
            SetSize(width, height);
        }

        /// <summary>
        /// Gets or sets the cursor x (local position).
        /// </summary>
        /// <value>
        /// The cursor x.
        /// </value>
        public double CursorX { get; set; }

        /// <summary>
        /// Gets or sets the cursor y.
        /// </summary>
        /// <value>
        /// The cursor y.
        /// </value>
        public double CursorY { get; set; }

        /// <summary>
        ///     Gets or sets the original source identifier.
        /// </summary>
        /// <value>
        ///     The original source identifier.
        /// </value>
        public Guid OriginalSourceId { get; set; }

        /// <summary>
        ///     Gets the runtime context.
        /// </summary>
        /// <value>
        ///     The runtime context.
        /// </value>
        public PeerToPeerManager RuntimeContext { get; }

        /// <summary>
        ///     Gets the simulated display view id.
        /// </summary>
        /// <value>
        ///     The simulated display view id.
        /// </value>
        public Guid SimulatedDisplayViewId { get; }

        /// <summary>
        /// Occurs when a new frame is ready.
        /// </summary>
        public event EventHandler OnNewFrameReady;
        
        /// <summary>
        /// Occurs when cursor position changes.
        /// </summary>
        public event EventHandler OnCursorPositionChange;

        /// <summary>
        ///     Starts the streaming.
        /// </summary>
        public void Start()
        {
        }

        /// <summary>
        ///     Stops the streaming.
        /// </summary>
        public void Stop()
        {
            // Stopping leaves a blank 640x480 frame rather than null, so GetFrame still returns an
            // image afterwards.
            ClearMasterFrame();
        }

        /// <summary>
        ///     Incoming message handler
        /// </summary>
        /// <param name="message">Incoming message</param>
        public void IncomingMessage(Common.Command.Message message)
        {
            try
            {
                // Only four data types are handled; any other is ignored without logging.
                switch ((ModuleMessageConstants.ScreenSharingModuleMessagesIdentifier)message.DataType)
                {
                    case ModuleMessageConstants.ScreenSharingModuleMessagesIdentifier.ScreenSharingRftDataBlockRequest:
                        ProcessImageData(message);
                        break;

                    case ModuleMessageConstants.ScreenSharingModuleMessagesIdentifier.ScreenSharingNewCursorPostion:
                        ProcessNewCursorPosition(message.Data);
                        break;

                    case ModuleMessageConstants.ScreenSharingModuleMessagesIdentifier.ScreenSharingResolutionChangeNotification:
                        ProcessResizePresentation(message.Data);
                        break;

                    case ModuleMessageConstants.ScreenSharingModuleMessagesIdentifier.ScreenSharingChangeClientCapabilitiesRequest:
                        // The annotation flag is applied for this streamer's
                        // SimulatedDisplayViewId through the manager singleton.
                        var request = _serializer.Deserialize<ScreenSharingChangeClientCapabilitiesRequest>(message.Data);
                        PeerToPeerManager.Instance.UpdateRemoteAnnotations(SimulatedDisplayViewId, request.AllowAnnotations);
                        break;
                }
            }
            catch (Exception e)
            {
                // Any failure, including a null message, is caught and logged with the DataType
                // when the message exists, so one bad message does not stop later ones.
                var message1 = string.Empty;
                if (message != null)
                    message1 = string.Format("of DataType {0}", message.DataType);
                RuntimeContext.LogManager.LogException(GetType().Name, "At IncomingMessage " + message1, e);
            }
        }

        /// <summary>
        /// Sets the size.
        /// </summary>
        /// <param name="width">Image width.</param>
        /// <param name="height">Image height.</param>
        public void SetSize(int width, int height)
        {
            // Sizes below 16 are raised to 16; for example 0 x 1080 becomes 16 x 1080.
            width = width < 16 ? 16 : width;
            height = height < 16 ? 16 : height;

            Application.Current.Dispatcher.Invoke(() =>
            {
                lock (_masterFrameSync)
                {
                    // The bitmap is rebuilt only when its size differs, so repeating the same size
                    // keeps the current image.
                    if (_masterFrame == null || _masterFrame.PixelWidth != width || _masterFrame.PixelHeight != height)
                    {
                        _masterFrame = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgr32, null);
                    }
                }

                // Raised on every call, whether or not the bitmap was replaced.
                OnNewFrameReady?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Gets the screenshot.
        /// </summary>
        /// <returns>Screenshot.</returns>
        public byte[] GetScreenShot()
        {
            return ScreenFunctions.WriteableBitmapToByteArray(GetFrame());
        }

        /// <summary>
        /// Gets the frame.
        /// </summary>
        /// <returns>The current frame.</returns>
        public WriteableBitmap GetFrame()
        {
            WriteableBitmap bmp = null;
            try
            {
                _masterFrame?.Dispatcher.Invoke(() =>
                {
                    lock (_masterFrameSync)
                    {
                        try
                        {
                            // A frozen clone lets the caller read the frame from any thread while
                            // tiles keep being written into the original.
                            bmp = _masterFrame.Clone();
                            bmp.Freeze();
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                        }
                    }
                });
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

            // Null when there is no master frame or cloning failed; errors go only to the console.
            return bmp;
        }

        /// <summary>
        /// Clears the master frame.
        /// </summary>
        private void ClearMasterFrame()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                lock (_masterFrameSync)
                {
                    // Always 640x480 whatever size was last set; a later SetSize or resolution
                    // notice changes it again.
                    _masterFrame = new WriteableBitmap(640, 480, 96, 96, PixelFormats.Bgr32, null);
                }
            });
        }

        /// <summary>
        /// Walks a buffer of concatenated blocks, each a 4-byte index, 4-byte size, 2-byte x and
        /// 2-byte y followed by encoded image bytes; after all blocks one acknowledgement carries
        /// the index of the last block.
        /// </summary>
        private void ProcessImageData(Common.Command.Message message)
        {
            try
            {
                var i = 0;
                long index = 0;
                var data = message.Data;

                while (data.Length > i)
                {
                    index = BitConverter.ToInt32(data, i);
                    i += 4;

                    var size = BitConverter.ToInt32(data, i);
                    i += 4;

                    var x = BitConverter.ToUInt16(data, i);
                    i += 2;

                    var y = BitConverter.ToUInt16(data, i);
                    i += 2;

                    var bitmap = new BitmapImage();

                    // The image stream starts right after the 12-byte header and is size - 4 bytes
                    // long, while the next block starts size bytes past the header; for a block at
                    // offset 0 with size 1004, the image is bytes 12 to 1011 and the next block
                    // begins at 1016.
                    using (var ms = new MemoryStream(data, i, size - 4))
                    {
                        bitmap.BeginInit();
                        bitmap.StreamSource = ms;
                        // OnLoad decodes the whole image during EndInit, so the stream can be
                        // disposed when the using block ends.
                        bitmap.CacheOption = BitmapCacheOption.OnLoad;
                        bitmap.EndInit();
                        bitmap.Freeze();

                        // Four bytes per pixel, matching the Bgr32 master frame.
                        var stride = bitmap.PixelWidth * 4;
                        var imageSize = bitmap.PixelHeight * stride;
                        var pixels = new byte[imageSize];

                        bitmap.CopyPixels(pixels, stride, 0);

                        _masterFrame.Dispatcher.Invoke(() =>
                        {
                            lock (_masterFrameSync)
                            {
                                // A tile that would cross the frame edge is dropped whole; with a
                                // 1920-wide frame, a 256-wide tile at x 1800 needs 2056 and is
                                // skipped, yet the buffer is still acknowledged.
                                if (_masterFrame.PixelHeight >= bitmap.PixelHeight + y && _masterFrame.PixelWidth >= bitmap.PixelWidth + x)
                                {
                                    _masterFrame.WritePixels(new Int32Rect(x, y, bitmap.PixelWidth, bitmap.PixelHeight), pixels, stride, 0);
                                }
                            }
                        });
                    }

                    i += size;
                }

                // An empty buffer acknowledges index 0; a parse or decode error jumps to the
                // catch, so no acknowledgement is sent.
                DataBlockResponse(index);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        private void DataBlockResponse(long index)
        {
            var response = new ScreenSharingRftDataBlockResponse(_serializer) { Index = index };
            var message = response.ToMessage();
            // Replaces the module id that ToMessage puts in TargetId with OriginalSourceId, so the
            // reply goes back to the sender; if that property was never set it keeps its default.
            message.TargetId = OriginalSourceId;
            PeerToPeerManager.Instance.MessageSender.TrySendMessage(message);
        }

        private void ProcessNewCursorPosition(byte[] data)
        {
            // Read as raw bytes rather than through the serializer, so the data needs at least 16
            // bytes: two doubles at offsets 0 and 8.
            CursorX = BitConverter.ToDouble(data, 0);
            CursorY = BitConverter.ToDouble(data, 8);

            OnCursorPositionChange?.Invoke(this, EventArgs.Empty);
        }

        private void ProcessResizePresentation(byte[] messageData)
        {
            var notification = _serializer.Deserialize<ScreenSharingResolutionChangeNotification>(messageData);
            var width = notification.Width;
            var height = notification.Height;
            width = width < 16 ? 16 : width;
            height = height < 16 ? 16 : height;

            // Nothing happens if there is no master frame yet, and unlike SetSize no
            // OnNewFrameReady event is raised.
            _masterFrame?.Dispatcher.Invoke(() =>
            {
                lock (_masterFrameSync)
                {
                    if (_masterFrame != null && _masterFrame.PixelWidth == width && _masterFrame.PixelHeight == height)
                    {
                        return;
                    }

                    // The replacement bitmap is blank, so the next image blocks must repaint it.
                    _masterFrame = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgr32, null);
                }
            });
        }
    }
}
