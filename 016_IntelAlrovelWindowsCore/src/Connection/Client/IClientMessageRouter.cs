using Intel.Alrovel.Common.Core;

namespace Intel.Alrovel.Windows.Core.Connection.Client
{
    /// <summary>
    /// Client message router.
    /// </summary>
    public interface IClientMessageRouter : IMessageRouter
    {
        /// <summary>
        /// Updates the message size
        /// </summary>
        /// <param name="messageSize"></param>
        void UpdateMessageSize(int messageSize);

        /// <summary>
        /// Handler shaped for the ConnectionLost event, which carries the UserInfo of the lost
        /// connection.
        /// </summary>
        void OnConnectionLost(object sender, UserInfo userInfo);
    }
}
