/*
 * Event data for a failed send: the user connection whose sender failed and the exception that
 * stopped it.
 */
using System;

namespace Intel.Alrovel.Windows.Core.Connection
{
    public class SendMessageErrorArgs : ISendMessageErrorArgs
    {
        public IUserConnection User { get; set; }

        public Exception Exception { get; set; }

        public SendMessageErrorArgs(IUserConnection user, Exception ex)
        {
            User = user;
            Exception = ex;
        }
    }
}
