/*
 * Launcher-side URI handler holding both a pipe sender and a pipe listener, plus an OrgId string.
 */
namespace Intel.Alrovel.Windows.Core.Uri
{
    public interface IAlrovelUriHandlerLauncher : IAlrovelUriHandler
    {
        IPipeStreamSender PipeStreamSender { get; set; }

        IPipeStreamListener PipeStreamListener { get; set; }

        string OrgId { get; set; }
    }
}
