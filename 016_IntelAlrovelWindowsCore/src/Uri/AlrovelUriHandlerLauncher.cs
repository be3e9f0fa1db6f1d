/*
 * Base for launchers that take a URI from a redirector or shortcut. It parses and filters the URI
 * the same way the app side does, and it owns a sender and a listener for the named pipes. Derived
 * classes decide in ProcessAlrovelUriParameters what to forward.
 */
using System;
using Intel.Alrovel.Common.Logging;

namespace Intel.Alrovel.Windows.Core.Uri
{
    /// <summary>
    ///     Deals with URIs fired from URL redirectors or shortcut files.
    ///     It sends the URI to the right named pipe (App)
    /// </summary>
    public abstract class AlrovelUriHandlerLauncher : IAlrovelUriHandlerLauncher, IAlrovelUriHandler
    {
        protected readonly ILoggingManager LoggingManager;
        public AlrovelUri AlrovelUri { get; set; }

        public IPipeStreamSender PipeStreamSender { get; set; }
        public IPipeStreamListener PipeStreamListener { get; set; }
        public string OrgId { get; set; }

        protected AlrovelUriHandlerLauncher(ILoggingManager loggingManager)
        {
            LoggingManager = loggingManager ?? throw new ArgumentNullException(nameof(loggingManager));
            PipeStreamSender = new PipeStreamSender(loggingManager);
            PipeStreamListener = new PipeStreamListener(loggingManager);
        }

        public void SetAlrovelUri(string uriChain, bool acceptsAlrovelV3Scheme = false)
        {
            // Reset before parsing so a failed or rejected string leaves AlrovelUri null. Unlike
            // the app class, this method is not virtual.
            AlrovelUri = null;
            AlrovelUriParser.TryParse(uriChain, out var parsedUri, LoggingManager);
            if (parsedUri != null && (acceptsAlrovelV3Scheme || parsedUri.Scheme == "intelunite4"))
                AlrovelUri = parsedUri;
        }

        public abstract void ProcessAlrovelUriParameters();
    }
}
