/*
 * Creates one TcpMessageSender for the given connection; the sender is not started here.
 */
namespace Intel.Alrovel.Windows.Core.Connection
{
    public class TcpMessageSenderFactory : ITcpMessageSenderFactory
    {
        public ITcpMessageSender Create(TcpUserConnection userConnection)
        {
            return new TcpMessageSender(userConnection);
        }
    }
}
