/*
 * App-side URI handler adding a pipe listener and an AlrovelUriLoaded event.
 */
using System;

namespace Intel.Alrovel.Windows.Core.Uri
{
    public interface IAlrovelUriHandlerApp : IAlrovelUriHandler
    {
        IPipeStreamListener PipeStreamListener { get; set; }

        event EventHandler AlrovelUriLoaded;
    }
}
