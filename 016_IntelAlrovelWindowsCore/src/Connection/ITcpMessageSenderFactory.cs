/*
 * Builds a message sender for a given concrete TcpUserConnection.
 */
namespace Intel.Alrovel.Windows.Core.Connection
{
    public interface ITcpMessageSenderFactory
    {
        ITcpMessageSender Create(TcpUserConnection userConnection);
    }
}
