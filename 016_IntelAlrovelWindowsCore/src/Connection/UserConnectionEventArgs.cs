namespace Intel.Alrovel.Windows.Core.Connection
{
    /// <summary>
    /// Event data naming the connection that became ready or was lost.
    /// </summary>
    public class UserConnectionEventArgs : IUserConnectionEventArgs
    {
        public UserConnectionEventArgs(IUserConnection userConnection)
        {
            UserConnection = userConnection;
        }

        public IUserConnection UserConnection { get; set; }
    }
}
