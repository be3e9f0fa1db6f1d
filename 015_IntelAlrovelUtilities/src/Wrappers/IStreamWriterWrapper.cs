/*
 * Declares a disposable writer of text lines that can be closed.
 */
using System;

namespace Intel.Alrovel.Utilities.Wrappers
{
    public interface IStreamWriterWrapper : IDisposable
    {
        void WriteLine(string value);
        void Close();
    }
}
