using System;
using System.Windows.Threading;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Module.Common;
using Intel.Alrovel.Server.Manifest;

namespace Core.Tests.SampleModule
{
    /// <summary>An abstract module base, listed before the module; a loader passes it over.</summary>
    public abstract class SampleModuleBase : ModuleBase
    {
        protected SampleModuleBase(IModuleRuntimeContext runtimeContext) : base(runtimeContext)
        {
        }
    }

    /// <summary>Logs its Load and Unload; needs a core of version 2.0 or later.</summary>
    public class SampleModule : SampleModuleBase
    {
        public static readonly Guid Id = new Guid("5A3B1E43-0C1D-4A6E-9E7C-6F1D2B8A9C01");

        public SampleModule(IModuleRuntimeContext runtimeContext) : base(runtimeContext)
        {
        }

        public override Dispatcher CurrentUiDispatcher { get; set; }

        public override ModuleManifest ModuleManifest { get; } =
            new ModuleManifest { ModuleId = Id, MinimumAlrovelVersion = new Version(2, 0) };

        public override ModuleInfo ModuleInfo { get; } = new ModuleInfo { Id = Id, Name = "SampleModule" };

        public override bool OkToSleepDisplay() => true;

        public override void Load() => Log("Load");

        public override void Unload() => Log("Unload");

        private void Log(string what) => RuntimeContext.LogManager.LogMessage(Id, LogLevel.Info, what, AppDomain.CurrentDomain.FriendlyName);
    }
}
