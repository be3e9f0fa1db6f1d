/*
 * Coordinates a hub start. InstallVersion picks an installer by whether OTA updates are enabled,
 * forwards that installer's HubLaunched as ReadyToLaunch and starts the install. LaunchMainApp
 * later asks the same installer to start the hub. HuntDownZombieProcesses kills leftover module
 * processes while the hub app is not running.
 */
using System;
using System.Diagnostics;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Windows.Core.Context.Hub;

namespace Intel.Alrovel.HubLauncher.Core
{
    public class VersionManager
    {
        public event EventHandler ReadyToLaunch;

        /// <summary>
        /// If you need to change this class use the <see cref="VersionInstallation"/> abstract class
        /// </summary>
        private VersionInstallation _installation;

        /// <summary>
        /// Decides which process will be used to install the version
        /// </summary>
        public void InstallVersion()
        {
            if (HubCoreRuntimeContext.Instance.OtaUpdateEnabled)
            {
                _installation = new RegularVersionInstallation();
            }
            else
            {
                _installation = new OtaUpdatesDisabledInstallation();
            }

            // The forwarder is attached before the install starts, because a fully cached install
            // can finish and signal HubLaunched within the InstallVersion call itself.
            _installation.HubLaunched += (sender, args) => ReadyToLaunch?.Invoke(sender, args);
            _installation.InstallVersion();
        }

        public void HuntDownZombieProcesses()
        {
            try
            {
                // Module processes are treated as orphans only when the hub app is not running;
                // then every process with that name is killed.
                if (!LauncherRunningContext.Instance.IsHubAppRunning)
                {
                    // check for zombie processes and kill if found
                    var zombieName = "Intel.Alrovel.Module.Process";
                    var zombieProcesses = Process.GetProcessesByName(zombieName);
                    if (zombieProcesses.Length > 0)
                    {
                        HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Verbose, GetType().Name,
                            $"At HuntDownZombieProcesses, killing {zombieProcesses.Length} {zombieName}");
                    }
                    for (int i = 0; i < zombieProcesses.Length; i++)
                    {
                        var zombieProcess = zombieProcesses[i];
                        // Each kill has its own try, so one failure, such as a process that
                        // already exited, is logged with its position, like 2 out of 3, and the
                        // remaining kills are still attempted.
                        try
                        {
                            zombieProcess.Kill();
                        }
                        catch (Exception ex)
                        {
                            HubCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                                $"At HuntDownZombieProcesses, unable to kill {zombieName}, {i + 1} out of {zombieProcesses.Length}",
                                ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the per-process kills, such as the context check or the
                // process enumeration, so this method never throws to its caller.
                HubCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, "At HuntDownZombieProcesses, unable to kill module processes", ex);
            }
        }

        /// <summary>
        /// Launch main HUB process
        /// </summary>
        public void LaunchMainApp()
        {
            // Relies on InstallVersion having assigned _installation first.
            _installation.LaunchApp();
        }
    }
}
