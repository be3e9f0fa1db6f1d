namespace Intel.Alrovel.Windows.Core.Connection.Ranger
{
    /// <summary>
    /// Actions taken when a certificate validation fails.
    /// </summary>
    public interface ICertificateValidationActions
    {
        /// <summary>
        /// Exits the application.
        /// </summary>
        void Exit();

        /// <summary>
        /// Shows a popup for the given host.
        /// </summary>
        /// <param name="host">Host name.</param>
        void ShowPopup(string host);
    }
}
