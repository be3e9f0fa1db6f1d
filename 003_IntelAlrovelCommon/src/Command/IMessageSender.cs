/*
 * Sends messages, reports success as a bool, and exposes a message size.
 */
namespace Intel.Alrovel.Common.Command
{
    public interface IMessageSender
    {
        int MessageSize { get; }

        bool TrySendMessage(Message message);
    }
}
