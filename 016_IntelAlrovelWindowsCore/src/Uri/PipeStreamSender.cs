/*
 * Sends one string to the app's named pipe by connecting as a client and writing a two-byte
 * big-endian length followed by the UTF-16 bytes, the framing PipeStreamListener reads back.
 * Failures are logged, not thrown.
 */
using System;
using System.IO.Pipes;
using System.Text;
using Intel.Alrovel.Common.Logging;

namespace Intel.Alrovel.Windows.Core.Uri
{
    /// <summary>
    ///     Opens a named pipe (NamedPipeClientStream) and writes data passed as arg
    /// </summary>
    public class PipeStreamSender : IPipeStreamSender
    {
        private readonly ILoggingManager _loggingManager;

        public PipeStreamSender(ILoggingManager loggingManager)
        {
            _loggingManager = loggingManager;
        }

        public void Send(string args, string app)
        {
            try
            {
                _loggingManager.LogMessage(LogLevel.Info, GetType().Name, "Sending args '" + args + "' to '" + app + "'");
                using (var s = new NamedPipeClientStream(".", "LauncherPipeStream" + app, PipeDirection.Out))
                {
                    // Connect with no timeout waits until the app's listener has the pipe open.
                    s.Connect();
                    var encoding = new UnicodeEncoding();
                    var data = encoding.GetBytes(args);
                    var n = data.Length;
                    // The length header holds at most 65535, so longer data is cut to that many
                    // bytes. For example, 300 bytes is sent with header bytes 1 and 44.
                    if (n > 65535) n = 65535;
                    s.WriteByte((byte) (n/256));
                    s.WriteByte((byte) (n & 255));
                    s.Write(data, 0, n);
                    s.Flush();
                    s.Close();
                }
            }
            catch (Exception ex)
            {
                _loggingManager.LogException(GetType().Name, "Error when trying to send message from launcher to app.",
                    ex);
            }
        }
    }
}
