/*
 * Stores an AlrovelUri set from a string, optionally accepting the V3 scheme, and processes its
 * parameters.
 */
namespace Intel.Alrovel.Windows.Core.Uri
{
    public interface IAlrovelUriHandler
    {
        AlrovelUri AlrovelUri { get; set; }

        void SetAlrovelUri(string uriChain, bool acceptsAlrovelV3Scheme = false);

        void ProcessAlrovelUriParameters();
    }
}
