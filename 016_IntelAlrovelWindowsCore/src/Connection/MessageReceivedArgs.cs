/*
 * Event data pairing a received message with the user connection it arrived on; both are stored as
 * given, including null.
 */
using Intel.Alrovel.Common.Command;

namespace Intel.Alrovel.Windows.Core.Connection
{
    public class MessageReceivedArgs : IMessageReceivedArgs
    {
        public MessageReceivedArgs(Message message, IUserConnection userConnection)
        {
            Message = message;
            UserConnection = userConnection;
        }
        public Message Message { get; set; }

        public IUserConnection UserConnection { get; set; }
    }
}
