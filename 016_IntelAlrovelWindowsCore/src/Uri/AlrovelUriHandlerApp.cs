/*
 * Holds the launch URI for an app. SetAlrovelUri parses a string and keeps the result only for an
 * accepted scheme, derived classes act on it in ProcessAlrovelUriParameters, and
 * RaiseAlrovelUriLoaded notifies subscribers. The constructor also creates the pipe listener that
 * launchers send to.
 */
using System;
using Intel.Alrovel.Common.Logging;

namespace Intel.Alrovel.Windows.Core.Uri
{
    /// <summary>
    ///     Receives URI data from Alrovel Launchers
    /// </summary>
    public abstract class AlrovelUriHandlerApp : IAlrovelUriHandlerApp, IAlrovelUriHandler
    {
        public AlrovelUri AlrovelUri { get; set; }
        public IPipeStreamListener PipeStreamListener { get; set; }

        private readonly ILoggingManager _loggingManager;

        protected AlrovelUriHandlerApp(ILoggingManager loggingManager)
        {
            _loggingManager = loggingManager ?? throw new ArgumentNullException(nameof(loggingManager));
            PipeStreamListener = new PipeStreamListener(loggingManager);
        }

        public virtual void SetAlrovelUri(string uriChain, bool acceptsAlrovelV3Scheme = false)
        {
            AlrovelUri = null;
            AlrovelUriParser.TryParse(uriChain, out var parsedUri, _loggingManager);
            // Only intelunite4 is kept unless the caller allows the older scheme. Because of the
            // reset above, a rejected URI leaves null rather than the previous one.
            if (parsedUri != null && (acceptsAlrovelV3Scheme || parsedUri.Scheme == "intelunite4"))
                AlrovelUri = parsedUri;
        }

        public abstract void ProcessAlrovelUriParameters();

        public event EventHandler AlrovelUriLoaded;
        public void RaiseAlrovelUriLoaded()
        {
            AlrovelUriLoaded?.Invoke(this, EventArgs.Empty);
        }
    }
}
