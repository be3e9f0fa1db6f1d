/*
 * Declares a disposable response whose body is read through GetResponseStream.
 */
using System;
using System.IO;

namespace Intel.Alrovel.Utilities.Wrappers
{
    public interface IWebResponseWrapper : IDisposable
    {
        Stream GetResponseStream();
        void Close();

    }
}
