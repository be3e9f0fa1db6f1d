/*
 * Installs the hub from the server's package manifests and reuses local caches where hashes match.
 * InstallCore fetches the manifest list for the pairing token, and CheckCacheForCore then extracts
 * the core from a cached BSON file or downloads it. After the core, InstallModules handles one
 * module at a time, from cache or by download, and each finished module goes through
 * IncrementModuleCounter, which either starts the next module or launches the hub and raises
 * HubLaunched. Download handlers run asynchronously; _manifestList and the counters are the shared
 * state that decides what comes next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Windows.Core.Connection.Ranger;
using Intel.Alrovel.Windows.Core.Context.Hub;
using Intel.Alrovel.Windows.Core.Manifest;

namespace Intel.Alrovel.HubLauncher.Core
{
    public class RegularVersionInstallation : VersionInstallation
    {
        /// <summary>
        /// Lock for module-side changes to _manifestList and the counters, which download
        /// completion callbacks also touch.
        /// </summary>
        private readonly object _sync;

        /// <summary>
        /// Packages still pending; the downloaded core entry and each finished module are removed,
        /// so InstallModules always finds the next pending module first.
        /// </summary>
        private List<ManifestJson> _manifestList;

        private readonly string _coreBsonFolder;
        private string _coreBinariesFolder;
        private readonly string _modulesCacheFolder;

        /// <summary>
        /// Cached module file path mapped to its SHA-256 text; filled by LoadModulesCached and
        /// searched by hash in SearchModuleCached.
        /// </summary>
        private readonly Dictionary<string, string> _modulesCached;

        /// <summary>
        /// Running counters compared with _modulePackagesCount and _totalPackagesCount to decide
        /// when every package is in place and the hub can start.
        /// </summary>
        private int _downloadedCoreModulesCount;
        private int _downloadedModulesCount;
        private int _downloadedPackagesCount;
        private int _totalPackagesCount;
        private int _modulePackagesCount;

        private ManifestJson _coreManifest;
        private Version _version;

        private readonly string _token;

        public RegularVersionInstallation()
        {
            _sync = new object();

            // Read once; sent to CheckVersion and as the token header on every package download.
            _token = HubCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.PairingToken;

            // Core BSON files are cached in this folder, core binaries are extracted to its
            // current subfolder, and module packages are cached under its Cache subfolder.
            _coreBsonFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Intel\Intel Alrovel\Hub";
            _modulesCacheFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Intel\Intel Alrovel\Hub\Cache";

            _modulesCached = new Dictionary<string, string>();
        }

        protected override void InstallCore()
        {
            _manifestList = HubCoreRuntimeContext.Instance.RangerService.CheckVersion(_token);

            // E.g. one core and two modules give total 3 and module count 2; these fixed targets
            // are what the running counters must reach before launch.
            _totalPackagesCount = _manifestList.Count;

            if (_manifestList.Count > 0)
            {
                _modulePackagesCount = _manifestList.Where(x => !x.IsCore).ToList().Count;

                _coreManifest = _manifestList.FirstOrDefault(x => x.IsCore);

                // Without a core manifest there is nothing to launch, so the UI shows an error and
                // no download starts.
                if (_coreManifest == null)
                {
                    HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Error, this.GetType().Name, "Manifest doesn't contain a CoreModule.");
                    LauncherRunningContext.Instance.UpdateUiSetErrorResult(GetHubPairingTokenResult.NoInstallerPackagesFound, "0x00542");
                    return;
                }

                // Must run before CheckCacheForCore, which names the cache file by _version and
                // extracts into the binaries folder.
                SetVersionAndBinariesFolder();

                CheckCacheForCore();
            }
            else
            {
                LauncherRunningContext.Instance.UpdateUiSetErrorResult(GetHubPairingTokenResult.NoInstallerPackagesFound, "0x00542");
            }
        }

        protected override void InstallModules()
        {
            // Takes the first module still in the list; callers remove a finished module before
            // calling again, so repeated calls walk the list. With no module left it does nothing.
            var module = _manifestList.FirstOrDefault(x => !x.IsCore);

            if (module != null)
            {
                //2 represents the step where core and extensions are downloading
                var currentPackage = _downloadedModulesCount + 2;
                // E.g. the first module of three packages shows 2 of 3, because the core was
                // package 1.
                LauncherRunningContext.Instance.UpdateUiSetDownloadingPackages(currentPackage, _totalPackagesCount);

                // The lookup is by the manifest hash, so a module file cached under any name or
                // folder is reused if its contents match.
                var fileCached = SearchModuleCached(module.Hash);

                if (string.IsNullOrEmpty(fileCached))
                {
                    LauncherRunningContext.Instance.UpdateUiSetDownloadingPackages(currentPackage, _totalPackagesCount);

                    // The download continues asynchronously; Client_DownloadModuleCompleted later
                    // removes and counts this module.
                    DownloadModule(module);
                }
                else
                {
                    // The cached path is synchronous: extract, remove and count, after which
                    // IncrementModuleCounter calls back into InstallModules for the next module.
                    ExtractCachedModule(fileCached, module.Type.ToString(), module.ManifestId, _coreBinariesFolder);

                    lock (_sync)
                    {
                        _manifestList.Remove(module);
                    }

                    IncrementModuleCounter();
                    ResetProgressBar();
                }
            }
        }

        public override void InstallVersion()
        {
            // Starts only the core step; modules and launch are chained from the core step's
            // completion.
            InstallCore();
        }

        public override void LaunchApp()
        {
            try
            {
                // EntryPoint is resolved relative to the current folder that the core was
                // extracted into.
                var hubExecutable = Path.Combine(_coreBinariesFolder, _coreManifest.EntryPoint);

                // With no URI the null-conditional gives null, which takes the no-argument branch.
                var alrovelUri = LauncherRunningContext.Instance.AlrovelUriHandlerLauncher.AlrovelUri?.AbsoluteUri;

                // When a Alrovel URI is present it is passed through to the hub as its command-line
                // argument.
                if (string.IsNullOrWhiteSpace(alrovelUri))
                {
                    System.Diagnostics.Process.Start(hubExecutable);
                    HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Verbose, this.GetType().Name, "Launched " + hubExecutable);
                }
                else
                {
                    System.Diagnostics.Process.Start(hubExecutable, alrovelUri);
                    HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Verbose, this.GetType().Name, "Launched " + hubExecutable + " with parameters " + alrovelUri);
                }
                
            }
            catch (FileNotFoundException ex)
            {
                // A missing executable reports 0x00547, while any other start failure reports
                // 0x00548.
                LauncherRunningContext.Instance.UpdateUiSetErrorResult(GetHubPairingTokenResult.NoInstallerPackagesFound, "0x00547");
                HubCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, "Unable to launch Intel Alrovel Hub.exe since it was not found at " + _coreBinariesFolder, ex);
            }
            catch (Exception ex)
            {
                LauncherRunningContext.Instance.UpdateUiSetErrorResult(GetHubPairingTokenResult.NoInstallerPackagesFound, "0x00548");
                HubCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, "Unable to launch Intel Alrovel Hub.exe since it was not found at " + _coreBinariesFolder, ex);
            }
        }

        private void SetVersionAndBinariesFolder()
        {
            _version = new Version(int.Parse(_coreManifest.ModuleVersionMajor), int.Parse(_coreManifest.ModuleVersionMinor), int.Parse(_coreManifest.ModuleVersionBuild), int.Parse(_coreManifest.ModuleVersionRevision));

            // The folder is the same for every version, so each install replaces the previous core
            // in place after ExtractCore empties it.
            _coreBinariesFolder = _coreBsonFolder + @"\current";
        }

        private void CheckCacheForCore()
        {
            // Same name that Client_DownloadCoreCompleted writes, so a finished download is found
            // here on the next run.
            string coreFileCached = $@"{_coreBsonFolder}\{_version}.bson";

            if (File.Exists(coreFileCached))
            {
                if (_coreManifest != null)
                {
                    using (var stream = File.OpenRead(coreFileCached))
                    {
                        // BitConverter.ToString gives uppercase byte pairs joined by hyphens, like
                        // 0A-1B-...; the manifest hash must match that text exactly (ordinal,
                        // case-sensitive).
                        var sha = new SHA256Managed();
                        var hash = BitConverter.ToString(sha.ComputeHash(stream));
                        if (string.Compare(hash, _coreManifest.Hash, StringComparison.Ordinal) == 0)
                        {
                            // ComputeHash has read the first stream to its end, so a new stream is
                            // opened for extraction.
                            using (var file = File.OpenRead(coreFileCached))
                            {
                                ExtractCore(file, _coreBinariesFolder);
                            }

                            // The cached core is counted exactly as a downloaded one would be.
                            _downloadedCoreModulesCount++;
                            _downloadedPackagesCount++;

                            // current means that we'll install the core-package #1 of the total packages
                            LauncherRunningContext.Instance.UpdateUiSetDownloadingPackages(1, _totalPackagesCount);

                            ResetProgressBar();

                            // Launches only when every module is counted too. A core-only manifest
                            // (total 1, modules 0) starts the hub right away; otherwise the module
                            // cache is indexed and the first module begins.
                            if (_downloadedModulesCount == _modulePackagesCount && (_downloadedModulesCount + _downloadedCoreModulesCount) == _downloadedPackagesCount && _downloadedPackagesCount == _totalPackagesCount)
                            {
                                LaunchApp();
                                HubLaunched?.Invoke(this, null);
                            }
                            else
                            {
                                LoadModulesCached();
                                InstallModules();
                            }
                        }
                        else
                        {
                            // A cached file whose hash differs is downloaded again, and the new
                            // bytes overwrite it once they pass the check.
                            DownloadCore();
                        }
                    }
                }
            }
            else
            {
                DownloadCore();
            }
        }

        private void DownloadCore()
        {
            // 1 represents core package #1 of the total packages
            LauncherRunningContext.Instance.UpdateUiSetDownloadingPackages(1, _totalPackagesCount);
            LauncherRunningContext.Instance.UpdateUiShowScreen(HubLauncherView.DownloadPackage);

            // Handlers are attached before DownloadDataAsync, and the request carries the pairing
            // token as a header.
            using (var client = new WebClient())
            {
                client.DownloadDataCompleted += Client_DownloadCoreCompleted;
                client.DownloadProgressChanged += Client_DownloadCoreProgressChanged;

                client.Headers["token"] = _token;

                string url = $"{HubCoreRuntimeContext.Instance.RangerService.RangerUrl}/{HubCoreRuntimeContext.Instance.RangerService.OrganizationId}/{_coreManifest.ManifestUrl}";

                client.DownloadDataAsync(new System.Uri(url));
            }

            // Removed as soon as the download starts, leaving only module entries for
            // InstallModules.
            _manifestList.Remove(_coreManifest);
        }

        private void Client_DownloadCoreProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            try
            {
                UpdateProgressBar(CalculateProgress(e.BytesReceived, e.TotalBytesToReceive));
            }
            catch (Exception ex)
            {
                LauncherRunningContext.Instance.UpdateUiSetErrorResult(GetHubPairingTokenResult.ErrorDownloadingPackage, "0x00544");
                HubCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, "Error updating manifest progress bar, at DownloadCoreProgressChanged.", ex);
            }
        }
        
        private void Client_DownloadCoreCompleted(object sender, DownloadDataCompletedEventArgs downloadStringCompletedEventArgs)
        {
            try
            {
                // Result throws if the download failed or was cancelled, and the catch then shows
                // error 0x00545.
                byte[] result = downloadStringCompletedEventArgs.Result;

                // The hash is checked before anything is written, so bytes that differ from the
                // manifest are never cached or extracted.
                if (string.Compare(ComputePackageHash(result), _coreManifest.Hash, StringComparison.Ordinal) != 0)
                {
                    throw new InvalidDataException("At DownloadCoreCompleted, downloaded core package hash doesn't match the manifest.");
                }

                string fileCached = $@"{_coreBsonFolder}\{_version}.bson";

                if (!Directory.Exists(_coreBsonFolder))
                {
                    Directory.CreateDirectory(_coreBsonFolder);
                }

                // Overwrites any earlier cache file for this version, so the next run can take the
                // cached path.
                File.WriteAllBytes(fileCached, result);

                using (var memoryStream = new MemoryStream(result))
                {
                    ExtractCore(memoryStream, _coreBinariesFolder);
                }

                _downloadedCoreModulesCount++;
                _downloadedPackagesCount++;

                ResetProgressBar();

                // Same launch test as the cached core path: a core-only manifest launches here,
                // otherwise the modules begin.
                if (_downloadedModulesCount == _modulePackagesCount && (_downloadedModulesCount + _downloadedCoreModulesCount) == _downloadedPackagesCount && _downloadedPackagesCount == _totalPackagesCount)
                {
                    LaunchApp();
                    HubLaunched?.Invoke(this, null);
                }
                else
                {
                    LoadModulesCached();
                    InstallModules();
                }
            }
            catch (Exception ex)
            {
                LauncherRunningContext.Instance.UpdateUiSetErrorResult(GetHubPairingTokenResult.ErrorDownloadingPackage, "0x00545");
                HubCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, "Error downloading Manifest, at DownloadCoreCompleted.", ex);
            }
        }

        private void LoadModulesCached()
        {
            // Hashes every .bson file under the cache folder, including subfolders, each time it
            // runs; a missing folder leaves the map unchanged, and a rerun overwrites entries by
            // path.
            if (Directory.Exists(_modulesCacheFolder))
            {
                var x = Directory.EnumerateFiles(_modulesCacheFolder, "*.bson", SearchOption.AllDirectories);
                foreach (var file in x)
                {
                    using (var stream = File.OpenRead(file))
                    {
                        var sha = new SHA256Managed();
                        var hash = BitConverter.ToString(sha.ComputeHash(stream));
                        _modulesCached[file] = hash;
                    }
                }
            }
        }

        private string SearchModuleCached(string hash)
        {
            foreach (KeyValuePair<string, string> kvp in _modulesCached)
            {
                // Both sides are uppercased, so a manifest hash in lowercase hex still matches.
                // Returns the first match, or an empty string, which InstallModules treats as a
                // cache miss.
                if (string.Compare(kvp.Value.ToUpper(), hash.ToUpper(), StringComparison.Ordinal) == 0)
                {
                    return kvp.Key;
                }
            }

            return string.Empty;
        }

        private void IncrementModuleCounter()
        {
            // Monitor locks are re-entrant, so the nested lock that InstallModules takes on this
            // thread does not block.
            lock (_sync)
            {
                _downloadedModulesCount++;
                _downloadedPackagesCount++;

                // E.g. total 3 with 2 modules: after the first module, modules=1 and packages=2,
                // so the next module starts; after the second, modules=2 and packages=3, so the
                // hub launches.
                if (_downloadedModulesCount == _modulePackagesCount && _downloadedModulesCount + _downloadedCoreModulesCount == _downloadedPackagesCount && _downloadedPackagesCount == _totalPackagesCount)
                {
                    LaunchApp();
                    HubLaunched?.Invoke(this, null);
                }
                else
                {
                    InstallModules();
                    ResetProgressBar();
                }
            }
        }

        private void DownloadModule(ManifestJson module)
        {
            LauncherRunningContext.Instance.UpdateUiShowScreen(HubLauncherView.DownloadPackage);

            using (var client = new WebClient())
            {
                client.DownloadDataCompleted += Client_DownloadModuleCompleted;
                client.DownloadProgressChanged += ClientDownloadingModulesProgressChanged;
                client.Headers["token"] = _token;

                string url = $"{HubCoreRuntimeContext.Instance.RangerService.RangerUrl}/{HubCoreRuntimeContext.Instance.RangerService.OrganizationId}/{module.ManifestUrl}";

                // QueryString values are added to the request and also stay on this WebClient,
                // which arrives as sender in Client_DownloadModuleCompleted to tell which module
                // finished.
                client.QueryString["ModuleName"] = module.ModuleName;

                client.QueryString["ModuleType"] = module.Type.ToString();

                client.QueryString["ModuleId"] = module.ManifestId;

                client.DownloadDataAsync(new System.Uri(url));
            }
        }

        private void ClientDownloadingModulesProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            UpdateProgressBar(CalculateProgress(e.BytesReceived, e.TotalBytesToReceive));
        }

        private void Client_DownloadModuleCompleted(object sender, DownloadDataCompletedEventArgs downloadStringCompletedEventArgs)
        {
            try
            {
                // Module identity comes only from the sender's QueryString, so a sender of any
                // other type is an error.
                if (!(sender is WebClient client))
                    throw new InvalidCastException("At DownloadModuleCompleted, expecting WebClient type as sender to obtain ModuleName and ModuleType.");

                var result = downloadStringCompletedEventArgs.Result;

                // Cache layout is Cache\<ModuleId>\<ModuleId>.bson, one folder per module.
                var dir = _modulesCacheFolder + @"\" + client.QueryString["ModuleId"];

                var fileCached = dir + @"\" + client.QueryString["ModuleId"] + ".bson";

                var moduleId = client.QueryString["ModuleId"];

                var moduleType = client.QueryString["ModuleType"] ?? "";

                ManifestJson moduleManifest;
                lock (_sync)
                {
                    moduleManifest = _manifestList.Find(x => x.ManifestId == moduleId);
                }

                // A module no longer in the list, a manifest without a hash, or bytes whose hash
                // differs (case ignored) all fail here before anything is written.
                if (moduleManifest == null || moduleManifest.Hash == null ||
                    string.Compare(ComputePackageHash(result).ToUpper(), moduleManifest.Hash.ToUpper(), StringComparison.Ordinal) != 0)
                {
                    throw new InvalidDataException("At DownloadModuleCompleted, downloaded module package hash doesn't match the manifest.");
                }

                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                File.WriteAllBytes(fileCached, result);

                // Extracts from the file just written rather than from memory, the same route as a
                // cache hit.
                ExtractCachedModule(fileCached, moduleType, moduleId, _coreBinariesFolder);

                lock (_sync)
                {
                    _manifestList.Remove(_manifestList.Find(x => x.ManifestId == moduleId));
                }
                // May launch the hub or start the next module, depending on the counters.
                IncrementModuleCounter();

                ResetProgressBar();
            }
            catch (Exception ex)
            {
                LauncherRunningContext.Instance.UpdateUiSetErrorResult(GetHubPairingTokenResult.ErrorDownloadingPackage, "0x00546");
                HubCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, "Error downloading Manifest, at DownloadModuleCompleted.", ex);
            }
        }

        private void UpdateProgressBar(int progress)
        {
            LauncherRunningContext.Instance.UpdateUiSetDownloadingPackagesProgress(progress);
        }

        private void ResetProgressBar()
        {
            //Set Progress Bar value to 0
            var currentProgress = 0;

            LauncherRunningContext.Instance.UpdateUiSetDownloadingPackagesProgress(currentProgress);
        }

        private int CalculateProgress(long value, long maxValue)
        {
            // Float math keeps the fraction before scaling, e.g. 512 of 2048 gives 0.25 × 100 =
            // 25; the cast truncates toward zero.
            return (int)((float)value / (float)maxValue * 100);
        }

        /// <summary>
        /// Produces the same hyphenated uppercase hex text as the cache checks, so downloaded bytes
        /// and cached files are compared in one format.
        /// </summary>
        private static string ComputePackageHash(byte[] data)
        {
            using (var sha = new SHA256Managed())
            {
                return BitConverter.ToString(sha.ComputeHash(data));
            }
        }
    }
}
