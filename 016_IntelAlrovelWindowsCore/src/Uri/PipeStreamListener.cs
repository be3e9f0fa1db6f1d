/*
 * Runs a background listener on a named pipe whose name ends with the app value, reads one
 * length-prefixed UTF-16 message per connection and raises ArgsReceived with it as a one-element
 * array. After each message, the pipe is closed and Start creates a fresh listener for the next
 * client.
 */
using System;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using Intel.Alrovel.Common.Logging;

namespace Intel.Alrovel.Windows.Core.Uri
{
    /// <summary>
    ///     Listens to named pipe "LauncherPipeStream[App]" for data
    /// </summary>
    public class PipeStreamListener : IPipeStreamListener, IDisposable
    {
        private NamedPipeServerStream _namedPipeServerStream;
        private Thread _listener;
        private readonly ILoggingManager _loggingManager;

        public event EventHandler<string[]> ArgsReceived;

        public PipeStreamListener(ILoggingManager loggingManager)
        {
            _loggingManager = loggingManager ?? throw new ArgumentNullException(nameof(loggingManager));
        }

        /// <summary>
        /// The thread created in Start runs this method only up to the first await; later steps
        /// continue on whichever thread completes the wait.
        /// </summary>
        private async void Listen(object app)
        {
            var connected = false;
            try
            {
                _namedPipeServerStream =
                    new NamedPipeServerStream(string.Format("LauncherPipeStream{0}", app), PipeDirection.In);
                await _namedPipeServerStream.WaitForConnectionAsync();
                connected = true;

                var args = ReadString();
                _loggingManager?.LogMessage(LogLevel.Info, GetType().Name,
                    string.Format("Received args '{0}' by listening to '{1}'", args, app));
                ArgsReceived?.Invoke(this, new[] {args});

                _namedPipeServerStream.Close();
                // Clearing _listener first is required, because Start does nothing while a thread
                // reference is held.
                _listener = null;
                Start((string) app);
            }
            catch (Exception ex)
            {
                _loggingManager?.LogException(GetType().Name,
                    "Unable to start NamedPipeServerStream (listener), so URLs will not be received from Launcher",
                    ex);
                _namedPipeServerStream?.Dispose();
                _listener = null;
                // Only a failure after a client connected restarts listening; a failure creating
                // or waiting on the pipe ends it.
                if (connected)
                {
                    Start((string) app);
                }
            }
        }

        private string ReadString()
        {
            // The first two bytes give the payload length, high byte first: bytes 1 and 4 give
            // 1*256+4 = 260 bytes, or 130 UTF-16 characters.
            var n = _namedPipeServerStream.ReadByte()*256;
            n += _namedPipeServerStream.ReadByte();
            var buffer = new byte[n];
            if (_namedPipeServerStream.Read(buffer, 0, n) > 0)
            {
                var encoding = new UnicodeEncoding();
                return encoding.GetString(buffer);
            }
            return null;
        }

        public void Start(string app)
        {
            if (_listener == null)
            {
                _listener = new Thread(Listen) {IsBackground = true};
                _listener.Start(app);
            }
        }

        public void Stop()
        {
        }

        public void Dispose()
        {
            _namedPipeServerStream?.Dispose();
        }
    }
}
