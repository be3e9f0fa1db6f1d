/*
 * Declares a disposable sender that queues messages, is started and stopped explicitly, and
 * exposes an error event whose arguments pair a user connection with an exception.
 */
using System;
using Intel.Alrovel.Common.Command;

namespace Intel.Alrovel.Windows.Core.Connection
{
    public interface ISendMessageErrorArgs
    {
        IUserConnection User { get; set; }
        Exception Exception { get; set; }
    }

    public interface ITcpMessageSender : IDisposable
    {
        event EventHandler<ISendMessageErrorArgs> OnSendError;

        int QueueLength { get; }

        void Start();


        void Stop();

        void CleanQueue();

        void Enqueue(Message message);
    }
}
