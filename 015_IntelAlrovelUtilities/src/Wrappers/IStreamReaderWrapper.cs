/*
 * Declares a disposable reader that reads all remaining text or closes.
 */
using System;

namespace Intel.Alrovel.Utilities.Wrappers
{
    public interface IStreamReaderWrapper : IDisposable
    {
        void Close();
        string ReadToEnd();
    }
}
