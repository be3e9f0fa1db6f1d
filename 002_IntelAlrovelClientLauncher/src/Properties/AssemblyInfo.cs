using System.Reflection;
using Intel.Alrovel.Windows.Core;

// The settings screen shows this version (LauncherRunningContext.AskEmailUiOnShowSettings).
[assembly: AssemblyTitle(GlobalConsts.ClientLauncherAssemblyTitle)]
[assembly: AssemblyProduct(GlobalConsts.ClientLauncherAssemblyProduct)]
[assembly: AssemblyVersion(GlobalConsts.ClientLauncherAssemblyVersion)]
[assembly: AssemblyFileVersion(GlobalConsts.ClientLauncherAssemblyVersion)]
