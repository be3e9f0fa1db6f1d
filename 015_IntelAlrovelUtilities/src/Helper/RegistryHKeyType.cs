namespace Intel.Alrovel.Utilities.Helper
{
    /// <summary>
    /// Enumerates the different registry root keys (hives) that can be used.
    /// </summary>
    public enum RegistryHKeyType
    {
        /// <summary>
        /// Saving data for nothing else then the current user.
        /// Example: HKEY_CURRENT_USER
        /// </summary>
        CurrentUser = 0,

        /// <summary>
        /// Saving data for the whole system.
        /// Example: HKEY_LOCAL_MACHINE
        /// </summary>
        LocalMachine = 1
    }
}
