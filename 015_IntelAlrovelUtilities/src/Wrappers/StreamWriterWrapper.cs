using System;
using System.IO;

namespace Intel.Alrovel.Utilities.Wrappers
{
    public class StreamWriterWrapper : IStreamWriterWrapper
    {
        private readonly StreamWriter _streamWriter;

        public StreamWriterWrapper(StreamWriter streamWriter)
        {
            _streamWriter = streamWriter ?? throw new ArgumentNullException("streamWriter");
        }

        public virtual void WriteLine(string value) => _streamWriter.WriteLine(value);

        public virtual void Close() => _streamWriter.Close();

        public void Dispose() => _streamWriter.Dispose();
    }
}
