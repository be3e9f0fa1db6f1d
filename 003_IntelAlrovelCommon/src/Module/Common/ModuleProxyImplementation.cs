namespace Intel.Alrovel.Common.Module.Common
{
    /// <summary>
    /// specifies if for communication with module a app domain task eigther remote to local need to be created.
    /// is eigther for proxy task or proxyless modules.
    /// </summary>
    public enum ModuleProxyImplementation
    {
        // Each alias is placed so that ToString still gives its member's own name.
        Ipc = ModuleProxyRemote,
        /// <summary>
        /// ModuleProxyRemote is used for proxy modules when a module is loaded into its own host on a separate thread.
        /// </summary>
        ModuleProxyRemote = 0,
        EntryPoint = ModuleProxyRemote, // set by the module's own host process

        /// <summary>
        /// ModuleProxyLocal is used for proxy modules when the module is loaded in a separate application domain.
        /// </summary>
        ModuleProxyLocal,
        Local = ModuleProxyLocal,

        /// <summary>
        /// ProxyLessModules loaded in to the main app domain. For modules without a proxy, this value must be specified.
        /// </summary>
        ProxyLessModule,
        Proxyless = ProxyLessModule
    }
}
