/*
 * Declares creating a reader wrapper over a Stream, optionally with a given Encoding.
 */
using System.IO;
using System.Text;

namespace Intel.Alrovel.Utilities.Wrappers
{
    public interface IStreamReaderWrapperProvider
    {
        IStreamReaderWrapper CreateStreamReaderWrapper(Stream stream);
        IStreamReaderWrapper CreateStreamReaderWrapper(Stream stream, Encoding encoding);
    }
}
