/*
 * Decides whether the machine's SMBIOS data matches a supported platform. Each constructor builds
 * a whitelist from the vendor check classes and then appends whatever the update source has
 * cached. IsValidSku runs the internal check once; if that fails, it asks the update source to
 * refresh, merges the result, and retries once. If the check still fails, it throws instead of
 * returning false. The internal check first sorts the processor into a generation band from SMBIOS
 * type 4 data. It then rejects the machine on any blacklist match, and otherwise accepts the first
 * whitelist match and records it in PlatformPassed.
 */
namespace Intel.Alrovel.PlatformCheck.Master
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Common.PlatformCheck;
    using Windows.Core.Context;
    using Windows.Core.SmBios;
    using Windows.Core.VproAndPlatformCheck;

    public class MasterPlatformCheck : IVproAndPlatformCheckPlugin
    {
        public Platform PlatformPassed { get; set; }

        public IPluginInfo PluginInfo { get; private set; }

        public IChecker Checker { get; set; }

        /// <summary>
        /// Text is only ever appended here, so messages from every check and retry on this instance
        /// pile up.
        /// </summary>
        public string Log { get; private set; } = string.Empty;

        /// <summary>
        /// Gates LogToLoggingManager; while false, messages stay only in Log.
        /// </summary>
        private bool _logMessagesToLogManager = false;

        /// <summary>
        /// Byte offset in a processor (type 4) structure whose value is a 1-based index into that
        /// structure's strings, hence the "- 1" when it is read.
        /// </summary>
        private const int CpuStringOffset = 0x10;

        /// <summary>
        /// Built-in entries plus merged cached ones; it also carries the DetectedCpuGeneration that
        /// each run of the internal check recomputes.
        /// </summary>
        private readonly PlatformSet _platforms;

        private readonly CoreRuntimeContext _coreRuntimeContext;

        private readonly IOnlineUpdate _onlineUpdate;

        public MasterPlatformCheck(CoreRuntimeContext coreRuntimeContext)
        {
            this.PluginInfo = new PluginInfo
            {
                Name = "K868RKF",
                Company = "Intel Corporation",
                Copyright = "Copyright (C) 2015-" + DateTime.Now.Year + " Intel Corporation. All Rights Reserved",
                Description = "Intel Platform Check Plugin.",
                Id = Guid.NewGuid()
            };

            this._coreRuntimeContext = coreRuntimeContext;
            this._onlineUpdate = new OnlineUpdate();
            // _onlineUpdate and _platforms must both be set before MergeCachedPlatforms, which
            // reads the first and appends into the second's lists.
            this._platforms = this.GetAllPlatforms();
            MergeCachedPlatforms();
        }

        public MasterPlatformCheck(CoreRuntimeContext coreRuntimeContext, IOnlineUpdate onlineUpdate)
        {
            this.PluginInfo = new PluginInfo
            {
                Name = "K868RKF",
                Company = "Intel Corporation",
                Copyright = "Copyright (C) 2015-" + DateTime.Now.Year + " Intel Corporation. All Rights Reserved",
                Description = "Intel Platform Check Plugin.",
                Id = Guid.NewGuid()
            };

            this._coreRuntimeContext = coreRuntimeContext;
            this._onlineUpdate = onlineUpdate;
            // Same order as the default constructor, with the supplied update source used for
            // merging.
            this._platforms = this.GetAllPlatforms();
            MergeCachedPlatforms();
        }

        /// <summary>
        /// Builds a fresh set on every call. The order of the AddRange calls is the order in which
        /// whitelist entries are tried, and the first match wins.
        /// </summary>
        public PlatformSet GetAllPlatforms()
        {
            var rVal = new PlatformSet
            {
                WhiteListPlatforms = new List<Platform>()
            };

            rVal.WhiteListPlatforms.AddRange(Acer_Checks.GetPlatforms());

            rVal.WhiteListPlatforms.AddRange(Asus_Checks.GetPlatforms());

            rVal.WhiteListPlatforms.AddRange(HpChecks.GetPlatforms());

            rVal.WhiteListPlatforms.AddRange(LenovoChecks.GetPlatforms());

            rVal.WhiteListPlatforms.AddRange(FujitsuChecks.GetPlatforms());

            rVal.WhiteListPlatforms.AddRange(ToshibaChecks.GetPlatforms());

            rVal.WhiteListPlatforms.AddRange(IntelChecks.GetPlatforms());

            rVal.WhiteListPlatforms.AddRange(ViewSonic_Checks.GetPlatforms());

            rVal.WhiteListPlatforms.AddRange(DellChecks.GetPlatforms());

            rVal.WhiteListPlatforms.AddRange(Newline_Checks.GetPlatforms());

            rVal.WhiteListPlatforms.AddRange(Prowise_Checks.GetPlatforms());

            rVal.WhiteListPlatforms.AddRange(VestelChecks.GetPlatforms()); 
            

            // Starts empty but non-null so merging can AddRange into it and the blacklist loop can
            // iterate; only cached data fills it.
            rVal.BlackListPlatforms = new List<Platform>();


            return rVal;


        }

        /// <summary>
        /// Appends without removing duplicates, so a later call appends entries that were already
        /// merged again; the lists only grow.
        /// </summary>
        private void MergeCachedPlatforms()
        {
            //cached platforms
            var cachedPlatforms = _onlineUpdate.GetCachedPlatforms();

            if (cachedPlatforms != null)
            {
                if(cachedPlatforms.WhiteListPlatforms != null)
                {
                    _platforms.WhiteListPlatforms.AddRange(cachedPlatforms.WhiteListPlatforms);
                }
                
                if(cachedPlatforms.BlackListPlatforms != null)
                {
                    _platforms.BlackListPlatforms.AddRange(cachedPlatforms.BlackListPlatforms);
                }
                
            }
        }

        public void DumpToConsole()
        {
            _platforms.PrintToConsole();
        }

        /// <summary>
        /// Never returns false: it either returns true or throws SmBiosDataMissingException once
        /// the retry has also failed.
        /// </summary>
        public bool IsValidSku(ISmBiosManager smBiosManager)
        {
            var rVal = IsValidSku_InternalList(smBiosManager);

            try
            {
                if (!rVal)
                {
                    // Blocks until the update finishes; running it through Task.Run keeps the
                    // await off the caller's synchronization context, and a failure surfaces from
                    // .Result as an exception caught below.
                    var isUpdated = Task.Run(() => _onlineUpdate.UpdateCachedPlatformsAsync()).Result;
                    if (isUpdated)
                    {
                        MergeCachedPlatforms();
                        // Retries exactly once, and only when the update reports that it changed
                        // something.
                        rVal = IsValidSku_InternalList(smBiosManager);
                    }
                }
            }
            catch (Exception ex)
            {
                // An update failure is only logged; rVal keeps its earlier false value, so the
                // throw below still happens.
                Log = Log + Environment.NewLine + "Error in updating the platform checks list/ Error " + ex.Message;
            }
            
            // The log is forwarded before any exception is thrown, so failed checks are recorded
            // too.
            LogToLoggingManager(Log);

            if (!rVal)
            {
                throw new SmBiosDataMissingException();
            }

            return rVal;
        }

        private void LogToLoggingManager(string message)
        {
            if (_logMessagesToLogManager)
            {
                _coreRuntimeContext?.LogManager?.LogMessage(Common.Logging.LogLevel.Info, "K868RKF", message);
            }
        }

        /// <summary>
        /// Returns true on the first whitelist match, and false on a blacklist hit or when nothing
        /// matches.
        /// </summary>
        private bool IsValidSku_InternalList(ISmBiosManager smBiosManager)
        {
            try
            {
                // Reset on every call so that a band detected in an earlier pass cannot leak into
                // this one.
                this._platforms.DetectedCpuGeneration = CpuGeneration.None;

                // Type 4 is the SMBIOS processor information structure; there may be several, one
                // per socket.
                List<ISmBiosTable> list = smBiosManager.GetTablesByType(4);

                var cpuGeneration = new ProcessorGenerationCheckResult();
                foreach (var processorTable in list)
                {
                    // For example, a byte value of 1 at offset 0x10 selects strings[0]. A byte of
                    // 0 gives index -1 and throws, which jumps to the outer catch and skips any
                    // remaining processor tables.
                    cpuGeneration = PlatformCheckHelper.GetProcessorGeneration(
                        processorTable.strings[processorTable.FormattedData[CpuStringOffset] - 1]);

                    if (cpuGeneration.Success)
                    {
                        break;
                    }
                }

                // An unparsed processor is treated as gen 8 or later, so only platforms that
                // accept that band can still pass.
                if (!cpuGeneration.Success)
                {
                    this._platforms.DetectedCpuGeneration = CpuGeneration.Generation8OrGreater;
                    this.Log = this.Log + $"{System.Environment.NewLine}. Could not find processor. {cpuGeneration.ErrorMessage}. We will assume is a Generation_8_Or_Greater, it will have to pass" + " the vpro and product specific checks anyway";
                }
                else if (cpuGeneration.Generation > 2 && cpuGeneration.Generation <= 7)
                {
                    // Covers generations 3 to 7. A successful result of 2 or lower fits no branch
                    // and leaves None, and then every platform's IsValidPlatform rejects it at the
                    // CPU check.
                    this._platforms.DetectedCpuGeneration = CpuGeneration.Generation7OrLess;
                }
                else if (cpuGeneration.Generation >= 8)
                {
                    this._platforms.DetectedCpuGeneration = CpuGeneration.Generation8OrGreater;
                }
            }
            catch (Exception ex)
            {
                this._platforms.DetectedCpuGeneration = CpuGeneration.Generation8OrGreater;
                this.Log = this.Log + System.Environment.NewLine + ". Could not find processor. " + ex.Message + ". We will assume is a Generation_8_Or_Greater, it will have to pass the vpro and product specific checks anyway";
            }

            // Checked before the whitelist, so a blacklisted machine fails even if it would also
            // be whitelisted. An entry that throws is logged and skipped.
            foreach (Platform platform in this._platforms.BlackListPlatforms)
            {
                try
                {
                    if (platform.IsValidPlatform(smBiosManager, this._platforms.DetectedCpuGeneration))
                    {
                        this.Log = this.Log + System.Environment.NewLine + "Platform is blacklisted";
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    this.Log = this.Log + System.Environment.NewLine + "Error checking blacklisted platforms. " + ex.Message;
                }
            }

            foreach (Platform platform in this._platforms.WhiteListPlatforms)
            {
                try
                {
                    this.Log = this.Log + System.Environment.NewLine + "Checking... " + platform.Name;

                    // Platform.Log is the entry's own running log and is never reset here, so on a
                    // retry pass its earlier text is appended again.
                    if (platform.IsValidPlatform(smBiosManager, this._platforms.DetectedCpuGeneration))
                    {
                        this.Log += platform.Log;

                        this.Log = this.Log + System.Environment.NewLine + "Platform is valid " + platform.Name;
                        // Set only on success; a failed run leaves any earlier value in place.
                        this.PlatformPassed = platform;
                        return true;
                    }

                    this.Log += platform.Log;
                }
                catch (Exception ex)
                {
                    this.Log = this.Log + System.Environment.NewLine + "Failed while validating platform " + platform.Name + ": " + ex.Message;
                }

                // Reached both after a non-match and after an exception from that entry.
                this.Log = this.Log + System.Environment.NewLine + "Platform is invalid " + platform.Name + ". ";
            }

            return false;
        }


    }
}
