using System.IO;
using System.Text;

namespace Intel.Alrovel.Utilities.Wrappers
{
    public class StreamReaderWrapper : IStreamReaderWrapper
    {
        private readonly StreamReader _streamReader;

        public StreamReaderWrapper(Stream stream)
        {
            _streamReader = new StreamReader(stream);
        }

        public StreamReaderWrapper(Stream stream, Encoding encoding)
        {
            _streamReader = new StreamReader(stream, encoding);
        }

        public virtual void Close() => _streamReader.Close();

        public virtual string ReadToEnd() => _streamReader.ReadToEnd();

        public void Dispose() => _streamReader.Dispose();
    }
}
