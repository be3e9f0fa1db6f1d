using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using Intel.Alrovel.UiControls.Lang;
using Intel.Alrovel.Windows.Core.Extensions;
using Intel.Alrovel.Windows.Core.Manifest;
using Intel.Alrovel.Server.Manifest;
using Intel.Alrovel.Utilities.Helper;
using Intel.Alrovel.Windows.Core.Context.Client;
using Intel.Alrovel.Windows.Core.Registry;
using Microsoft.Win32;
using LogLevel = Intel.Alrovel.Common.Logging.LogLevel;

namespace Intel.Alrovel.ClientLauncher.Core
{
    /// <summary>
    /// Base for installers that unpack the client and its modules from BSON manifests; subclasses
    /// decide the source and order of the install steps.
    /// </summary>
    public abstract class VersionInstallation
    {
        /// <summary>
        /// Event called when the download of the application version from ranger is completed.
        /// </summary>
        public System.EventHandler VersionDownloaded { get; set; }

        /// <summary>
        /// Event called when the client application is launched.
        /// </summary>
        public System.EventHandler ClientLaunched { get; set; }

        /// <summary>
        /// Install base application.
        /// </summary>
        protected abstract void InstallCore();

        /// <summary>
        /// Install modules of the application.
        /// </summary>
        protected abstract void InstallModules();

        /// <summary>
        /// Install the application version and modules according to the arguments received
        /// </summary>
        public abstract void InstallVersion();

        /// <summary>
        /// Sets the application version downloading to be displayed in the foreground and starts the InstallVersion method asynchronously, which starts the application.
        /// </summary>
        public abstract void UpdateDownloadForeground();

        /// <summary>
        /// Launches the client application.
        /// </summary>
        /// <param name="uri">The uniteuri used to invoke Alrovel client</param>
        public abstract void LaunchApp(string uri);

        /// <summary>
        /// Extracts the core manifest binaries into the particular destination folder.
        /// </summary>
        protected void ExtractCore(Stream bsonContentStream, string folder)
        {
            // The caller keeps ownership of the stream; it is not disposed here.
            var serializer = new BsonManifestSerializer();
            var manifestmanager = new ManifestManager(serializer);
            manifestmanager.GenerateBinariesFromCoreManifest(bsonContentStream, folder);
        }


        /// <summary>
        /// Extracts the particular Module to the UserAppData folder.
        /// </summary>
        protected void ExtractCachedModule(string fileCached, string moduleType, string moduleId, string baseFolder)
        {
            // This method opens the cached file and disposes it once extraction ends, even if
            // extraction throws.
            using (var bsonContentStream = File.OpenRead(fileCached))
            {
                // For example, baseFolder "C:\Data", moduleType "Hub" and moduleId "m1" give
                // "C:\Data\HubModules\m1".
                var folder = baseFolder + "\\" + moduleType + "Modules\\" + moduleId;
                ExtractModule(bsonContentStream, folder);
            }
        }

        /// <summary>
        /// Extracts a module 
        /// </summary>
        private void ExtractModule(Stream bsonContentStream, string path)
        {
            var serializer = new BsonManifestSerializer();
            var manifestmanager = new ManifestManager(serializer);
            manifestmanager.GenerateBinariesFromModuleManifest(bsonContentStream, path);
        }

        /// <summary>
        /// Starts the client at strFile with the uri, else one that names the organization; afterStart writes
        /// what the client reads beside it. The path is stored as LastExePath.
        /// </summary>
        protected void StartClient(string strFile, string uri, Action afterStart = null)
        {
            if (string.IsNullOrWhiteSpace(uri))
            {
                uri = $"intelunite4://localhost/userOrg?orgId={ClientCoreRuntimeContext.Instance.RangerService.OrganizationId}";
                Process.Start(strFile, uri);

                afterStart?.Invoke();
                ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Info, GetType().Name, $"Launched {strFile}");
            }
            else
            {
                if (ClientCoreRuntimeContext.Instance.RangerService.OrganizationId != Guid.Empty && !uri.ToUpper().Contains("ORGID"))
                    uri += $"&orgId={ClientCoreRuntimeContext.Instance.RangerService.OrganizationId}";
                Process.Start(strFile, uri);

                afterStart?.Invoke();
                ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Info, GetType().Name, $"Launched {strFile} with parameters {uri}");
            }
            RegistryHelper.SaveRegistryStatic("SOFTWARE\\Intel\\Intel Alrovel\\Client", "LastExePath",
                strFile, RegistryKeyType.HKEY_LOCAL_MACHINE, RegistryValueKind.String);

            ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Info, GetType().Name,
               $"Saved key {"LastExePath"} of type {RegistryValueKind.String} with value {strFile}"
               + $" in {RegistryKeyType.HKEY_LOCAL_MACHINE} at {"SOFTWARE\\Intel\\Intel Alrovel\\Client"}");
        }

    }
}
