using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Intel.Alrovel.Server.Manifest;
using Intel.Alrovel.UiControls.Lang;
using Intel.Alrovel.Windows.Core.Context.Client;
using Newtonsoft.Json;

namespace Intel.Alrovel.ClientLauncher.Core
{
    /// <summary>
    /// Installs from the local cache only, without downloading: the newest cached core and the
    /// newest cached version of each module go to {CoreBsonFolder}\current, with the
    /// OtaDisabledModules.json the client reads its modules from; then the client is launched.
    /// </summary>
    public class OtaUpdatesDisabledInstallation : VersionInstallation
    {
        private string _coreBinariesFolder;
        private string _coreExeEntryPoint;

        public override void InstallVersion()
        {
            InstallCore();
        }

        protected override void InstallCore()
        {
            var serializer = new BsonManifestSerializer();
            var coreBsons = DeserializeCached(CacheManager.Instance.CoreBsonFolder, SearchOption.TopDirectoryOnly, serializer.DeserializeAlrovelCoreManifest);
            if (coreBsons.Count == 0)
            {
                LauncherRunningContext.Instance.ShowContactIt(StringResources.U4_Error_InternalError,
                    $"0x00542 - {StringResources.U4_Error_UnableToSetUpAppPleaseContactYourITDepartment}");
                return;
            }

            var coreVersion = coreBsons.OrderByDescending(x => x.Value.Version).First();
            _coreBinariesFolder = CacheManager.Instance.CoreBsonFolder + @"\current";
            using (var stream = File.OpenRead(coreVersion.Key))
            {
                ExtractCore(stream, _coreBinariesFolder);
            }

            _coreExeEntryPoint = coreVersion.Value.EntryPoint ?? "";
            InstallModules();
        }

        protected override void InstallModules()
        {
            var serializer = new BsonManifestSerializer();
            var modules = DeserializeCached(CacheManager.Instance.ModulesCacheFolder, SearchOption.AllDirectories, serializer.DeserializeModuleManifest);

            // One version per module id, the newest; the JSON maps each id to its entry point,
            // relative to the client's folder.
            var directoryInfoDevice = new Dictionary<string, string>();
            foreach (var module in modules.GroupBy(x => x.Value.ModuleId))
            {
                var newest = module.OrderByDescending(x => x.Value.ModuleVersion).First();
                ExtractCachedModule(newest.Key, newest.Value.ModuleType.ToString(), newest.Value.ModuleId.ToString(), _coreBinariesFolder);
                directoryInfoDevice[newest.Value.ModuleId.ToString()] = $"{newest.Value.ModuleType}Modules\\{newest.Value.ModuleId}\\{newest.Value.EntryPoint}";
            }

            File.WriteAllText(Path.Combine(_coreBinariesFolder, "OtaDisabledModules.json"), JsonConvert.SerializeObject(directoryInfoDevice));
            VersionDownloaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The manifests of the .bson packages in a folder, by file; a package that does not read is
        /// logged and skipped.
        /// </summary>
        private Dictionary<string, T> DeserializeCached<T>(string folder, SearchOption searchOption, Func<Stream, T> deserialize)
        {
            var manifests = new Dictionary<string, T>();
            if (!Directory.Exists(folder))
            {
                return manifests;
            }

            foreach (var file in Directory.EnumerateFiles(folder, "*.bson", searchOption))
            {
                try
                {
                    using (var stream = File.OpenRead(file))
                    {
                        manifests.Add(file, deserialize(stream));
                    }
                }
                catch (Exception ex)
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, $"Error deserializing {file} in OtaUpdatesDisabledInstallation", ex);
                }
            }

            return manifests;
        }

        /// <summary>
        /// Nothing is downloaded, so there is no download to bring to the foreground.
        /// </summary>
        public override void UpdateDownloadForeground()
        {
        }

        public override void LaunchApp(string uri)
        {
            try
            {
                StartClient(Path.Combine(_coreBinariesFolder, _coreExeEntryPoint), uri);
                ClientLaunched?.Invoke(this, null);
            }
            catch (Exception exc)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, $"Unable to launch Intel Alrovel Client.exe at {_coreBinariesFolder}", exc);
                LauncherRunningContext.Instance.ShowContactIt(StringResources.U4_Error_InternalError,
                    $"0x0053E - {StringResources.U4_Error_UnableToLaunchTheDownloadedVersionPleaseContactYourITDepartment}");
            }
        }
    }
}
