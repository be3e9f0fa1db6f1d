/*
 * Installs the client version the server assigns. It fetches the version manifest list and the
 * user profile, splits the list into one core entry and the module entries, then installs the core
 * package and then each module one at a time. Cached BSON packages are reused where found, and the
 * rest are downloaded through WebClient completion callbacks. After each extraction the core,
 * module and total package counters are incremented, and VersionDownloaded is raised only once all
 * of them agree; otherwise the next pending module is taken. When the assigned core package is not
 * on disk but a previously installed version is complete, the user may choose a silent mode: the
 * old version is extracted into a "temporary" folder and launched while the new one downloads.
 * InstallVersion must run first, because it fills the shared manifest lists, folder path and
 * version that every later step reads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using Intel.Alrovel.ClientLauncher.LauncherUI;
using Intel.Alrovel.Common.Kpi;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Notification;
using Intel.Alrovel.UiControls.Lang;
using Intel.Alrovel.Windows.Core.Context.Client;
using Intel.Alrovel.Windows.Core.Manifest;
using Intel.Alrovel.Server.Manifest;
using Intel.Alrovel.Windows.Core.Registry;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Intel.Alrovel.Utilities.Helper;


namespace Intel.Alrovel.ClientLauncher.Core
{
    /// <summary>
    /// Its state is changed step by step by UI events and download callbacks, so each field below
    /// is valid only after the step that sets it has run.
    /// </summary>
    public class RegularVersionInstallation : VersionInstallation
    {
        /// <summary>
        /// The full manifest list for the version being installed: one core entry plus module
        /// entries. Silent mode swaps it for the old version's list and later restores it from the
        /// backup.
        /// </summary>
        private List<ManifestJson> _manifestList;
        /// <summary>
        /// Array snapshot taken by ClearEnvironmentManifest. It is a separate array, so clearing
        /// _manifestList afterwards leaves it intact.
        /// </summary>
        private ManifestJson[] _backupManifestList;

        /// <summary>
        /// Modules still waiting to be installed. Each one is removed after it is extracted, and
        /// InstallModules always takes the first remaining entry.
        /// </summary>
        private List<ManifestJson> _moduleManifestJsons;
        private ManifestJson[] _backupModuleManifestJsons;
        /// <summary>
        /// Number of module entries counted in GetManifestList. Unlike _moduleManifestJsons it does
        /// not shrink as modules finish, so it is compared with _downloadedModulesCount to detect
        /// completion.
        /// </summary>
        private int _modulePackagesCount;
        private int _backupModulePackagesCount;

        /// <summary>
        /// Folder the packages are extracted into: "&lt;CoreBsonFolder&gt;\current" normally, or a
        /// sibling "temporary" folder while an old version runs in silent mode.
        /// </summary>
        private string _coreBinariesFolder;
        private Version _version;
        /// <summary>
        /// The core and module counters are kept separately, and their sum must equal
        /// _downloadedPackagesCount before the version counts as complete.
        /// </summary>
        private int _downloadedCoreModulesCount;
        private int _downloadedModulesCount;
        private int _downloadedPackagesCount;
        /// <summary>
        /// Number of entries in whichever manifest list is active, core included.
        /// </summary>
        private int _totalPackagesCount;
        /// <summary>
        /// Last download percentage reported, reused when UpdateDownloadForeground redraws the
        /// progress text.
        /// </summary>
        private int _progress;
        private ManifestJson _coreManifestJson;
        /// <summary>
        /// Path of the "&lt;version&gt;.json" file that GetOldVersion found and read the
        /// configuration id from.
        /// </summary>
        private string _pathManifestLog;
        /// <summary>
        /// Core folder and version of the assigned version, saved before silent mode replaces them
        /// with the old version's values.
        /// </summary>
        private string _backupCurrentPath;
        private string _backupCurrentVersion;
        private string _configurationId;
        /// <summary>
        /// Four-part version string taken from the old version's "&lt;version&gt;.json" file name
        /// by GetOldVersion.
        /// </summary>
        private string _oldVersion;
        /// <summary>
        /// Manifest list fetched for the old version's configuration id. It is empty or null until
        /// GetOldVersion has run.
        /// </summary>
        private List<ManifestJson> _manifestItemsTmp;

        public Dictionary<string, string> ModulesCached { get; }

        public string OldVersionPath { get; private set; }

        public RegularVersionInstallation()
        {
            ModulesCached = new Dictionary<string, string>();
        }

        /// <summary>
        /// Throws if _version is still null, so it may only be read after
        /// SetCurrentFilePathAndVersion or SetEnvironmentSilentMode has set a version.
        /// </summary>
        private string CurrentVersion => _version.ToString();
        /// <summary>
        /// While true, progress text and progress bar resets are skipped, and LaunchApp stops after
        /// starting the client instead of raising ClientLaunched.
        /// </summary>
        private bool IsInBackgroundDownload { get; set; }

        /// <summary>
        /// True only when a core entry exists and all four of its version parts are non-blank
        /// integers. For example "1", "2", "3", "x" gives false.
        /// </summary>
        private bool HasAnAssignedVersion
        {
            get
            {
                return
                    !string.IsNullOrWhiteSpace(_coreManifestJson?.ModuleVersionMajor) &&
                    !string.IsNullOrWhiteSpace(_coreManifestJson.ModuleVersionMinor) &&
                    !string.IsNullOrWhiteSpace(_coreManifestJson.ModuleVersionBuild) &&
                    !string.IsNullOrWhiteSpace(_coreManifestJson.ModuleVersionRevision) &&
                      // Sanity checks
                    int.TryParse(_coreManifestJson.ModuleVersionMajor, out int _) &&
                    int.TryParse(_coreManifestJson.ModuleVersionMinor, out int _) &&
                    int.TryParse(_coreManifestJson.ModuleVersionBuild, out int _) &&
                    int.TryParse(_coreManifestJson.ModuleVersionRevision, out int _);
            }
        }

        /// <summary>
        /// Called once after every extracted package, whether it was downloaded or taken from
        /// cache. The per-kind counter and the total must move together for the completion checks
        /// to pass.
        /// </summary>
        private void IncrementCounter(bool isModule)
        {
            if (isModule)
                _downloadedModulesCount++;
            else
                _downloadedCoreModulesCount++;
            _downloadedPackagesCount++;

            // Resets the bar so that the next package's progress starts from zero in the
            // foreground UI.
            if (IsInBackgroundDownload == false)
            {
                ResetProgressBar();
            }
        }

        /// <summary>
        /// Sets the envirorment and model folder to be use when Launch the unpacked folder
        /// </summary>
        private bool SetCurrentFilePathAndVersion()
        {
            if (HasAnAssignedVersion)
            {
                // HasAnAssignedVersion already proved that this list has a core entry with
                // parseable parts, so First finds it and int.Parse does not fail on non-numeric
                // text.
                var f = _manifestList?.First(m => m.IsCore);

                if (f != null)
                {
                    _version = new Version(int.Parse(f.ModuleVersionMajor),
                        int.Parse(f.ModuleVersionMinor),
                        int.Parse(f.ModuleVersionBuild), int.Parse(f.ModuleVersionRevision));
                }

                // The fixed suffix makes the folder non-empty whenever this branch runs, so the
                // method returns true exactly when a version is assigned.
                _coreBinariesFolder = CacheManager.Instance.CoreBsonFolder + "\\current";
            }
            // Without an assigned version the folder keeps its earlier value, which is null on a
            // fresh instance, and the method returns false.
            return !string.IsNullOrEmpty(_coreBinariesFolder);
        }

        /// <summary>
        /// Gets the manifest list for the current bound version.
        /// </summary>
        /// <returns>Whether or not the version list was populated.</returns>
        private bool GetManifestList()
        {
            // A null result means the server gave no manifest, and the method returns false so
            // InstallVersion reports that setup failed.
            _manifestList = ClientCoreRuntimeContext.Instance.RangerService.GetClientVersionManifest();

            _coreManifestJson = _manifestList?.FirstOrDefault(x => x.IsCore);

            if (_manifestList != null)
            {
                // A new pending list is built on each call, while _modulePackagesCount is
                // incremented once per non-core entry.
                _moduleManifestJsons = new List<ManifestJson>();

                foreach (var o in _manifestList?.Where(x => !x.IsCore))
                {
                    _moduleManifestJsons.Add(o);
                    _modulePackagesCount++;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Starts one asynchronous module download. The module id, type and name go into the query
        /// string because Client_DownloadModuleCompleted reads them back from the sender WebClient
        /// to name the cache file and extract it.
        /// </summary>
        private void DownloadModule(ManifestJson module)
        {
            using (var client = new WebClient())
            {
                client.DownloadDataCompleted += Client_DownloadModuleCompleted;
                client.DownloadProgressChanged += Client_DownloadFilesProgressChanged;
                client.Headers["token"] = ClientCoreRuntimeContext.Instance.RangerService.AuthorizationToken;
                client.QueryString["ModuleName"] = module.ModuleName;
                client.QueryString["ModuleType"] = module.Type.ToString();
                client.QueryString["ModuleId"] = module.ManifestId;

                // The URL is "<RangerUrl>/<OrganizationId>/<ManifestUrl>", and the server's
                // authorization token is sent in the "token" header.
                client.DownloadDataAsync(new System.Uri(
                    $"{ClientCoreRuntimeContext.Instance.RangerService.RangerUrl}/{ClientCoreRuntimeContext.Instance.RangerService.OrganizationId}/{module.ManifestUrl}"));
            }
        }

        /// <summary>
        /// The regex "{[0]}" matches the literal placeholder {0}, which is replaced with the
        /// 1-based number of the next package, and {1} with the total. With 2 of 5 packages done
        /// the text reads 3 and 5.
        /// </summary>
        private void UpgradeDownloadingText()
        {
            if (IsInBackgroundDownload == false)
            {
                string downloading =
                    Regex.Replace(StringResources.U4_Pairing_DownloadingIntelAlrovelSoftware, "{[0]}",
                        (_downloadedPackagesCount + 1).ToString());
                string strText = Regex.Replace(downloading, "{[1]}", _totalPackagesCount.ToString());

                LauncherRunningContext.Instance.ShowDownloadManifest(strText, 0);
            }
        }

        /// <summary>
        /// Starts the asynchronous core download. The rest of the install continues in
        /// Client_DownloadCoreCompleted, which then moves on to the modules.
        /// </summary>
        private void DownloadCore()
        {
            var coreManifestJson = _manifestList?.FirstOrDefault(m => m.IsCore);
            // Returns without a download or any UI change if there is no core entry or no core
            // cache folder.
            if (coreManifestJson == null || string.IsNullOrWhiteSpace(CacheManager.Instance.CoreBsonFolder))
                return;

            if (IsInBackgroundDownload == false)
            {
                string downloading =
                    Regex.Replace(StringResources.U4_Pairing_DownloadingIntelAlrovelSoftware, "{[0]}",
                        (_downloadedPackagesCount + 1).ToString());
                string strText = Regex.Replace(downloading, "{[1]}", _totalPackagesCount.ToString());

                LauncherRunningContext.Instance.ShowDownloadManifest(strText, 0);
            }

            using (var client = new WebClient())
            {
                client.DownloadDataCompleted += Client_DownloadCoreCompleted;
                client.DownloadProgressChanged += Client_DownloadFilesProgressChanged;
                client.Headers["token"] = ClientCoreRuntimeContext.Instance.RangerService.AuthorizationToken;
                client.DownloadDataAsync(new System.Uri(
                    $"{ClientCoreRuntimeContext.Instance.RangerService.RangerUrl}/{ClientCoreRuntimeContext.Instance.RangerService.OrganizationId}/{coreManifestJson.ManifestUrl}"));
            }
        }

        /// <summary>
        /// Converts bytes into a whole percentage. For example 512 of 2048 bytes gives 25. Both
        /// core and module downloads report through this handler.
        /// </summary>
        private void Client_DownloadFilesProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            try
            {
                _progress = (int)((float)e.BytesReceived / (float)e.TotalBytesToReceive * 100.0f);

                LauncherRunningContext.Instance.LauncherUi.UpdateDownloadBar(_progress);
            }
            catch (Exception exc)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, "Error updating manifest progress bar, at Client_DownloadCoreProgressChanged.", exc);
            }
        }

        /// <summary>
        /// Writes the list of manifest to json file in version directory.
        /// </summary>
        private void WriteManifestList(List<ManifestJson> manifestFile, string manifestDir, string version)
        {

            var manifestList = new JObject();
            try
            {
                string file = manifestDir + "\\" + version + ".json";
                // Nothing is written when the list is null or the folder does not exist yet.
                if (manifestFile != null && Directory.Exists(manifestDir))
                {
                    // An empty list still produces a file, holding an empty JSON object.
                    if (manifestFile.Any())
                    {
                        manifestList.Add(new JProperty("versionId", manifestFile.FirstOrDefault()?.VersionId));
                    }

                    using (TextWriter writer = new StreamWriter(file, false))
                    {
                        JsonSerializer serializer = new JsonSerializer();
                        serializer.Serialize(writer, manifestList);
                    }

                }
            }
            catch (Exception exc)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, "Error at WriteManifestList", exc);
            }
        }

        /// <summary>
        /// Saves the "data" array of the profile response, fetched in InstallVersion, as
        /// profile.json beside the client binaries.
        /// </summary>
        private void WriteGetProfile(string manifestDir)
        {
            try
            {
                var profileFile = manifestDir + "\\profile.json";
                var profileList = LauncherRunningContext.Instance.GetProfile;

                if (profileList == null) return;

                // A code that cannot be parsed leaves responseCode at 0, and then nothing is
                // written or logged.
                int.TryParse(profileList.GetValue("code", StringComparison.OrdinalIgnoreCase).Value<string>(),
                    out var responseCode);

                if (responseCode != 0)
                {
                    var dataList = profileList.GetValue("data", StringComparison.OrdinalIgnoreCase).Value<JArray>();
                    switch (responseCode)
                    {
                        // Only code 200 with a data array and an existing folder writes the file.
                        // The file is replaced, not appended to.
                        case 200:
                            if (dataList != null && Directory.Exists(manifestDir))
                            {
                                using (TextWriter writer = new StreamWriter(profileFile, false))
                                {
                                    var serializer = new JsonSerializer();
                                    serializer.Serialize(writer, dataList);

                                    writer.Flush();
                                    writer.Close();
                                }
                            }
                            break;
                        // Any other non-zero code is logged with the data payload and no file is
                        // written.
                        default:
                            ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Error, "Error at WriteGetProfile", dataList.ToString());
                            break;
                    }
                }
            }
            catch (Exception exc)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, "Error at WriteGetProfile", exc);
            }
        }

        /// <summary>
        /// Receives the user's answer to the SilentVersionRequest prompt raised in InstallCore.
        /// Silent mode runs the old version first, and any other answer downloads the assigned
        /// version straight away.
        /// </summary>
        private void AskEmailUiOnSilentVersionSelected(object sender, bool silentModeSelected)
        {
            if (silentModeSelected)
            {
                DownloadInBackground();
            }
            else
            {
                DownloadCore();
            }
        }

        /// <summary>
        /// Silent mode starts here. SetEnvironmentSilentMode runs while the flag is still false, so
        /// it takes its swap branch: it backs up the assigned version and points the state at the
        /// old version's list and a fresh "temporary" folder. The flag is set afterwards so that
        /// the next SetEnvironmentSilentMode call restores the backup.
        /// </summary>
        private async Task<bool> ExtractAndExecuteOldVersion()
        {
            try
            {
                SetEnvironmentSilentMode();
                IsInBackgroundDownload = true;
                BsonManifestSerializer serializer = new BsonManifestSerializer();
                var generator = new ManifestManager(serializer);

                foreach (var manifest in _manifestList)
                {
                    if (manifest.IsCore)
                    {
                        // The old core package is read from "<CoreBsonFolder>\<old version>.bson".
                        // If it is missing, the core step is skipped without error.
                        if (File.Exists(CacheManager.Instance.CoreBsonFolder + "\\" +
                                        _version?.ToString() + ".bson"))
                        {

                            using (var fs = File.OpenRead(CacheManager.Instance.CoreBsonFolder + "\\" +
                                                          _version?.ToString() + ".bson"))
                            {
                                generator.GenerateBinariesFromCoreManifest(fs, _coreBinariesFolder);
                            }
                        }
                    }
                    else
                    {
                        // Modules are found in the cache by hash. A module with no cached file is
                        // skipped, not downloaded.
                        var fileName = await CacheManager.Instance.SearchModuleCached(manifest.Hash);
                        if (!string.IsNullOrEmpty(fileName))
                        {
                            ExtractCachedModule(fileName, manifest.Type.ToString(), manifest.ManifestId, _coreBinariesFolder);
                        }
                    }
                }
                // Returns false only when an exception is thrown, and DownloadInBackground then
                // falls back to the normal foreground download.
                return true;
            }
            catch (Exception exc)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, "Error at ExtractAndExecuteOldVersion", exc);
                return false;
            }
        }

        /// <summary>
        /// On success the launcher window is hidden and the old client is started from the
        /// "temporary" folder. The state is then restored to the assigned version and its core is
        /// downloaded in the background, with BackgroundLauncherExecution recorded as 1.
        /// </summary>
        private async void DownloadInBackground()
        {
            try
            {
                if (await ExtractAndExecuteOldVersion())
                {
                    LauncherRunningContext.Instance.LauncherUi.Visibility = Visibility.Collapsed;
                    LauncherRunningContext.Instance.NotificationManager?.TryShowNotification(new ToastRequest
                    {
                        Title = StringResources.U4_LocalNotification_IntelAlrovelApp,
                        Body = StringResources.U4_SilentModeLocalNotification_IntelAlrovelIsDownloadingInSilentMode
                    });
                    // CurrentVersion is still the old version here and differs from the backup, so
                    // LaunchApp starts the client and returns early without raising
                    // ClientLaunched.
                    LaunchApp(LauncherRunningContext.Instance.AlrovelUriHandlerLauncher.AlrovelUri?.AbsoluteUri);
                    // With the flag now true, this call restores the assigned version's manifest
                    // list, folder, version and package total from the backup before the download
                    // starts.
                    SetEnvironmentSilentMode();
                    DownloadCore();
                    RegistryHelper.SaveRegistryStatic("SOFTWARE\\Intel\\Intel Alrovel\\Client", "BackgroundLauncherExecution",
                        1, RegistryKeyType.HKEY_LOCAL_MACHINE, RegistryValueKind.DWord);
                }
                else
                {
                    // On failure the registry flag is cleared, the state is restored if the flag
                    // was already set, and the visible foreground download takes over with a
                    // notice that the local version is corrupted.
                    RegistryHelper.SaveRegistryStatic("SOFTWARE\\Intel\\Intel Alrovel\\Client", "BackgroundLauncherExecution",
                        0, RegistryKeyType.HKEY_LOCAL_MACHINE, RegistryValueKind.DWord);
                    SetEnvironmentSilentMode();
                    IsInBackgroundDownload = false;
                    LauncherRunningContext.Instance.LauncherUi.Visibility = Visibility.Visible;
                    LauncherRunningContext.Instance.NotificationManager?.TryShowNotification(new ToastRequest
                    {
                        Title = StringResources.U4_LocalNotification_IntelAlrovelApp,
                        Body = StringResources.U4_SilentModeLocalNotification_TheLocalVersionIsCorrupted
                    });
                    DownloadCore();
                }
            }
            catch (Exception exc)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, "Error at DownloadInBackground", exc);
            }
        }

        /// <summary>
        /// Copies the lists into backup arrays and saves the current folder and version before
        /// clearing the live lists, so SetEnvironmentSilentMode can later return to the assigned
        /// version. It must run while _version is set, because CurrentVersion is read here.
        /// </summary>
        private void ClearEnvironmentManifest()
        {
            try
            {
                _backupManifestList = new ManifestJson[_manifestList.Count];
                _manifestList.CopyTo(_backupManifestList);
                _backupModulePackagesCount = _modulePackagesCount;
                _backupModuleManifestJsons = new ManifestJson[_moduleManifestJsons.Count];
                _moduleManifestJsons.CopyTo(_backupModuleManifestJsons);
                _backupCurrentPath = _coreBinariesFolder;
                _backupCurrentVersion = CurrentVersion;
                _manifestList.Clear();
                _modulePackagesCount = 0;
                _moduleManifestJsons.Clear();
            }
            catch (Exception exc)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, "Error at ClearEnvironmentManifest", exc);
            }
        }

        /// <summary>
        /// Toggles between the two states silent mode needs. When the flag is true it restores the
        /// assigned version from the backup. Otherwise it saves that version and switches to the
        /// old version from _manifestItemsTmp in an empty "temporary" folder.
        /// </summary>
        private void SetEnvironmentSilentMode()
        {
            if (IsInBackgroundDownload)
            {
                _manifestList = _backupManifestList.ToList();
                _modulePackagesCount = _backupModulePackagesCount;
                _moduleManifestJsons = _backupModuleManifestJsons.ToList();
                _coreBinariesFolder = _backupCurrentPath;
                // The total is reset to the backup's size so the completion checks count the
                // assigned version's packages.
                _totalPackagesCount = _backupManifestList.ToList().Count;
                Version.TryParse(_backupCurrentVersion, out _version);
            }
            else
            {
                // The swap runs only once a binaries folder was set, so it does nothing before
                // SetCurrentFilePathAndVersion.
                if (_coreBinariesFolder != null)
                {
                    ClearEnvironmentManifest();
                    // Every old-version entry is appended to the just-cleared pending list, and
                    // the old list becomes the active manifest list below.
                    foreach (var tmp in _manifestItemsTmp)
                    {
                        _moduleManifestJsons.Add(tmp);
                    }
                    // The greedy group takes everything before the last "current". For example
                    // "C:\X\Core\current" gives the root "C:\X\Core\" and the new folder
                    // "C:\X\Core\temporary". With no match the folder becomes the relative name
                    // "temporary".
                    const string pattern = "(.*)(current)";
                    Regex rg = new Regex(pattern);
                    Match match = rg.Match(_coreBinariesFolder);
                    var actual = _coreBinariesFolder;
                    var rootPath = match.Success ? match.Groups[1].ToString() : "";
                    _coreBinariesFolder = rootPath + "temporary";

                    //Cleaning current folder in order to extract previous files, using an empty one
                    if (Directory.Exists(actual))
                    {
                        // The old "current" folder is removed together with its contents.
                        Directory.Delete(actual, true);
                    }

                    // Either way the "temporary" folder ends up existing and empty before the old
                    // packages are extracted into it.
                    if (!Directory.Exists(_coreBinariesFolder))
                    {
                        Directory.CreateDirectory(_coreBinariesFolder);
                    }
                    else
                    {
                        Directory.Delete(_coreBinariesFolder, true);
                        Directory.CreateDirectory(_coreBinariesFolder);
                    }
                    // If _oldVersion does not parse, TryParse leaves _version null.
                    Version.TryParse(_oldVersion, out _version);
                    // _manifestList now refers to the same list object as _manifestItemsTmp, and
                    // the package total is taken from it.
                    _manifestList = _manifestItemsTmp;
                    _totalPackagesCount = _manifestList.Count;
                }
            }
        }

        /// <summary>
        /// Decides whether a complete earlier install is on disk. It starts from the LastExePath
        /// registry value, finds that version's "&lt;version&gt;.json", asks the server for the
        /// manifest of its configuration id, and checks that every package file exists. Any failure
        /// or exception gives false.
        /// </summary>
        private bool GetOldVersion()
        {
            try
            {
                string version = null;
                string pathManifest = null;
                string parentDirectory = null;

                var tempCachedPath = RegistryHelper.GetRegistry("SOFTWARE\\Intel\\Intel Alrovel\\Client", "LastExePath",
                    RegistryKeyType.HKEY_LOCAL_MACHINE) as string;

                if (tempCachedPath != null)
                {
                    // pattern captures the path before the last "current\". pattern2 only tests
                    // that the path contains "current\". patternLatest splits a JSON file path
                    // into its prefix and a four-part dotted version.
                    const string pattern = @"(.*)(current\\)";
                    const string pattern2 = @".*(current\\)";
                    const string patternLatest = @"(.*?)(\d+[.]\d+[.]\d+[.]\d+)(.json)";


                    var rg = new Regex(pattern);
                    var rg2 = new Regex(pattern2);
                    Match match = rg.Match(tempCachedPath);
                    if (match.Success)
                    {
                        // For "C:\X\Core\current\app.exe", group 1 is "C:\X\Core\" and
                        // GetDirectoryName drops the trailing separator, giving "C:\X\Core".
                        parentDirectory = Path.GetDirectoryName(match.Groups[1].ToString());
                    }

                    var match2 = rg2.Match(tempCachedPath);
                    if (match2.Success)
                    {
                        var directory = Path.GetDirectoryName(tempCachedPath);
                        if (directory != null && Directory.Exists(directory))
                        {
                            // All subfolders of the exe's folder are searched, and the first file
                            // whose name matches the version pattern wins.
                            var files = Directory.GetFiles(directory, "*.json", SearchOption.AllDirectories);
                            foreach (var item in files)
                            {
                                // Each match has a 100 ms timeout. A timeout throws
                                // RegexMatchTimeoutException, which the outer catch turns into
                                // false.
                                var matches = Regex.Match(item, patternLatest, RegexOptions.IgnoreCase,
                                    TimeSpan.FromMilliseconds(100));
                                if (matches.Success)
                                {
                                    pathManifest = matches.Groups[1].ToString();
                                    version = matches.Groups[2].ToString();
                                    _oldVersion = version;
                                    break;
                                }
                            }
                        }
                    }
                }
                if (version != null && parentDirectory != null)
                {
                    OldVersionPath = parentDirectory + version + ".bson";
                    // The JSON file is rebuilt from the captured prefix and version, and the
                    // "versionId" written by WriteManifestList is read back as the configuration
                    // id.
                    _pathManifestLog = pathManifest + version + ".json";
                    using (StreamReader r = new StreamReader(_pathManifestLog))
                    {
                        var reader = new JsonTextReader(r);
                        var serializer = new JsonSerializer();
                        var item = serializer.Deserialize<JToken>(reader);
                        _configurationId = item.Value<string>("versionId");
                    }


                    _manifestItemsTmp = ClientCoreRuntimeContext.Instance.RangerService.GetClientVersionManifestConfigId(ClientCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.PairingToken, _configurationId);
                    if (_manifestItemsTmp == null)
                        _manifestItemsTmp = new List<ManifestJson>();

                    // An empty or null server answer means the old version cannot be rebuilt.
                    if (_manifestItemsTmp.Count == 0)
                        return false;
                    else
                    {
                        foreach (var manifest in _manifestItemsTmp)
                        {
                            if (manifest.IsCore)
                            {
                                // The old core package must be at "<parent>\<version>.bson", for
                                // example "C:\X\Core\1.2.3.4.bson".
                                if (!File.Exists(parentDirectory + "\\" + version + ".bson"))
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                // Each module package must be at "<parent>\Cache\<id>\<id>.bson".
                                // A single missing file rejects the old version.
                                if (!File.Exists(parentDirectory + "\\" + "Cache\\" + manifest.ManifestId + "\\" + manifest.ManifestId + ".bson"))
                                {
                                    return false;
                                }
                            }
                        }
                        return true;
                    }
                }
            }
            catch (Exception exc)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, "Error at get old version", exc);
                return false;
            }
            // Reached when the registry value is missing or no version file was found.
            return false;
        }

        private void ResetProgressBar()
        {
            LauncherRunningContext.Instance.LauncherUi.ResetDownloadBar();
        }

        /// <summary>
        /// Tells a package apart from a server error body. Anything over 16 KB is accepted without
        /// parsing. A smaller payload that parses as a JSON object is an error response and is
        /// rejected. A payload that fails to parse counts as package data and is accepted.
        /// </summary>
        private bool ValidateManifestDownloadedJsonResponse(byte[] result, string manifestType)
        {
            if (result.Length > 16 * 1024)// 16KB
            {
                return true;
            }
            else
            {
                try
                {
                    var json = JObject.Parse(Encoding.UTF8.GetString(result));

                    int.TryParse(json.GetValue("code", StringComparison.OrdinalIgnoreCase).Value<string>(), out var responseCode);
                    switch (responseCode)
                    {
                        // Code 903 is logged at Error level. Every other code, 0 included, is
                        // logged at Debug, and the payload is rejected either way.
                        case 903:
                            {
                                ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Error, GetType().Name, $"At ValidateManifestDownloadedJsonResponse, failed downloading {manifestType}:{Environment.NewLine}{json}");
                                return false;
                            }
                        default:
                            {
                                ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name, $"At ValidateManifestDownloadedJsonResponse, failed downloading {manifestType}:{Environment.NewLine}{json}");
                                return false;
                            }

                    }
                }
                catch (FormatException exc)
                {
                    // NOTE! This is the expected behavior, parsing should fail, but for logging.
                    ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, $"Error format in ValidateManifestDownloadedJsonResponse, at downloading {manifestType}. Result bytes length: {result.Length}", exc);
                    return true;
                }
                catch (Exception exc)
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, $"Error format in ValidateManifestDownloadedJsonResponse, at downloading {manifestType}. Result bytes length: {result.Length}", exc);
                    return true;
                }
            }
        }

        private void Client_DownloadCoreCompleted(object sender,
            DownloadDataCompletedEventArgs downloadStringCompletedEventArgs)
        {
            try
            {
                // Reading Result throws when the download itself failed, and that failure lands in
                // the catch below, which shows the error UI.
                if (ValidateManifestDownloadedJsonResponse(downloadStringCompletedEventArgs.Result, nameof(Client_DownloadCoreCompleted)))
                {
                    var result = downloadStringCompletedEventArgs.Result;

                    // The package is saved as "<CoreBsonFolder>\<CurrentVersion>.bson", the same
                    // path InstallCore checks on later runs before downloading again.
                    var coreBsonManifestFile = CacheManager.Instance.CoreBsonFolder + "\\" + CurrentVersion + ".bson";
                    if (!Directory.Exists(CacheManager.Instance.CoreBsonFolder))
                    {
                        Directory.CreateDirectory(CacheManager.Instance.CoreBsonFolder);
                    }
                    File.WriteAllBytes(coreBsonManifestFile, result);
                    using (var ms = new MemoryStream(result))
                    {
                        ExtractCore(ms, _coreBinariesFolder);
                    }
                    IncrementCounter(false);
                    // Completion needs every module done, the counters consistent and all packages
                    // counted. With 1 core and 3 modules, after the core only 1 of 4 is counted,
                    // so InstallModules continues.
                    if (_downloadedModulesCount == _modulePackagesCount && _downloadedModulesCount + _downloadedCoreModulesCount == _downloadedPackagesCount && _downloadedPackagesCount == _totalPackagesCount)
                    {
                        VersionDownloaded?.Invoke(this, EventArgs.Empty);
                    }
                    else
                    {
                        InstallModules();
                    }
                }
                else
                {
                    // BeginInvoke queues the error dialog on the application dispatcher and shows
                    // the launcher window again so the user sees it.
                    Application.Current.Dispatcher?.BeginInvoke((Action)(() =>
                    {
                        LauncherRunningContext.Instance.ShowContactIt(StringResources.U4_Error_InternalError, $"0x0053F - {StringResources.U4_Error_UnableToDownloadTheCurrentVersionPleaseTryAgainOrContactYourITDepartment}");
                        LauncherRunningContext.Instance.LauncherUi.Visibility = Visibility.Visible;
                    }));
                }
            }
            catch (Exception exc)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, "Error downloading Manifest, at Client_DownloadCoreCompleted.", exc);
                Application.Current.Dispatcher?.BeginInvoke((Action)(() =>
                {
                    LauncherRunningContext.Instance.ShowContactIt(StringResources.U4_Error_InternalError, $"0x0053F - {StringResources.U4_Error_UnableToDownloadTheCurrentVersionPleaseTryAgainOrContactYourITDepartment}");
                    LauncherRunningContext.Instance.LauncherUi.Visibility = Visibility.Visible;
                }));
            }
        }

        private void Client_DownloadModuleCompleted(object sender,
            DownloadDataCompletedEventArgs downloadStringCompletedEventArgs)
        {
            try
            {
                if (ValidateManifestDownloadedJsonResponse(downloadStringCompletedEventArgs.Result, nameof(Client_DownloadModuleCompleted)))
                {
                    // The module id was set on this WebClient's query string in DownloadModule, so
                    // the sender must be that client.
                    var wc = sender as WebClient;
                    if (wc == null)
                    {
                        throw new InvalidCastException(
                            "At Client_DownloadModuleCompleted, expecting WebClient type as sender to obtain ModuleName and ModuleType.");
                    }

                    var result = downloadStringCompletedEventArgs.Result;

                    // The cache layout is "<ModulesCacheFolder>\<id>\<id>.bson", and the folder is
                    // created if needed before the file is written.
                    var cacheFilePath = CacheManager.Instance.ModulesCacheFolder + "\\" + wc.QueryString["ModuleId"];
                    var strCacheFile = $"{cacheFilePath}\\" + wc.QueryString["ModuleId"] + ".bson";
                    string moduleType = wc.QueryString["ModuleType"] ?? "";

                    if (!Directory.Exists(cacheFilePath))
                    {
                        Directory.CreateDirectory(cacheFilePath);
                    }

                    File.WriteAllBytes(strCacheFile, result);

                    ExtractCachedModule(strCacheFile, moduleType, wc.QueryString["ModuleId"], _coreBinariesFolder);

                    IncrementCounter(true);
                    // The finished module is removed from the pending list so the next
                    // InstallModules call moves on to the following entry. An id not in the list
                    // removes nothing.
                    var module = _moduleManifestJsons.FirstOrDefault(x => string.CompareOrdinal(x.ManifestId, wc.QueryString["ModuleId"]) == 0);
                    _moduleManifestJsons.Remove(module);

                    // When more packages remain, the chain continues with InstallModules. The last
                    // completed package raises VersionDownloaded instead.
                    if (_downloadedModulesCount == _modulePackagesCount && _downloadedModulesCount + _downloadedCoreModulesCount == _downloadedPackagesCount && _downloadedPackagesCount == _totalPackagesCount)
                    {
                        VersionDownloaded?.Invoke(this, EventArgs.Empty);
                    }
                    else
                    {
                        InstallModules();
                    }
                }
                else
                {
                    Application.Current.Dispatcher?.BeginInvoke((Action)(() =>
                    {
                        LauncherRunningContext.Instance.ShowContactIt(StringResources.U4_Error_InternalError, $"0x00540 - {StringResources.U4_Error_UnableToDownloadTheCurrentVersionPleaseTryAgainOrContactYourITDepartment}");
                        LauncherRunningContext.Instance.LauncherUi.Visibility = Visibility.Visible;
                    }));
                }
            }
            catch (Exception exc)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, "Error downloading Manifest, at Client_DownloadModuleCompleted.", exc);
                Application.Current.Dispatcher?.BeginInvoke((Action)(() =>
                {
                    LauncherRunningContext.Instance.ShowContactIt(StringResources.U4_Error_InternalError, $"0x00540 - {StringResources.U4_Error_UnableToDownloadTheCurrentVersionPleaseTryAgainOrContactYourITDepartment}");
                    LauncherRunningContext.Instance.LauncherUi.Visibility = Visibility.Visible;
                }));
            }
        }

        /// <summary>
        /// Sets the background flag and redraws the download text with the next package number and
        /// the last saved percentage.
        /// </summary>
        public override void UpdateDownloadForeground()
        {
            IsInBackgroundDownload = true;
            string downloading = Regex.Replace(StringResources.U4_Pairing_DownloadingIntelAlrovelSoftware, "{[0]}",
                    (_downloadedPackagesCount + 1).ToString());
            string strText = Regex.Replace(downloading, "{[1]}",
                _totalPackagesCount.ToString());
            LauncherRunningContext.Instance.ShowDownloadManifest(strText, _progress);
        }

        /// <summary>
        /// Starts the client unless it is running in the background on the same version as the
        /// backup. That case means the assigned version finished downloading silently, so only the
        /// registry flag is cleared and ClientLaunched is raised.
        /// </summary>
        public override void LaunchApp(string uri)
        {
            try
            {
                if (IsInBackgroundDownload == false || CurrentVersion != _backupCurrentVersion)
                {
                    // The executable path is the binaries folder joined with the core entry point.
                    // During silent mode the folder is "temporary" and holds the old version.
                    var strFile = Path.Combine(_coreBinariesFolder, _coreManifestJson.EntryPoint);
                    //manifests list is stored for reference, when the case is in pin-pairing
                    StartClient(strFile, uri, () =>
                    {
                        // The "<version>.json" written here is what GetOldVersion looks for on a
                        // later run.
                        WriteManifestList(_manifestList, _coreBinariesFolder, CurrentVersion);
                        WriteGetProfile(_coreBinariesFolder);
                    });

                    // While the background download continues, the registry flag and the
                    // ClientLaunched event are left for the second call that comes after the
                    // download.
                    if (IsInBackgroundDownload)
                        return;

                    RegistryHelper.SaveRegistryStatic("SOFTWARE\\Intel\\Intel Alrovel\\Client", "BackgroundLauncherExecution",
                        0, RegistryKeyType.HKEY_LOCAL_MACHINE, RegistryValueKind.DWord);
                    ClientLaunched?.Invoke(this, null);
                }
                else
                {
                    RegistryHelper.SaveRegistryStatic("SOFTWARE\\Intel\\Intel Alrovel\\Client",
                        "BackgroundLauncherExecution", 0, RegistryKeyType.HKEY_LOCAL_MACHINE, RegistryValueKind.DWord);
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Info, GetType().Name,
                      $"Saved key {"BackgroundLauncherExecution"} of type {RegistryValueKind.DWord} with value {0}"
                      + $" in {RegistryKeyType.HKEY_LOCAL_MACHINE} at {"SOFTWARE\\Intel\\Intel Alrovel\\Client"}");
                    ClientLaunched?.Invoke(this, null);
                }
            }
            catch (FileNotFoundException exc)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, $"Unable to launch Intel Alrovel Client.exe since it was not found at {_coreBinariesFolder}", exc);

                LauncherRunningContext.Instance.ShowContactIt(StringResources.U4_Error_InternalError,
                    $"0x0053D - {StringResources.U4_Error_UnableToLaunchTheDownloadedVersionPleaseContactYourITDepartment}");
            }
            catch (Exception exc)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, $"Unable to launch Intel Alrovel Client.exe at {_coreBinariesFolder}", exc);
                LauncherRunningContext.Instance.ShowContactIt(StringResources.U4_Error_InternalError,
                    $"0x0053E - {StringResources.U4_Error_UnableToLaunchTheDownloadedVersionPleaseContactYourITDepartment}");
            }
        }

        /// <summary>
        /// Installs the core for the assigned version. A saved core package whose hash is also in
        /// the cache is extracted locally. Otherwise the core is downloaded. With no saved package,
        /// an old version is offered first if one is complete on disk.
        /// </summary>
        protected override async void InstallCore()
        {
            var coreBsonManifestFile = CacheManager.Instance.CoreBsonFolder + "\\" + CurrentVersion + ".bson";
            // The total includes the core, so 1 core and 3 modules gives 4.
            _totalPackagesCount = _manifestList.Count;
            if (File.Exists(coreBsonManifestFile))
            {
                if (_coreManifestJson != null)
                {
                    var cacheFile = await CacheManager.Instance.SearchModuleCached(_coreManifestJson.Hash);
                    // A null or missing cache result fails File.Exists, so the core is downloaded
                    // again even though the version's package file exists.
                    if (!File.Exists(cacheFile))
                    {
                        UpgradeDownloadingText();
                        DownloadCore();
                    }
                    else
                    {
                        using (var fs = File.OpenRead(coreBsonManifestFile))
                        {
                            ExtractCore(fs, _coreBinariesFolder);
                            IncrementCounter(false);
                        }

                        // If no modules remain, this extraction completes the version. Otherwise
                        // the module chain starts.
                        if (_downloadedModulesCount == _modulePackagesCount && _downloadedModulesCount + _downloadedCoreModulesCount == _downloadedPackagesCount && _downloadedPackagesCount == _totalPackagesCount)
                        {
                            VersionDownloaded?.Invoke(this, EventArgs.Empty);
                        }
                        else
                        {
                            InstallModules();
                        }
                    }
                }
            }
            else
            {
                if (GetOldVersion())
                {
                    // The prompt is shown only when a launcher window exists, and the answer
                    // arrives through AskEmailUiOnSilentVersionSelected.
                    if (LauncherRunningContext.Instance.LauncherUi != null)
                    {
                        LauncherRunningContext.Instance.LauncherUi.SilentVersionSelected += AskEmailUiOnSilentVersionSelected;
                        LauncherRunningContext.Instance.LauncherUi.UpdateUi(ClientLauncherUiState.SilentVersionRequest, null, null);
                    }
                }
                else
                {
                    // With no usable old version the assigned core is downloaded in the
                    // foreground.
                    DownloadCore();
                }
            }
        }

        /// <summary>
        /// Handles one pending module per call. A cached module is extracted and the method calls
        /// itself for the next one. An uncached module is downloaded, and
        /// Client_DownloadModuleCompleted calls back into this method, so modules are always
        /// processed one after another.
        /// </summary>
        protected override async void InstallModules()
        {
            // An empty pending list ends the chain. VersionDownloaded has then been raised by
            // whichever step finished the last package, if the counters matched.
            if (!_moduleManifestJsons.Any())
            {
                return;
            }

            var manifestJson = _moduleManifestJsons.FirstOrDefault();

            if (manifestJson == null)
            {
                return;
            }

            var fileCached = await CacheManager.Instance.SearchModuleCached(manifestJson.Hash);
            if (string.IsNullOrEmpty(fileCached))
            {
                UpgradeDownloadingText();
                DownloadModule(manifestJson);
            }
            else
            {
                ExtractCachedModule(fileCached, manifestJson.Type.ToString(), manifestJson.ManifestId, _coreBinariesFolder);

                IncrementCounter(true);
                _moduleManifestJsons.Remove(manifestJson);

                if (_downloadedModulesCount == _modulePackagesCount && _downloadedModulesCount + _downloadedCoreModulesCount == _downloadedPackagesCount && _downloadedPackagesCount == _totalPackagesCount)
                {
                    VersionDownloaded?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    InstallModules();
                }
            }
        }

        /// <summary>
        /// The public entry point. It fetches the profile, loads the manifest list, checks for an
        /// assigned version and sets the folder and version before InstallCore, which depends on
        /// all of them.
        /// </summary>
        public override void InstallVersion()
        {
            // The profile is kept on the running context, where WriteGetProfile reads it after the
            // client starts.
            LauncherRunningContext.Instance.GetProfile =
                ClientCoreRuntimeContext.Instance.RangerService.GetProfile(ClientCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.PairingToken);

            var manifestList = GetManifestList();
            if (manifestList)
            {
                if (HasAnAssignedVersion)
                {
                    if (!SetCurrentFilePathAndVersion())
                    {
                        ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Error, GetType().Name, "Unable to setup client app folder path.");
                        // The registry and UI are left as they are, and the exception goes to the
                        // caller.
                        throw new Exception("Unable to setup client app folder path.");
                    }

                    // Set time for first execution action
                    ClientCoreRuntimeContext.Instance.KpiManager.LogEvent(KpiEvent.LauncherStart, KpiType.Start);
                }
                else
                {
                    // Error code 0x00538 is shown both when no version is assigned and when the
                    // manifest list could not be fetched, with different messages.
                    LauncherRunningContext.Instance.ShowContactIt(StringResources.U4_ClientErrorTitle_UnassignedVersion,
                        $"0x00538 - {StringResources.U4_Error_TheDeviceDoesNotHaveAVersionAssignedPleaseContactYourITDepartment}");
                    return;
                }
            }
            else
            {
                LauncherRunningContext.Instance.ShowContactIt(StringResources.U4_Error_InternalError,
                    $"0x00538 - {StringResources.U4_Error_UnableToSetUpAppPleaseContactYourITDepartment}");
                return;
            }
            InstallCore();
        }
    }
}
