/*
 * Client-side runtime context that extends the shared core context with client device, display,
 * session and connection services, guest settings and a URI handler, plus a mode flags enum.
 */
namespace Intel.Alrovel.Windows.Core.Context.Client
{
    using Connection.Client;
    using Display.Client;
    using System;

    /// <summary>
    /// Flags enum, so Guest and Silent can combine: Guest | Silent has value 3, and Default (0)
    /// means neither is set.
    /// </summary>
    [Flags]
    public enum ClientAlrovelMode
    {
        Default = 0,
        Guest = 1,
        Silent = 2,
    }

    public interface IClientCoreRuntimeContext : ICoreRuntimeContext
    {
        IClientDeviceInfo DeviceInfo { get; set; }
        IClientCoreDisplayManager DisplayManager { get; set; }
        IClientCoreSessionContext SessionContext { get; set; }
        GuestAccessModel GuestAccessModel { get; set; }
        bool AutoGenerateEmailAddress { get; set; }
        string SupportLink { get; set; }
        /// <summary>
        /// Hides the base ICoreRuntimeContext.ConnectionManager, which has a different type. The
        /// static type of the reference decides which property a caller reaches.
        /// </summary>
        IClientConnectionManager ConnectionManager { get; set; }
        Intel.Alrovel.Windows.Core.Uri.IAlrovelUriHandlerApp AlrovelUriHandlerApp { get; set; }
    }
}
