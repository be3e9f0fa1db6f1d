/*
 * The listener starts for an app and raises ArgsReceived with string arrays; the sender sends one
 * args string to an app.
 */
using System;

namespace Intel.Alrovel.Windows.Core.Uri
{
    public interface IPipeStreamListener
    {
        void Start(string app);
        void Stop();

        event EventHandler<string[]> ArgsReceived;
    }

    public interface IPipeStreamSender
    {
        void Send(string args, string app);
    }
}
