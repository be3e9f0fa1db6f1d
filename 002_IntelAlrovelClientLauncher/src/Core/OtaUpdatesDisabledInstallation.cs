using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Intel.Alrovel.Server.Manifest;
using Intel.Alrovel.UiControls.Lang;
using Intel.Alrovel.Windows.Core.Context.Client;
using Intel.Alrovel.Windows.Core.Manifest;
using Intel.Alrovel.Windows.Core.Utils;
using Newtonsoft.Json;

namespace Intel.Alrovel.ClientLauncher.Core
{
    /// <summary>
    /// Installs from the local cache only, without downloading: of the packages whose SHA-256 is in the
    /// device's configuration, the newest core and the newest version of each module go to
    /// {CoreBsonFolder}\current, with the OtaDisabledModules.json the client reads its modules from;
    /// then the client is launched if it is signed with one of the two certificates.
    /// </summary>
    public class OtaUpdatesDisabledInstallation : VersionInstallation
    {
        private const string Sha2CertificateName = "AC03A276AF1F750B758208BC254A2838D92E7D63";
        private const string Sha2CertificateNameQ42018 = "CC0181AAEA9A49971280DA716D3DCDB30155A6C8";
        private string _coreBinariesFolder;
        private string _coreExeEntryPoint;
        private List<ManifestJson> _configuration;

        public override void InstallVersion()
        {
            InstallCore();
        }

        protected override void InstallCore()
        {
            _configuration = ClientCoreRuntimeContext.Instance.RangerService.GetClientVersionManifest();
            var serializer = new BsonManifestSerializer();
            var coreBsons = DeserializeCached(CacheManager.Instance.CoreBsonFolder, SearchOption.TopDirectoryOnly, serializer.DeserializeAlrovelCoreManifest, true);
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
            var modules = DeserializeCached(CacheManager.Instance.ModulesCacheFolder, SearchOption.AllDirectories, serializer.DeserializeModuleManifest, false);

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
        /// The manifests of the .bson packages in a folder, by file, whose SHA-256 (BitConverter form, case
        /// ignored) is a core's entry of the configuration, or a module's; a package that does not read
        /// or is not in the configuration (none when it could not be fetched) is logged and skipped.
        /// </summary>
        private Dictionary<string, T> DeserializeCached<T>(string folder, SearchOption searchOption, Func<Stream, T> deserialize, bool isCore)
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
                    // The serializer closes its stream, so the hash reads the file again.
                    var hash = BitConverter.ToString(new SHA256Managed().ComputeHash(File.ReadAllBytes(file)));
                    using (var stream = File.OpenRead(file))
                    {
                        var manifest = deserialize(stream);
                        if (_configuration?.Any(x => x.IsCore == isCore && string.Equals(hash, x.Hash, StringComparison.OrdinalIgnoreCase)) == true)
                        {
                            manifests.Add(file, manifest);
                        }
                        else
                        {
                            ClientCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Warning, GetType().Name, $"Package found in cache, but not found in the configuration from server. Failed to verify {file}");
                        }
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
                var coreBinariesPath = Path.Combine(_coreBinariesFolder, _coreExeEntryPoint);
                // The client runs only if it is signed with one of the two listed certificate
                // thumbprints; otherwise it is logged and not started.
                if (!SignatureValidation.IsCertificateValid(coreBinariesPath, new Collection<string> { Sha2CertificateName, Sha2CertificateNameQ42018 }, out _))
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Info, GetType().Name,
                        $"Invalid certificate for file. {coreBinariesPath}, valid certificate starts with {Sha2CertificateNameQ42018.Substring(0, 6)}");
                    LauncherRunningContext.Instance.ShowContactIt(StringResources.U4_Error_InternalError,
                        $"0x0053E - {StringResources.U4_Error_UnableToLaunchTheDownloadedVersionPleaseContactYourITDepartment}");
                    return;
                }

                StartClient(coreBinariesPath, uri);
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
