using System;
using Intel.Alrovel.Windows.Core.LoggingSubsystem.Logging;
using Intel.Alrovel.Windows.Core.Module.Common;

namespace Intel.Alrovel.Windows.ModuleHost
{
    /// <summary>
    /// Hosts one module for ModuleProxy: the arguments are the host name (its IPC port and the name
    /// of its ready event) and the module's assembly path. Runs until the proxy ends the process.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            new ModuleLoader(args[0], args[1], LoggingManager.Instance).StartPluginLoader();
        }
    }
}
