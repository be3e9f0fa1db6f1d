namespace Intel.Alrovel.Windows.Core.Command.Connection.Commands
{
    /// <summary>
    /// Holds the possible keys that will be sent out by the server at connection request 
    /// with the user setup information for the new user
    /// </summary>
    public enum UserSetupKeys
    {
        //Show/Hide Preview Module in old UI only
        SupportsPreview
    }
}
