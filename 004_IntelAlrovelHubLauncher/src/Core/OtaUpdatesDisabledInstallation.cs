/*
 * Installs and starts the hub when over-the-air updates are off, working only from manifest files
 * already on disk. InstallVersion calls InstallCore, which fetches the version manifest list from
 * the server connection, picks the newest allowed core manifest from the data folder and extracts
 * it into a "current" subfolder. InstallCore then calls InstallModules, which scans the cache
 * folder, chooses the newest allowed copy of each module, extracts them beside the core and writes
 * a module map file. LaunchApp then checks the core executable's signing certificate and starts
 * it, forwarding any pending URI. When hash verification is switched on, a file is used only if
 * its SHA-256 appears in the fetched list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using Intel.Alrovel.Server.Manifest;
using Intel.Alrovel.Windows.Core.Connection.Ranger;
using Intel.Alrovel.Windows.Core.Context.Hub;
using Intel.Alrovel.Windows.Core.Manifest;
using Intel.Alrovel.Windows.Core.Utils;
using Newtonsoft.Json;

namespace Intel.Alrovel.HubLauncher.Core
{
    public class OtaUpdatesDisabledInstallation : VersionInstallation
    {
        /// <summary>
        /// The chosen core: key is the .bson file path and value its manifest; set by InstallCore
        /// and read for the entry point.
        /// </summary>
        private KeyValuePair<string, AlrovelCoreManifest> _coreVersion;
        /// <summary>
        /// One of the two certificate thumbprints LaunchApp accepts on the core executable.
        /// </summary>
        private const string Sha2CertificateName = "AC03A276AF1F750B758208BC254A2838D92E7D63";
        private const string Sha2CertificateNameQ42018 = "CC0181AAEA9A49971280DA716D3DCDB30155A6C8";
        /// <summary>
        /// Entry point from the chosen core manifest, relative to _coreBinariesFolder; empty when
        /// the manifest has none.
        /// </summary>
        private string _coreExeEntryPoint;
        /// <summary>
        /// Newest verified screen sharing module as file path and manifest, chosen in
        /// InstallModules.
        /// </summary>
        private KeyValuePair<string, ModuleManifest> _screenSharingModule;
        private KeyValuePair<string, ModuleManifest> _remoteViewModule;

        /// <summary>
        /// Folder searched, top level only, for core manifest files; also the parent of the
        /// "current" install folder.
        /// </summary>
        private readonly string _coreBsonFolder;
        /// <summary>
        /// Set only in InstallCore, after a core is chosen; InstallModules and LaunchApp both
        /// depend on it.
        /// </summary>
        private string _coreBinariesFolder;
        /// <summary>
        /// Cache folder searched recursively for module manifest files.
        /// </summary>
        private readonly string _modulesCacheFolder;

        /// <summary>
        /// Manifest entries from the server, loaded at the start of InstallCore; entries with
        /// IsCore match core files, the rest match modules. A null list makes every hash check
        /// fail.
        /// </summary>
        private List<ManifestJson> _configuration;

        public OtaUpdatesDisabledInstallation()
        {
            //The instllation for OTA Disabled directly unzips the core in the directory: {basedir}/current/
            _coreBsonFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Intel\Intel Alrovel\Hub";
            _modulesCacheFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Intel\Intel Alrovel\Hub\Cache";
        }

        /// <summary>
        /// Checks the signature, then starts the core executable. Every failure is caught here: a
        /// bad certificate only logs and returns, and exceptions set a UI error code and log, so
        /// callers are never told the launch failed.
        /// </summary>
        public override void LaunchApp()
        {
            try
            {
                // If the entry point is empty, Path.Combine returns the folder itself, so the
                // certificate check runs on a directory path.
                var coreBinariesPath = Path.Combine(_coreBinariesFolder, _coreExeEntryPoint);

                // Validate Signature
                string thumbprint;
                Collection<string> expectedCertificates = new Collection<string>() { Sha2CertificateName, Sha2CertificateNameQ42018};
                // The executable must be signed by one of the two listed thumbprints; thumbprint
                // receives what was actually found but is not used afterwards.
                if(!SignatureValidation.IsCertificateValid(coreBinariesPath, expectedCertificates, out thumbprint))
                {
                    HubCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Info,
                        GetType().Name, $"Invalid certificate for file. {coreBinariesPath}, valid certificate starts with {Sha2CertificateNameQ42018.Substring(0, 6)}");
                    return;
                }

                // A pending Alrovel URI, if present, is passed through as the only command-line
                // argument.
                var uri = LauncherRunningContext.Instance.AlrovelUriHandlerLauncher.AlrovelUri?.AbsoluteUri;
                if (string.IsNullOrWhiteSpace(uri))
                {
                    Process.Start(coreBinariesPath);
                    HubCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Info,
                         GetType().Name, $"Launched {coreBinariesPath}");
                }
                else
                {
                    Process.Start(coreBinariesPath, uri);
                    HubCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Info,
                         GetType().Name, $"Launched {coreBinariesPath} with parameters {uri}");
                }
            }
            catch (FileNotFoundException ex)
            {
                LauncherRunningContext.Instance.UpdateUiSetErrorResult(GetHubPairingTokenResult.InvalidRequest, "0x00547");
                HubCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, "Unable to launch Intel Alrovel Hub.exe since it was not found at " + _coreBinariesFolder, ex );
            }
            catch (NullReferenceException ex)
            {
                LauncherRunningContext.Instance.UpdateUiSetErrorResult(GetHubPairingTokenResult.InvalidRequest, "0x00548");
                HubCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, "Unable to launch Intel Alrovel Hub.exe. Null exception. Stacktrace: " + ex.StackTrace + " ", ex);
            }
            catch (Exception ex)
            {
                LauncherRunningContext.Instance.UpdateUiSetErrorResult(GetHubPairingTokenResult.InvalidRequest, "0x00548");
                HubCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, "Unable to launch Intel Alrovel Hub.exe. ", ex );
            }
        }

        /// <summary>
        /// Picks and extracts the core, then hands off to InstallModules. If no usable core
        /// manifest is found, an error code is shown and neither modules nor launch happen.
        /// </summary>
        protected override void InstallCore()
        {
            _configuration = HubCoreRuntimeContext.Instance.RangerService.GetClientVersionManifest();

            Dictionary<string, AlrovelCoreManifest> coreBsons = new Dictionary<string, AlrovelCoreManifest>();
            if (Directory.Exists(_coreBsonFolder))
            {
                // Only the top level is searched, so core manifests in the Cache subfolder are not
                // picked up here.
                var files = Directory.EnumerateFiles(_coreBsonFolder, "*.bson", SearchOption.TopDirectoryOnly);
                var serializer = new BsonManifestSerializer();

                foreach (var file in files)
                {
                    try
                    {
                        // Each file is opened twice: once to deserialize and, when verifying,
                        // again so the hash covers the whole file from its first byte.
                        using (var stream = File.OpenRead(file))
                        {
                            var manifest = serializer.DeserializeAlrovelCoreManifest(stream);
                            if (HubCoreRuntimeContext.Instance.VerifyPluginsBeforeLoading)
                            {
                                using (var openFileStream = File.OpenRead(file))
                                {
                                    var hash = new System.Security.Cryptography.SHA256Managed();
                                    var bytes = hash.ComputeHash(openFileStream);
                                    // BitConverter.ToString yields uppercase hex pairs joined by
                                    // hyphens, such as "0A-FF-...", so a server hash only matches
                                    // when, after upper-casing, it has that same hyphenated form.
                                    var computedHash = BitConverter.ToString(bytes);
                                    if (_configuration?.FirstOrDefault(x => x.IsCore && string.CompareOrdinal(computedHash.ToUpper(), x.Hash.ToUpper()) == 0) != null)
                                    {
                                        coreBsons.Add(file, manifest);
                                    }
                                    else
                                    {
                                        HubCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Warning, "HubOtaUpdatesDisabledInstallation", $"Core module found in cache, but not found in the configuration from server. Failed to verify {manifest.Name}");
                                    }
                                }
                            }
                            else
                            {
                                // With verification off, any manifest that deserializes is
                                // accepted.
                                coreBsons.Add(file, manifest);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A bad file is logged and skipped; the remaining files are still scanned.
                        HubCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, $"Error deserializing core version {file} in OtaUpdatesDisabledInstallation {ex}, {ex.Message}", ex);
                    }
                }
            }

            if (coreBsons.Count == 0)
            {
                // The error is queued on the application dispatcher so the UI update runs on the
                // UI thread rather than in this method.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    LauncherRunningContext.Instance.UpdateUiSetErrorResult(GetHubPairingTokenResult.InvalidRequest, "0x00542");
                }));

                return;
            }

            // The highest Version wins: with core manifests at 1.2 and 1.5 in the folder, the 1.5
            // file is extracted.
            _coreVersion = coreBsons.OrderByDescending(x => x.Value.Version).FirstOrDefault();
            using (var stream = File.OpenRead(_coreVersion.Key))
            {
                // Assigned here, before ExtractCore, so later steps all use the same install
                // folder.
                _coreBinariesFolder = _coreBsonFolder + @"\current";
                ExtractCore(stream, _coreBinariesFolder);
            }

            _coreExeEntryPoint = _coreVersion.Value.EntryPoint ?? "";
            // Modules are installed only after the core has been extracted, because they are
            // extracted into the core's folder.
            InstallModules();
        }

        /// <summary>
        /// Sorts cached module manifests into screen sharing, remote view and other modules owned
        /// by the first publisher. It requires at least one of each of the first two before
        /// anything is extracted. If the cache folder does not exist, nothing is extracted, no
        /// error is shown and nothing is launched.
        /// </summary>
        protected override void InstallModules()
        {
            if (Directory.Exists(_modulesCacheFolder))
            {
                var cachedFiles = Directory.EnumerateFiles(_modulesCacheFolder, "*.bson", SearchOption.AllDirectories);
                var serializer = new BsonManifestSerializer();
                var screenSharingManifests = new Dictionary<string, ModuleManifest>();
                var remoteViewManifests = new Dictionary<string, ModuleManifest>();
                var modulesInRegistry = new Dictionary<string, ModuleManifest>();

                foreach (var cachedFile in cachedFiles)
                {
                    try
                    {
                        var text = File.ReadAllText(cachedFile);
                        ModuleManifest manifest;

                        using (var stream = File.OpenRead(cachedFile))
                        {
                            manifest = serializer.DeserializeModuleManifest(stream);
                        }

                        // Manifests from any other owner are ignored and never extracted.
                        if (manifest.Owner == AlrovelModuleOwner.Intel)
                        {
                            // Screen sharing and remote view are picked out by fixed module ids
                            // and are hash-checked against the configuration like the other
                            // Intel modules.
                            if (manifest.ModuleId == new Guid("6E74DE91-1458-4793-9110-50DD087E6FCF"))
                            {
                                if (IsModuleVerified(cachedFile, manifest))
                                    screenSharingManifests.Add(cachedFile, manifest);
                            }
                            else if (manifest.ModuleId == new Guid("964767AA-99E7-42ff-BD0B-B2A030EB5658"))
                            {
                                if (IsModuleVerified(cachedFile, manifest))
                                    remoteViewManifests.Add(cachedFile, manifest);
                            }
                            else
                            {
                                // Same check as IsModuleVerified, done inline; it also only
                                // accepts entries with IsCore false.
                                if (HubCoreRuntimeContext.Instance.VerifyPluginsBeforeLoading)
                                {
                                    using (var openFileStream = File.OpenRead(cachedFile))
                                    {
                                        var hash = new System.Security.Cryptography.SHA256Managed();
                                        var bytes = hash.ComputeHash(openFileStream);
                                        var computedHash = BitConverter.ToString(bytes);
                                        if (_configuration?.FirstOrDefault(x => !x.IsCore && string.CompareOrdinal(computedHash.ToUpper(), x.Hash.ToUpper()) == 0) != null)
                                        {
                                            modulesInRegistry.Add(cachedFile, manifest);
                                        }
                                        else
                                        {
                                            HubCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Warning, "HubOtaUpdatesDisabledInstallation", $"Module found in cache, but not found in the configuration from server. Failed to verify {manifest.Name}");
                                        }
                                    }
                                }
                                else
                                {
                                    modulesInRegistry.Add(cachedFile, manifest);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        HubCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, $"Error deserializing module bson. {cachedFile} in OtaUpdatesDisabledInstallation {ex}, {ex.Message}", ex);
                    }
                }

                // Both fixed modules are required: if either has no verified copy, the error code
                // is shown and no modules are extracted and no launch happens.
                if (screenSharingManifests.Count == 0 || remoteViewManifests.Count == 0)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        LauncherRunningContext.Instance.UpdateUiSetErrorResult(GetHubPairingTokenResult.InvalidRequest, "0x00542");
                    }));

                    return;
                }

                // Each of the two fixed modules keeps only its highest ModuleVersion copy, by the
                // same rule as the core.
                _screenSharingModule = screenSharingManifests.OrderByDescending(x => x.Value.ModuleVersion).FirstOrDefault();
                _remoteViewModule = remoteViewManifests.OrderByDescending(x => x.Value.ModuleVersion).FirstOrDefault();
                ExtractCachedModule(_screenSharingModule.Key, _screenSharingModule.Value.ModuleType.ToString(), _screenSharingModule.Value.ModuleId.ToString(), _coreBinariesFolder);
                ExtractCachedModule(_remoteViewModule.Key, _remoteViewModule.Value.ModuleType.ToString(), _remoteViewModule.Value.ModuleId.ToString(), _coreBinariesFolder);

                // Other modules are grouped by ModuleId so that each id is extracted once, using
                // its newest version. Screen sharing and remote view ids never reach this
                // dictionary, so their map entries are not overwritten.
                var moduleGrouping = modulesInRegistry.GroupBy(x => x.Value.ModuleId);
                // Maps each module id string to the entry point path relative to the core folder,
                // in the form "{ModuleType}Modules\{ModuleId}\{EntryPoint}".
                var directoryInfoDevice = new Dictionary<string, string>();
                directoryInfoDevice[_screenSharingModule.Value.ModuleId.ToString()] = $"{_screenSharingModule.Value.ModuleType}Modules\\{_screenSharingModule.Value.ModuleId}\\\\{_screenSharingModule.Value.EntryPoint}";
                directoryInfoDevice[_remoteViewModule.Value.ModuleId.ToString()] = $"{_remoteViewModule.Value.ModuleType}Modules\\{_remoteViewModule.Value.ModuleId}\\{_remoteViewModule.Value.EntryPoint}";

                foreach (var module in moduleGrouping)
                {
                    var group = module.OrderByDescending(x => x.Value.ModuleVersion).FirstOrDefault();
                    ExtractCachedModule(group.Key, group.Value.ModuleType.ToString(), group.Value.ModuleId.ToString(), _coreBinariesFolder);
                    directoryInfoDevice[group.Value.ModuleId.ToString()] = $"{group.Value.ModuleType}Modules\\{group.Value.ModuleId}\\{group.Value.EntryPoint}";
                }

                var directoryInfoContent = JsonConvert.SerializeObject(directoryInfoDevice);
                // The map is written into the core folder before launch, so the started executable
                // can find it beside itself.
                File.WriteAllText(Path.Combine(_coreBinariesFolder, "OtaDisabledModules.json"), directoryInfoContent);
                LaunchApp();

                // Raised after LaunchApp returns, whether or not the process actually started,
                // since LaunchApp handles its own failures.
                HubLaunched?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns true at once when verification is off; otherwise true only when the file's
        /// SHA-256, formatted and upper-cased as in InstallCore, matches a non-core entry in
        /// _configuration. Logs a warning on a mismatch.
        /// </summary>
        private bool IsModuleVerified(string cachedFile, ModuleManifest manifest)
        {
            if (!HubCoreRuntimeContext.Instance.VerifyPluginsBeforeLoading)
            {
                return true;
            }

            using (var openFileStream = File.OpenRead(cachedFile))
            {
                var hash = new System.Security.Cryptography.SHA256Managed();
                var computedHash = BitConverter.ToString(hash.ComputeHash(openFileStream));
                if (_configuration?.FirstOrDefault(x => !x.IsCore && string.CompareOrdinal(computedHash.ToUpper(), x.Hash.ToUpper()) == 0) != null)
                {
                    return true;
                }
            }

            HubCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Warning, "HubOtaUpdatesDisabledInstallation", $"Module found in cache, but not found in the configuration from server. Failed to verify {manifest.Name}");
            return false;
        }

        /// <summary>
        /// The whole install-and-launch sequence starts here; InstallCore sets the state
        /// InstallModules and LaunchApp read.
        /// </summary>
        public override void InstallVersion()
        {
            InstallCore();
        }
    }
}
