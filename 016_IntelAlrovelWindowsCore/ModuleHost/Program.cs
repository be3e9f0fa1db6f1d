using System;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Windows.Core.Module.Common;

namespace Intel.Alrovel.Windows.ModuleHost
{
    /// <summary>
    /// Hosts one module for ModuleProxy: the arguments are the host name (its IPC port and the name
    /// of its ready event), the module's assembly path and the address of the hub's or client's
    /// logger. Runs until the proxy ends the process.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            new ModuleLoader(args[0], args[1], (ILoggingManager)Activator.GetObject(typeof(ILoggingManager), args[2])).StartPluginLoader();
        }
    }
}
