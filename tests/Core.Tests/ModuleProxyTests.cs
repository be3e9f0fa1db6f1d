using System;
using System.Collections.Generic;
using System.IO;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Module.Common;
using Intel.Alrovel.Windows.Core.Module.Common;
using Intel.Alrovel.Windows.Core.Module.Connection;
using Intel.Alrovel.Windows.Core.Module.Utils;
using Xunit;

namespace Core.Tests
{
    // A module that loads is handed back across its domain as a ModuleBase; Mono cannot marshal that
    // type (its CreateContract names WPF and System.AddIn types Mono lacks), so only the loader's own
    // rules run here (README, "Module hosting").
    public class ModuleProxyTests
    {
        // Reached from the module's own application domain, so it is passed by reference.
        private class ModuleLog : MarshalByRefObject, IModuleLoggingManager
        {
            public readonly List<string> Entries = new List<string>();
            public void LogMessage(Guid moduleId, LogLevel severity, string source, string message, DateTime timestamp) => LogMessage(moduleId, severity, source, message);
            public void LogMessage(Guid moduleId, LogLevel severity, string source, string message) { lock (Entries) Entries.Add(source + ":" + message); }
            public void LogException(Guid moduleId, string source, string message, Exception ex) => LogMessage(moduleId, LogLevel.Error, source, message + ":" + ex.Message);
        }

        [Fact]
        public void LocalProxyLeavesOutAModuleNeedingANewerCore()
        {
            var log = new ModuleLog();
            // The sample module needs 2.0; its abstract base, listed first, is passed over.
            var host = new ModulesRuntimeContext { LogManager = log, MinimumAlrovelVersion = new Version(1, 9) };
            var manager = new ConnectionModuleManager(host, new ModuleProxyFactory(ModuleProxyImplementation.Local, null));
            // Beside the test assembly (not its shadow copy), as a module sits in its folder.
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Core.Tests.SampleModule.dll");

            var module = manager.LoadModule(new ModuleStartupInfo
            {
                AssemblyName = path, MainClass = path, FullAssemblyPath = path, Parameters = path,
                AssemblyFileNameNoExtension = "Core.Tests.SampleModule"
            });

            Assert.Null(module);
            Assert.Empty(manager.ModuleProxyList);
            // Said by the ModuleLoader in the module's domain, through the proxy's log.
            Assert.Contains(log.Entries, e => e.StartsWith(nameof(ModuleLoader) + ":") && e.Contains("will not be loaded"));
            Assert.DoesNotContain(log.Entries, e => e.StartsWith("Load:"));
        }
    }
}
