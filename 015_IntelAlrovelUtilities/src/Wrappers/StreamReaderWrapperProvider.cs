/*
 * Creates StreamReaderWrapper instances over a given stream, with or without an explicit text
 * encoding, through overridable factory methods.
 */
using System.Text;
using System.IO;

namespace Intel.Alrovel.Utilities.Wrappers
{
    public class StreamReaderWrapperProvider : IStreamReaderWrapperProvider
    {
        public virtual IStreamReaderWrapper CreateStreamReaderWrapper(Stream stream) => 
            new StreamReaderWrapper(stream);

        public virtual IStreamReaderWrapper CreateStreamReaderWrapper(Stream stream, Encoding encoding) => 
            new StreamReaderWrapper(stream, encoding);
    }
}
