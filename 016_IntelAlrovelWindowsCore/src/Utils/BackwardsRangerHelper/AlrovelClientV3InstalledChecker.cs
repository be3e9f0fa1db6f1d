/*
 * Detects an older client install from the registry. Each public check tries the Software registry
 * key type first and DefaultRegistry second, and each attempt reads the InstallPath value and
 * confirms the expected files exist there. One overload returns the client and launcher paths; the
 * other loads the ServerHost entries from ServerConfig.xml in the install folder.
 */
using System.IO;
using System.Xml;
using Intel.Alrovel.Utilities.Helper;
using Intel.Alrovel.Windows.Core.Registry;

namespace Intel.Alrovel.Windows.Core.Utils.BackwardsRangerHelper
{
    /// <summary>
    ///     Checks whether a V3 client is installed on this machine.
    /// </summary>
    public class AlrovelClientV3InstalledChecker
    {
        public static bool IsV3ClientInstalled(out string absolutePath, out string launcherAbsolutePath)
        {
            // If the first attempt fails, the second overwrites both out values, so they come from
            // the last attempt made.
            return CheckInstallation(RegistryKeyType.Software, out absolutePath,
                       out launcherAbsolutePath) ||
                   CheckInstallation(RegistryKeyType.DefaultRegistry, out absolutePath,
                       out launcherAbsolutePath);
        }

        public static bool IsV3ClientInstalled(out XmlNodeList endpoints)
        {
            return CheckInstallation(RegistryKeyType.Software, out endpoints) ||
                   CheckInstallation(RegistryKeyType.DefaultRegistry, out endpoints);
        }

        private static bool CheckInstallation(RegistryKeyType registryKeyType, out string absolutePath,
            out string launcherAbsolutePath)
        {
            string installPath = RegistryHelper.GetRegistry(@"SOFTWARE\WOW6432Node\Intel\Intel(R) Alrovel(TM)",
                "InstallPath", registryKeyType) as string;
            // InstallPath is joined to file names with no separator, so the stored value has to
            // end with one for these checks to pass. Both executables must exist.
            bool isInstalled = Directory.Exists(installPath) &&
                               File.Exists(installPath + "Intel Alrovel.exe");
            isInstalled = isInstalled && File.Exists(installPath + "Intel Alrovel Launcher.exe");
            // The out paths are set even when the install is not found.
            absolutePath = installPath + "Intel Alrovel.exe";
            launcherAbsolutePath = installPath + "Intel Alrovel Launcher.exe";
            return isInstalled;
        }

        private static bool CheckInstallation(RegistryKeyType registryKeyType, out XmlNodeList endpoints)
        {
            var installPath = RegistryHelper.GetRegistry(@"SOFTWARE\Intel\Intel(R) Alrovel(TM)", "InstallPath", registryKeyType) as string;
            endpoints = null;
            // The key without WOW6432Node is tried first, then the WOW6432Node one. Endpoints
            // stays null when neither folder holds both the executable and ServerConfig.xml.
            if (Directory.Exists(installPath) &&
                File.Exists(installPath + "Intel Alrovel.exe") &&
                File.Exists(installPath + "ServerConfig.xml"))
            {
                endpoints = GetServerV3EndPoints(installPath + "ServerConfig.xml");
                return true;
            }
            installPath = RegistryHelper.GetRegistry(@"SOFTWARE\WOW6432Node\Intel\Intel(R) Alrovel(TM)", "InstallPath", registryKeyType) as string;
            if (Directory.Exists(installPath) &&
                File.Exists(installPath + "Intel Alrovel.exe") &&
                File.Exists(installPath + "ServerConfig.xml"))
            {
                endpoints = GetServerV3EndPoints(installPath + "ServerConfig.xml");
                return true;
            }
            return false;
        }

        private static XmlNodeList GetServerV3EndPoints(string path)
        {
            // With XmlResolver null, no external resources are fetched while loading. Errors from
            // Load are not caught here or by the public checks.
            var doc = new XmlDocument { XmlResolver = null };
            doc.Load(path);
            var serverHosts = doc.DocumentElement?.SelectNodes("//ServerHost");

            return serverHosts;
        }
    }
}
