namespace Intel.Alrovel.Windows.Core.Module.Common
{
    /// <summary>
    /// What a module manager found on disk for one module: the assembly to load and the names it is
    /// shown under. The managers fill every path member with the module's full dll path.
    /// </summary>
    public class ModuleStartupInfo
    {
        public int Bits { get; set; }

        public string AssemblyName { get; set; }

        public string MainClass { get; set; }

        public string FullAssemblyPath { get; set; }

        public string Parameters { get; set; }

        public string AssemblyFileNameNoExtension { get; set; }
    }
}
