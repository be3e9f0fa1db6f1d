/*
 * Records usage, session, performance and system-inventory telemetry as TelemetryEntity rows in a
 * repository, and hands them to a ranger plugin for sending when a session ends. Nearly every
 * event passes through LogEvent, which drops it unless the user has accepted the privacy
 * statement, writes a new row for initial and regular events, and for final events only updates
 * the end time of the matching earlier row. Session state (current session id, start and end
 * times, peer-to-peer flag) is set by StartSession and used by EndSession and by every event
 * logged in between, so StartSession must run first for events to carry the right session id.
 * Behavior splits on the device type read once in the constructor: Hub devices also count plugin
 * use, run performance sampling threads and collect a fuller monthly inventory, while Client
 * devices skip those parts.
 */
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Module.Common;
using Intel.Alrovel.Common.Telemetry;
using Intel.Alrovel.Windows.Core.Context.Client;
using Intel.Alrovel.Windows.Core.Context.Hub;
using Intel.Alrovel.Windows.Core.LoggingSubsystem;
using Intel.Alrovel.Windows.Core.LoggingSubsystem.Telemetry;
using Intel.Alrovel.Windows.Core.Registry;
using Intel.Alrovel.Windows.Core.SmBios;
using Intel.Alrovel.Windows.Core.VproAndPlatformCheck;
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Windows;
using System.Windows.Input;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Intel.Alrovel.Utilities.Helper;
using System.Globalization;


namespace Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Telemetry
{
    /// <summary>
    /// Hub and Client both use this class; the device type fixed at construction selects which
    /// branches run, and the plugin counter exists only on the Hub.
    /// </summary>
    public class TelemetryManager : MarshalByRefObjectBase, ITelemetryManager
    {
        #region Class LifeCycle

        /// <summary>
        /// Rejects any null dependency with ArgumentNullException, then reads the device type once.
        /// On a Hub it initializes PerformanceManager with this instance and builds the plugin
        /// counter with a concurrency level of twice the processor count (8 processors give 16) and
        /// an initial capacity of 100. On a Client the counter stays null, which is why every use
        /// of it is guarded by a Hub check or a null check.
        /// </summary>
        public TelemetryManager(ITelemetryRangerPlugin telemetryTelemetryRangerPlugin, ICoreRuntimeContextAdapter coreRuntimeContextAdapter,
            ILoggingManager loggingManager, ITelemetryEntityRepository telemetryEntityRepository)
        {
            _telemetryRangerPlugin = telemetryTelemetryRangerPlugin ?? throw new ArgumentNullException(nameof(telemetryTelemetryRangerPlugin));
            _coreRuntimeContextAdapter = coreRuntimeContextAdapter ?? throw new ArgumentNullException(nameof(coreRuntimeContextAdapter));
            _loggingManager = loggingManager ?? throw new ArgumentNullException(nameof(loggingManager));
            _telemetryEntityRepository = telemetryEntityRepository ?? throw new ArgumentNullException(nameof(telemetryEntityRepository));

            _deviceType = _coreRuntimeContextAdapter.GetDeviceType();
            // We will initialize the data just in Hub.
            if (_deviceType == DeviceType.Hub)
            {
                PerformanceManager.Initialize(this, _loggingManager);
                if (_pluginUseCount == null)
                {
                    lock (_pluginUsedLock)
                    {
                        var processorCount = Environment.ProcessorCount;
                        var concurrencyLevel = processorCount * 2;
                        _pluginUseCount = new ConcurrentDictionary<string, int>(concurrencyLevel, 100);
                    }
                }
            }
        }

        #endregion Class LifeCycle

        #region Interface ITelemetryManager

        /// <summary>
        /// Logs a WorkflowStart event sourced from the given module, with the caller's pairs as
        /// metadata; null lists and lists of more than 10 entries are dropped without logging
        /// anything.
        /// </summary>
        public void LogTelemetryEvent(Guid moduleId, List<KeyValuePair<string, string>> parameters)
        {
            // since no control of the number of entries at parameters, we do cuantity control here
            if (parameters == null)
                return;
            if (parameters.Count > 10)
                return;
            var metadata = new List<Metadata>();
            var indexCounter = new Dictionary<string, int>();
            foreach (var p in parameters)
            {
                var aux = new Metadata { Key = p.Key, Value = p.Value};
                var index = 0;
                // When an equal entry is already in the list, the new one gets an Index so repeats
                // can be told apart. The first repeat of a key gets 1 and each later repeat of
                // that key one more, because the counter is keyed on Key alone; entries with no
                // match keep Index 0. Example, when Metadata equality matches the pairs: three
                // identical (A, x) pairs get indices 0, 1, 2.
                if (metadata.Contains(aux))
                {
                    if (indexCounter.TryGetValue(aux.Key, out index))
                    {
                        index++;
                        // Remove then Add replaces the stored count with the incremented one.
                        indexCounter.Remove(aux.Key);
                        indexCounter.Add(aux.Key, index);
                    }
                    else
                    {
                        index = 1;
                        indexCounter.Add(aux.Key, index);
                    }
                }
                aux.Index = index;
                metadata.Add(aux);
            }
            LogEvent(TelemetryEvent.WorkflowStart, TelemetryType.Regular, moduleId, DateTime.UtcNow, GetUserId(), metadata);
        }

        public void SetPresentingStartType(TelemetryEvent type)
        {
            // Only remembered here; nothing is logged until LogPresentingStart.
            _type = type;
        }

        public void SetPresentingStartTechnology(TelemetryEvent technology)
        {
            _technology = technology;
        }

        /// <summary>
        /// Opens Initial rows for the chosen technology and, on a Client only, the chosen type. It
        /// records what it opened so LogPresentingStop closes the same events even if the setters
        /// are called again in between.
        /// </summary>
        public void LogPresentingStart()
        {
            LogEvent(_technology, TelemetryType.Initial, GetCoreId(), DateTime.UtcNow, GetUserId());
            _lastTechnologyStarted = _technology;
            // On a Hub the type row is not opened and _lastTypeStarted keeps its previous value.
            if (_deviceType == DeviceType.Hub)
            {
                return;
            }
            LogEvent(_type, TelemetryType.Initial, GetCoreId(), DateTime.UtcNow, GetUserId());
            _lastTypeStarted = _type;
        }

        /// <summary>
        /// Closes both remembered events by updating the end time of their rows for the current
        /// user and session; LogEvent never writes a new row for a Final event.
        /// </summary>
        public void LogPresentingStop()
        {
            LogEvent(_lastTechnologyStarted, TelemetryType.Final, GetCoreId(), DateTime.UtcNow, GetUserId());
            LogEvent(_lastTypeStarted, TelemetryType.Final, GetCoreId(), DateTime.UtcNow, GetUserId());
        }

        /// <summary>
        /// Initial/Final pair: the stop updates the row this start opened, matched on event, user
        /// and session.
        /// </summary>
        public void LogLockMeetingStart()
        {
            LogEvent(TelemetryEvent.MeetingLockSystem, TelemetryType.Initial, GetCoreId(), DateTime.UtcNow, GetUserId());
        }

        public void LogLockMeetingStop()
        {
            LogEvent(TelemetryEvent.MeetingLockSystem, TelemetryType.Final, GetCoreId(), DateTime.UtcNow, GetUserId());
        }

        public void LogExtendedDisplayStart()
        {
            // Sourced from a fixed module id rather than the core id; the matching Final update
            // ignores the source and matches on event, user and session.
            LogEvent(TelemetryEvent.Extend, TelemetryType.Initial, new Guid("6E74DE91-1458-4793-9110-50DD087E6FCF"), DateTime.UtcNow, GetUserId());
        }

        public void LogExtendedDisplayStop()
        {
            LogEvent(TelemetryEvent.Extend, TelemetryType.Final, new Guid("6E74DE91-1458-4793-9110-50DD087E6FCF"), DateTime.UtcNow, GetUserId());
        }

        public void LogConnectingThroughMeetingId()
        {
            LogEvent(TelemetryEvent.ClientConnecting, TelemetryType.Regular, GetCoreId(), DateTime.UtcNow, GetUserId());
        }

        public void LogConnectingThroughPin()
        {
            LogEvent(TelemetryEvent.SessionPin, TelemetryType.Regular, GetCoreId(), DateTime.UtcNow, GetUserId());
        }

        public void LogScheduledMeetingLinkClicked()
        {
            LogEvent(TelemetryEvent.ScheduledMeetingLinkClicked, TelemetryType.Regular, GetCoreId(), DateTime.UtcNow, GetUserId());
        }

        /// <summary>
        /// One metadata entry with the mode's enum name as its value; StartSession calls this on
        /// Hubs for each new session.
        /// </summary>
        public void LogModerationMode(ModerationMode mode)
        {
            var metadata = new List<Metadata>();
            var metadataElem = new Metadata { Key = "Moderation mode", Value = mode.ToString() };
            metadata.Add(metadataElem);

            LogEvent(TelemetryEvent.ModerationModeCurrString, TelemetryType.Regular, GetCoreId(), DateTime.UtcNow, GetUserId(), metadata);
        }

        public void LogAnnotation()
        {
            LogEvent(TelemetryEvent.AnnotationUsed , TelemetryType.Regular, GetCoreId(), DateTime.UtcNow, GetUserId());
        }

        /// <summary>
        /// Logs at most once per session: the current session id is remembered after logging, so
        /// later calls in the same session do nothing. Before any session starts both ids are
        /// Guid.Empty, so nothing is logged.
        /// </summary>
        public void LogSimultaneousScreenSharing()
        {
            if (_lastSessionSaved != _currentSession)
            {
                _lastSessionSaved = _currentSession;
                LogEvent(TelemetryEvent.SimultaneousScreenSharingMaxCount, TelemetryType.Regular, GetCoreId(), DateTime.UtcNow, GetUserId());
            }            
        }

        public void LogRemoteView(Guid moduleId)
        {
            // Only the one fixed module id is logged; calls for any other module return without an
            // event.
            if (moduleId != new Guid("56E2E3A4-A649-42C5-A67E-D7B20C3F0A3E"))
                return;
            LogEvent(TelemetryEvent.RemoteView, TelemetryType.Regular, moduleId, DateTime.UtcNow, GetUserId());
        }

        /// <summary>
        /// Runs the inventory collectors at most once per 30-day window, as decided by
        /// IsTimeToCollectData. That method stores the next due time before any collector runs, so
        /// an exception from a collector is logged, ends the pass without the summary row, and is
        /// not retried until the next window.
        /// </summary>
        public void CheckMonthlyEvents()
        {
            try
            {
                // Check that if it's time to log this event
                if (!IsTimeToCollectData())
                {
                    return;
                }

                // The start and end stamps bracket the collectors and are written as one summary
                // row by SaveMonthlyTelemetryData.
                _collectionStart = DateTime.UtcNow;
                if (_deviceType == DeviceType.Hub)
                {
                    CollectHardwareInventory();
                    CollectMonitorsResolution();
                    CollectMonitorsTouchEnabled();
                    CollectMonitorsConnected();
                    CollectOsData();
                    CollectProcessorData();
                    CollectAmtProvisions();
                    CollectLanguageData();
                }
                else
                {
                    // Clients send only OS, processor and language data; monitor, hardware and
                    // provisioning data come from Hubs only.
                    CollectOsData();
                    CollectProcessorData();
                    CollectLanguageData();
                }
                _collectionEnd = DateTime.UtcNow;
                SaveMonthlyTelemetryData(); 
            }
            catch (Exception ex)
            {
                _loggingManager.LogException(GetType().Name, ex.Message, ex);
            }
        }

        /// <summary>
        /// Each performance method below wraps one number in a single metadata entry and logs it as
        /// a Regular event. Invariant culture keeps the decimal point a dot on every locale, so
        /// 12.5 is stored as "12.5" and not "12,5".
        /// </summary>
        public void LogProcessorMaxUsage(double percentage)
        {
            var metadata = new List<Metadata>();
            var metadataElem = new Metadata { Key = "Processor max usage", Value = percentage.ToString(CultureInfo.InvariantCulture) };
            metadata.Add(metadataElem);
            LogEvent(TelemetryEvent.PerformanceProcessorMax, TelemetryType.Regular, GetCoreId(), DateTime.UtcNow, GetUserId(), metadata);
        }

        public void LogProcessorMinUsage(double percentage)
        {
            var metadata = new List<Metadata>();
            var metadataElem = new Metadata { Key = "Processor min usage", Value = percentage.ToString(CultureInfo.InvariantCulture) };
            metadata.Add(metadataElem);
            LogEvent(TelemetryEvent.PerformanceProcessorMin, TelemetryType.Regular, GetCoreId(), DateTime.UtcNow, GetUserId(), metadata);
        }

        public void LogProcessorAvgUsage(double percentage)
        {
            var metadata = new List<Metadata>();
            var metadataElem = new Metadata { Key = "Processor average usage", Value = percentage.ToString(CultureInfo.InvariantCulture) };
            metadata.Add(metadataElem);
            LogEvent(TelemetryEvent.PerformanceProcessorAvg, TelemetryType.Regular, GetCoreId(), DateTime.UtcNow, GetUserId(), metadata);
        }

        /// <summary>
        /// Same pattern as the processor values; the memory figure is stored as given by the
        /// caller, with no unit added.
        /// </summary>
        public void LogMemoryMaxUsage(double memory)
        {
            var metadata = new List<Metadata>();
            var metadataElem = new Metadata { Key = "Memory max usage", Value = memory.ToString(CultureInfo.InvariantCulture) };
            metadata.Add(metadataElem);
            LogEvent(TelemetryEvent.PerformanceMemoryMax, TelemetryType.Regular, GetCoreId(), DateTime.UtcNow, GetUserId(), metadata);
        }

        public void LogMemoryMinUsage(double memory)
        {
            var metadata = new List<Metadata>();
            var metadataElem = new Metadata { Key = "Memory min usage", Value = memory.ToString(CultureInfo.InvariantCulture) };
            metadata.Add(metadataElem);
            LogEvent(TelemetryEvent.PerformanceMemoryMin, TelemetryType.Regular, GetCoreId(), DateTime.UtcNow, GetUserId(), metadata);
        }

        public void LogMemoryAvgUsage(double memory)
        {
            var metadata = new List<Metadata>();
            var metadataElem = new Metadata { Key = "Memory average usage", Value = memory.ToString(CultureInfo.InvariantCulture) };
            metadata.Add(metadataElem);
            LogEvent(TelemetryEvent.PerformanceMemoryAvg, TelemetryType.Regular, GetCoreId(), DateTime.UtcNow, GetUserId(), metadata);
        }

        /// <summary>
        /// Network figures are stored as the raw double from the caller, e.g. 1536.25 becomes
        /// "1536.25".
        /// </summary>
        public void LogMaxDataSent(double bytesPerSecond)
        {
            var metadata = new List<Metadata>();
            var metadataElem = new Metadata { Key = "Network max data sent", Value = bytesPerSecond.ToString(CultureInfo.InvariantCulture) };
            metadata.Add(metadataElem);
            LogEvent(TelemetryEvent.PerformanceNetworkMaxSent, TelemetryType.Regular, GetCoreId(), DateTime.UtcNow, GetUserId(), metadata);
        }

        public void LogMinDataSent(double bytesPerSecond)
        {
            var metadata = new List<Metadata>();
            var metadataElem = new Metadata { Key = "Network min data sent", Value = bytesPerSecond.ToString(CultureInfo.InvariantCulture) };
            metadata.Add(metadataElem);
            LogEvent(TelemetryEvent.PerformanceNetworkMinSent, TelemetryType.Regular, GetCoreId(), DateTime.UtcNow, GetUserId(), metadata);
        }

        public void LogAvgDataSent(double bytesPerSecond)
        {
            var metadata = new List<Metadata>();
            var metadataElem = new Metadata { Key = "Network avg data sent", Value = bytesPerSecond.ToString(CultureInfo.InvariantCulture) };
            metadata.Add(metadataElem);
            LogEvent(TelemetryEvent.PerformanceNetworkAvgSent, TelemetryType.Regular, GetCoreId(), DateTime.UtcNow, GetUserId(), metadata);
        }

        public void LogMaxDataReceived(double bytesPerSecond)
        {
            var metadata = new List<Metadata>();
            var metadataElem = new Metadata { Key = "Network max data received", Value = bytesPerSecond.ToString(CultureInfo.InvariantCulture) };
            metadata.Add(metadataElem);
            LogEvent(TelemetryEvent.PerformanceNetworkMaxReceived, TelemetryType.Regular, GetCoreId(), DateTime.UtcNow, GetUserId(), metadata);
        }

        public void LogMinDataReceived(double bytesPerSecond)
        {
            var metadata = new List<Metadata>();
            var metadataElem = new Metadata { Key = "Network min data received", Value = bytesPerSecond.ToString(CultureInfo.InvariantCulture) };
            metadata.Add(metadataElem);
            LogEvent(TelemetryEvent.PerformanceNetworkMinReceived, TelemetryType.Regular, GetCoreId(), DateTime.UtcNow, GetUserId(), metadata);
        }

        public void LogAvgDataReceived(double bytesPerSecond)
        {
            var metadata = new List<Metadata>();
            var metadataElem = new Metadata { Key = "Network avg data received", Value = bytesPerSecond.ToString(CultureInfo.InvariantCulture) };
            metadata.Add(metadataElem);
            LogEvent(TelemetryEvent.PerformanceNetworkAvgReceived, TelemetryType.Regular, GetCoreId(), DateTime.UtcNow, GetUserId(), metadata);
        }

        /// <summary>
        /// The drop count is a double, so a whole number such as 42 is stored as "42" with no
        /// decimal part.
        /// </summary>
        public void LogPacketDrops(double totalPackets)
        {
            var metadata = new List<Metadata>();
            var metadataElem = new Metadata { Key = "Network packet drops", Value = totalPackets.ToString(CultureInfo.InvariantCulture) };
            metadata.Add(metadataElem);
            LogEvent(TelemetryEvent.PerformanceNetworkDrops, TelemetryType.Regular, GetCoreId(), DateTime.UtcNow, GetUserId(), metadata);
        }

        /// <summary>
        /// Reads every SMBIOS table of type 0x83 and records whether provisioning is reported and,
        /// if so, a four-part driver string built from 16-bit fields at offsets 28 to 35 of the
        /// table's formatted data.
        /// </summary>
        public void CollectAmtProvisions()
        {
            var provisioned = false;
            // Get PowerShareSmBiosTables
            var smBiosManager = new SmBiosManager();
            smBiosManager.GetSmBiosTables();
            var tables = smBiosManager.GetTablesByType(0x83);
            var driverVersionRevision = 0;
            var driverVersionMinor = 0;
            var driverVersionReleaseYear = 0;
            var driverVersionReleaseMonth = 0;
            // All matching tables are visited with no break, so when several qualify the last one
            // with bit 0 set decides the result; tables with bit 0 clear leave earlier values
            // unchanged.
            foreach (ISmBiosTable table in tables)
            {
                if ((table.FormattedData[0x18] & 1) == 1)
                {
                    // True only when the low two bits are exactly 01: a byte ending in binary 01
                    // gives true, one ending in 11 gives false.
                    provisioned = ((table.FormattedData[0x18] & 3) == 1);
                    if (provisioned)
                    {
                        var bytes = ExtractBytesFromArray(28, 29, table.FormattedData);
                        // BitConverter reads the two bytes in the machine's byte order; on
                        // little-endian Windows bytes 0x05, 0x00 give 5, and values of 0x8000 or
                        // more come out negative because Int16 is signed.
                        driverVersionRevision = BitConverter.ToInt16(bytes, 0);

                        bytes = ExtractBytesFromArray(30, 31, table.FormattedData);
                        driverVersionMinor = BitConverter.ToInt16(bytes, 0);

                        bytes = ExtractBytesFromArray(32, 33, table.FormattedData);
                        driverVersionReleaseYear = BitConverter.ToInt16(bytes, 0);

                        bytes = ExtractBytesFromArray(34, 35, table.FormattedData);
                        driverVersionReleaseMonth = BitConverter.ToInt16(bytes, 0);
                    }
                }
            }
            var metadata = new List<Metadata>();
            var metadataElem = new Metadata { Key = "Provisioned", Value = provisioned.ToString() };
            metadata.Add(metadataElem);
            if (provisioned)
            {
                // Fields are joined as minor.revision.month.year, so minor 11 and revision 8 give
                // a string starting "11.8.".
                metadataElem = new Metadata
                {
                    Key = "Driver", Value = driverVersionMinor + "." + driverVersionRevision + "." +
                                            driverVersionReleaseMonth + "." + driverVersionReleaseYear
                };
                metadata.Add(metadataElem);
            }
            // The event is logged even when no table qualifies, with Provisioned False and no
            // Driver entry.
            LogEvent(TelemetryEvent.SystemDetailAmtProvision , TelemetryType.Regular, GetCoreId(), DateTime.UtcNow, GetUserId(), metadata);
        }

        /// <summary>
        /// Sets the session id and start time before anything else, since every event logged
        /// afterwards, including the peer-to-peer and moderation mode rows below, takes its session
        /// id from _currentSession.
        /// </summary>
        public void StartSession(object sender, EventArgs e)
        {
            _currentSession = _coreRuntimeContextAdapter.GetCurrentSessionId();
            _sessionStart = DateTime.UtcNow;
            // The peer-to-peer check runs on both device types; on a Hub it still reads the client
            // runtime context.
            CheckPeerToPeer();
            if (_deviceType != DeviceType.Hub)
            {
                return;
            }
            // Hub only: plugin counts restart at zero for each session, and performance sampling
            // starts on its own thread so this handler returns without waiting.
            _pluginUseCount.Clear();
            LogModerationMode(HubCoreRuntimeContext.Instance.SessionContext.ModerationMode);
            ThreadManager.Instance.CreateThread(PerformanceManagerSessionStart, GetType().Name + "PerformanceManagerSessionStart").Start();
        }

        /// <summary>
        /// Adapter for events that pass a UserInfo; the user info is not used.
        /// </summary>
        public void OnStartSession(object sender, UserInfo userInfo)
        {
            StartSession(sender, EventArgs.Empty);
        }

        /// <summary>
        /// Closes the session in a fixed order: Hub performance and plugin events, version,
        /// peer-to-peer stop, then the session summary row, and only then asks the ranger plugin to
        /// collect and send, so this session's rows are in the repository before sending. An
        /// exception stops the remaining steps and is logged.
        /// </summary>
        public void EndSession(object sender, EventArgs e)
        {
            try
            {
                if (_deviceType == DeviceType.Hub)
                {
                    // The thread is started and not waited on; the steps below continue at once.
                    ThreadManager.Instance.CreateThread(PerformanceManagerSessionEnd, GetType().Name + "PerformanceManagerSessionEnd").Start();
                    LogPluginUsed();
                }
                LogVersion();
                // Closes the peer-to-peer row that CheckPeerToPeer opened at session start, for
                // the user recorded then.
                if (_peerToPeerActivated)
                    LogPeerToPeerStop();
                _sessionEnd = DateTime.UtcNow;
                SaveSessionTelemetryData();
                _telemetryRangerPlugin.CollectAndSendData(_deviceType);
            }
            catch (Exception ex)
            {
                _loggingManager.LogException(GetType().Name, ex.Message, ex);
            }
        }

        public void OnEndSession(object sender, UserInfo userInfo)
        {
            EndSession(sender, EventArgs.Empty);
        }

        public void LogVersion()
        {
            // A null version from the context adapter skips the event.
            Version version = _coreRuntimeContextAdapter.GetAlrovelVersion();
            if (version == null)
            {
                return;
            }
            var metadata = new List<Metadata>();
            var metadataElem = new Metadata { Key = "Version", Value = version.ToString() };
            metadata.Add(metadataElem);
            LogEvent(TelemetryEvent.AlrovelVersion, TelemetryType.Regular, GetCoreId(), DateTime.UtcNow, GetUserId(), metadata);
        }

        public void LogPluginInstalled(string pluginName, Version pluginVersion)
        {
            var metadata = new List<Metadata>();
            var metadataElem = new Metadata { Key = "Plugin Name", Value = pluginName };
            metadata.Add(metadataElem);
            metadataElem = new Metadata { Key = "Plugin Version", Value = pluginVersion.ToString() };
            metadata.Add(metadataElem);
        }

        /// <summary>
        /// Guards the read-increment-update sequence in PluginUsed so two threads counting the same
        /// plugin do not lose an increment.
        /// </summary>
        private readonly object _pluginUsedLock = new object();

        /// <summary>
        /// Counts one use of the named plugin for the current session, on Hubs only. Calls are
        /// throttled: any call less than 30 seconds after _lastTimePluginCounted is ignored, and
        /// that time moves only when an existing name is incremented, not when a new name is added.
        /// Example: a use 10 s after the last increment is dropped; one at 45 s counts.
        /// </summary>
        public void PluginUsed(string name)
        {
            try
            {
                if (_deviceType != DeviceType.Hub)
                    return;
                var timeSinceLastLog = (DateTime.Now - _lastTimePluginCounted).TotalSeconds;
                if (timeSinceLastLog < 30)
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                _loggingManager.LogException(GetType().Name, "At PluginUsed", ex);
                return;
            }

            Exception exceptionToLog = null;
            lock (_pluginUsedLock)
            {
                try
                {
                    // The update compares against the value just read; with the lock held it
                    // cannot change in between, so a count read as 3 becomes 4.
                    if (_pluginUseCount.ContainsKey(name))
                    {
                        int auxCount;
                        _pluginUseCount.TryGetValue(name, out auxCount);
                        auxCount++;
                        _pluginUseCount.TryUpdate(name, auxCount, (auxCount - 1));
                        _lastTimePluginCounted = DateTime.Now;
                        return;
                    }
                    // The first counted use of a name since the last Clear starts its count at 1.
                    _pluginUseCount.TryAdd(name, 1);
                }
                catch (Exception ex)
                {
                    // The exception is kept and logged after the lock is released, so logging
                    // never runs while other callers wait on the lock.
                    exceptionToLog = ex;
                }
            }
            if(exceptionToLog!=null)
            {
                _loggingManager.LogException(GetType().Name, "At PluginUsed", exceptionToLog);
            }
        }

        /// <summary>
        /// Writes one PluginUsed event per counted plugin, with the plugin name as key and its
        /// count as value. On a Client the counter is null; the thrown ArgumentNullException is
        /// caught and logged, so no events are written.
        /// </summary>
        public void LogPluginUsed()
        {
            try
            {
                if (_pluginUseCount == null)
                    throw new ArgumentNullException("_pluginUseCount");
                // Keys is a snapshot, so names added by PluginUsed during the loop are not logged
                // in this pass.
                foreach (var name in _pluginUseCount.Keys)
                {
                    int count;
                    _pluginUseCount.TryGetValue(name, out count);
                    var metadata = new List<Metadata>();
                    var metadataElem = new Metadata { Key = name, Value = count.ToString() };
                    metadata.Add(metadataElem);
                    LogEvent(TelemetryEvent.PluginUsed, TelemetryType.Regular, GetCoreId(), DateTime.UtcNow, GetUserId(),
                        metadata);
                }
            }
            catch (Exception ex)
            {
                _loggingManager.LogException(GetType().Name, "At LogPluginUsed", ex);
            }
        }

        /// <summary>
        /// Uses the given user id rather than the local user, so LogClientConnectionStop must pass
        /// the same id to close this row.
        /// </summary>
        public void LogClientConnectionStart(Guid userId, Os operativeSystem)
        {
            var metadata = new List<Metadata>();
            var metadataElem = new Metadata { Key = "OS", Value = operativeSystem.ToString() };
            metadata.Add(metadataElem);

            LogEvent(TelemetryEvent.ClientConnection, TelemetryType.Initial, GetCoreId(), DateTime.UtcNow, userId, metadata);
        }

        public void LogClientConnectionStop(Guid userId)
        {
            LogEvent(TelemetryEvent.ClientConnection, TelemetryType.Final, GetCoreId(), DateTime.UtcNow, userId);
        }

        public void LogClientForcedToStartPresenting(System.Guid userId)
        {
            LogEvent(TelemetryEvent.ForcedToPresent, TelemetryType.Regular, GetCoreId(), DateTime.UtcNow, userId);
        }

        public void LogClientForcedToStopPresenting(Guid userId)
        {
            LogEvent(TelemetryEvent.ForcedToStopPresenting, TelemetryType.Regular, GetCoreId(), DateTime.UtcNow, userId);
        }

        public void LogClientPreviewed(Guid userId)
        {
            // TR: "Preview" is not accurate, this is referring to when a client's stream is shown in the client preview section, 
            // not when they are connecting to do a workflow like share/remote view.
            LogEvent(TelemetryEvent.SoloPresenterView, TelemetryType.Regular, GetCoreId(), DateTime.UtcNow, userId);
        }

        /// <summary>
        /// The user id is kept so LogPeerToPeerStop, which takes no argument, closes the row for
        /// the same user.
        /// </summary>
        public void LogPeerToPeerStart(Guid userId)
        {
            LogEvent(TelemetryEvent.PeerToPeerWithClient, TelemetryType.Initial, GetCoreId(), DateTime.UtcNow, userId);
            _peerToPeerUserId = userId;
        }

        public void LogPeerToPeerStop()
        {
            LogEvent(TelemetryEvent.PeerToPeerWithClient, TelemetryType.Final, GetCoreId(), DateTime.UtcNow, _peerToPeerUserId);
        }

        #endregion Interface ITelemetryManager

        #region Private

        /// <summary>
        /// Local user's id, used for every event that is not about a specific remote client.
        /// </summary>
        private Guid GetUserId()
        {
            return _coreRuntimeContextAdapter.GetUserId();
        }

        /// <summary>
        /// Source id for most events; only a few calls pass a module id of their own.
        /// </summary>
        private Guid GetCoreId()
        {
            return _coreRuntimeContextAdapter.GetCoreModuleId();
        }
        /// <summary>
        /// Central write path for events. Nothing is written unless the user has accepted the
        /// privacy statement. A Final event is never written as a new row: it updates the end time
        /// of the row matched by event, user and session, ignoring source and metadata. Other types
        /// create a row whose start and end times are both the timestamp, with an empty metadata
        /// list when none is given.
        /// </summary>
        private void LogEvent(TelemetryEvent telemetryEvent, TelemetryType telemetryType, Guid source, DateTime timestamp, Guid userId, List<Metadata> metadata = null)
        {
            if (!_coreRuntimeContextAdapter.DoesUserAcceptPrivacyStatement())
                return;

            var sessionId = _currentSession;
            // Clear the cache because we will log from different threads
            System.Globalization.CultureInfo.CurrentCulture.ClearCachedData();
            // Callers pass DateTime.UtcNow, which ToUniversalTime leaves unchanged; a local-kind
            // value would be converted.
            timestamp = timestamp.ToUniversalTime();
            if (telemetryType == TelemetryType.Final)
            {
                // Update Entity
                var auxTimestampe = timestamp;
                _telemetryEntityRepository.UpdateTelemetryEntityEndTimeStamp(telemetryEvent, userId, sessionId, auxTimestampe);
                return;
            }
            // Log New
            var auxTimestamp = timestamp;
            var telemetryEntity = new TelemetryEntity(sessionId, userId, telemetryEvent, auxTimestamp, auxTimestamp, source, _coreRuntimeContextAdapter.GetOrganizationId(), metadata ?? new List<Metadata>());
            _telemetryEntityRepository.Write(telemetryEntity);
        }

        /// <summary>
        /// Queries WMI for signed PnP drivers and logs one event holding a name-to-driver-version
        /// entry per device. The name is the first non-empty of FriendlyName, DeviceName and
        /// DeviceID; devices with no name or no driver version are left out.
        /// </summary>
        private void CollectHardwareInventory()
        {
            // Get basic hardware data
            var searcher = new ManagementObjectSearcher("Select * from Win32_PnPSignedDriver");
            var information = searcher.Get();
            var metadata = new List<Metadata>();
            foreach (var item in information)
            {
                var mo = (ManagementObject)item;
                // Null WMI properties become empty strings so the fallback chain below can compare
                // with Equals.
                var friendlyName = (mo["FriendlyName"] == null) ? "" : (string)mo["FriendlyName"];
                var deviceName = (mo["DeviceName"] == null) ? "" : (string)mo["DeviceName"];
                var deviceId = (mo["DeviceID"] == null) ? "" : (string)mo["DeviceID"];
                var name = "";
                if (!friendlyName.Equals(""))
                {
                    name = friendlyName;
                }
                else if (!deviceName.Equals(""))
                {
                    name = deviceName;
                }
                else if (!deviceId.Equals(""))
                {
                    name = deviceId;
                }
                if (!name.Equals("") && mo["DriverVersion"] != null && !((string)mo["DriverVersion"]).Equals(""))
                {
                    var metadataElem = new Metadata { Key = name, Value = (string)mo["DriverVersion"] };
                    metadata.Add(metadataElem);
                }
            }
            LogEvent(TelemetryEvent.HardwareInventory, TelemetryType.Regular, GetCoreId(), DateTime.UtcNow, GetUserId(), metadata);
        }

        /// <summary>
        /// Decides whether the 30-day collection is due, using a NextUpload value stored under a
        /// Hub or Client registry key. A missing, empty or unparseable value counts as due now.
        /// When due, the stored time advances 30 days from the previous due time and is saved
        /// before returning true; e.g. due on day 0 and checked on day 3 gives a next due time of
        /// day 30.
        /// </summary>
        private bool IsTimeToCollectData()
        {
            // Check if it's time to log the event
            string key;
            if (_deviceType == DeviceType.Hub)
            {
                key = "SOFTWARE\\Intel\\Intel Alrovel\\Hub";
            }
            else
            {
                key = "SOFTWARE\\Intel\\Intel Alrovel\\Client";
            }

            var savedTime = RegistryHelper.GetRegistry(key, "NextUpload", RegistryKeyType.Local) as string;
            if ((savedTime != null)  && (!savedTime.Equals("")))
            {
                try
                {
                    // DateTime.Parse uses the current culture; any parse failure falls back to
                    // now, which makes collection due.
                    _nextTimeToUpload = DateTime.Parse(savedTime);
                }
                catch (Exception)
                {
                    _nextTimeToUpload = DateTime.UtcNow;
                }
            }
            else
            {
                _nextTimeToUpload = DateTime.UtcNow;
            }

            if (DateTime.UtcNow >= _nextTimeToUpload)
            {
                _nextTimeToUpload = _nextTimeToUpload.AddDays(30);
                // Saved before collection starts, so the window advances even if a collector later
                // fails.
                RegistryHelper.SaveRegistryStatic(key, "NextUpload", _nextTimeToUpload, RegistryKeyType.Local, RegistryValueKind.String);
                _loggingManager.LogMessage(LogLevel.Debug, GetType().Name, $"Saved key {"NextUpload"} of type {RegistryValueKind.String} with value {_nextTimeToUpload}" + $" in {RegistryKeyType.Local} at {key}");
                return true;
            }
            return false;
        }

        /// <summary>
        /// One Resolution entry per screen as the width x height of its bounds, e.g. "1920x1080";
        /// entries share one key and keep screen order.
        /// </summary>
        private void CollectMonitorsResolution()
        {

            var metadata = new List<Metadata>();
            foreach (var screen in System.Windows.Forms.Screen.AllScreens)
            {
                var screenSize = screen.Bounds.Width + "x" + screen.Bounds.Height;
                var metadataElem = new Metadata { Key = "Resolution", Value = screenSize };
                metadata.Add(metadataElem);
            }

            LogEvent(TelemetryEvent.MonitorResolution, TelemetryType.Regular, GetCoreId(), DateTime.UtcNow, GetUserId(), metadata);
        }

        /// <summary>
        /// Counts touch-type tablet devices and pairs the count with the screen count, since touch
        /// devices are not mapped to screens: the first N entries say True and the rest up to the
        /// screen count say False. Example: 3 screens and 1 touch device give True, False, False; 2
        /// touch devices on 1 screen give True, True.
        /// </summary>
        private void CollectMonitorsTouchEnabled()
        {
            var amount = System.Windows.Forms.Screen.AllScreens.Length;
            var touchDevices = 0;
            foreach (var device in Tablet.TabletDevices.OfType<TabletDevice>().ToList())
            {
                if (device.Type == TabletDeviceType.Touch)
                    touchDevices++;
            }

            var metadata = new List<Metadata>();
            var index = 0;
            for (; index < touchDevices; index++)
            {
                var metadataElem = new Metadata { Key = "Touch Enabled", Value = "True" };
                metadata.Add(metadataElem);
            }

            for (; index < amount; index++)
            {
                var metadataElem = new Metadata { Key = "Touch Enabled", Value = "False" };
                metadata.Add(metadataElem);
            }
            LogEvent(TelemetryEvent.MonitorTouchEnabled , TelemetryType.Regular, GetCoreId(), DateTime.UtcNow, GetUserId(), metadata);
        }

        /// <summary>
        /// A single entry with the number of screens as text.
        /// </summary>
        private void CollectMonitorsConnected()
        {
            var amount = System.Windows.Forms.Screen.AllScreens.Length;
            var metadata = new List<Metadata>();
            var metadataElem = new Metadata { Key = "Monitors connected", Value = amount.ToString() };
            metadata.Add(metadataElem);
            LogEvent(TelemetryEvent.MonitorsCount, TelemetryType.Regular, GetCoreId(), DateTime.UtcNow, GetUserId(), metadata);
        }

        /// <summary>
        /// One OS entry per Win32_OperatingSystem instance, joining Caption, Version, BuildNumber
        /// and OSArchitecture with spaces; results that are not ManagementObject are skipped.
        /// </summary>
        private void CollectOsData()
        {
            var searcher = new ManagementObjectSearcher("Select * from Win32_OperatingSystem");
            var information = searcher.Get();
            var metadata = new List<Metadata>();
            foreach (var item in information)
            {
                var managementObject = item as ManagementObject;
                if (null == managementObject)
                {
                    continue;
                }

                var sOs = (string)managementObject["Caption"];
                sOs = sOs + " " + (string)managementObject["Version"];
                sOs = sOs + " " + (string)managementObject["BuildNumber"];
                sOs = sOs + " " + (string)managementObject["OSArchitecture"];
                var metadataElem = new Metadata { Key = "OS", Value = sOs };
                metadata.Add(metadataElem);
            }
            LogEvent(TelemetryEvent.OsVersion , TelemetryType.Regular, GetCoreId(), DateTime.UtcNow, GetUserId(), metadata);
        }

        /// <summary>
        /// One CPU entry per Win32_Processor instance, so a two-socket machine logs two entries.
        /// </summary>
        private void CollectProcessorData()
        {
            var searcher = new ManagementObjectSearcher("Select * from Win32_Processor");
            var information = searcher.Get();
            var metadata = new List<Metadata>();
            foreach (var item in information)
            {
                var mo = (ManagementObject)item;
                var metadataElem = new Metadata { Key = "CPU", Value = (string)mo["Name"] };
                metadata.Add(metadataElem);
            }

            LogEvent(TelemetryEvent.ProcessorModel, TelemetryType.Regular, GetCoreId(), DateTime.UtcNow, GetUserId(), metadata);
        }

        /// <summary>
        /// Logs three culture names, such as "en-US": installed UI culture, current UI culture and
        /// current formatting culture.
        /// </summary>
        private void CollectLanguageData()
        {
            var metadata = new List<Metadata>();
            // SystemDetail #14 - Installed language setting
            var currentCulture = CultureInfo.InstalledUICulture;
            var metadataElem = new Metadata { Key = "Installed language", Value = currentCulture.Name };
            metadata.Add(metadataElem);

            // SystemDetail #15 - User Interface language setting
            currentCulture = CultureInfo.CurrentUICulture;
            metadataElem = new Metadata { Key = "UI language", Value = currentCulture.Name };
            metadata.Add(metadataElem);

            // SystemDetail #16 - Language/culture format setting
            currentCulture = CultureInfo.CurrentCulture;
            metadataElem = new Metadata { Key = "Language", Value = currentCulture.Name };
            metadata.Add(metadataElem);

            LogEvent(TelemetryEvent.CurrentLanguage, TelemetryType.Regular, GetCoreId(), DateTime.UtcNow, GetUserId(), metadata);
        }

        /// <summary>
        /// Writes the session summary row with the start and end times set in StartSession and
        /// EndSession; it goes straight to the repository, so the privacy check in LogEvent does
        /// not apply to it.
        /// </summary>
        private void SaveSessionTelemetryData()
        {
            var telemetryEntity = new TelemetryEntity(_currentSession, TelemetryEvent.UseCaseNotTelemetryEvent, _sessionStart, _sessionEnd, _coreRuntimeContextAdapter.GetOrganizationId());
            _telemetryEntityRepository.Write(telemetryEntity);
        }

        /// <summary>
        /// Writes the monthly summary row with Guid.Empty as session id and the collection window
        /// set in CheckMonthlyEvents; like the session row it goes straight to the repository
        /// without LogEvent.
        /// </summary>
        private void SaveMonthlyTelemetryData()
        {
            var telemetryEntity = new TelemetryEntity(Guid.Empty, TelemetryEvent.NotTelemetryEvent, _collectionStart, _collectionEnd, _coreRuntimeContextAdapter.GetOrganizationId());
            _telemetryEntityRepository.Write(telemetryEntity);
        }

        /// <summary>
        /// Thread entry point; exceptions are caught and logged here because nothing else observes
        /// them on this thread.
        /// </summary>
        private void PerformanceManagerSessionStart()
        {
            try
            {
                PerformanceManager.OnSessionStart();
            }
            catch (Exception ex)
            {
                _loggingManager.LogException(GetType().Name, "At PerformanceManagerSessionStart", ex);
            }
        }

        /// <summary>
        /// Thread entry point for session end; same exception handling as the start handler.
        /// </summary>
        private void PerformanceManagerSessionEnd()
        {
            try
            {
                PerformanceManager.OnSessionEnd();
            }
            catch (Exception ex)
            {
                _loggingManager.LogException(GetType().Name, "At PerformanceManagerSessionEnd", ex);
            }

        }

        /// <summary>
        /// Checks if peer to peer is being used when the session starts.
        /// The 'peer to peer start' UI needs to be shown after the connection is established to determine if peer to peer is actually used.
        /// </summary>
        private void CheckPeerToPeer()
        {
            // A null PeerToPeerManager counts as not active. EndSession reads this flag to decide
            // whether to close the row.
            _peerToPeerActivated = ClientCoreRuntimeContext.Instance.PeerToPeerManager != null && ClientCoreRuntimeContext.Instance.PeerToPeerManager.IsPeerToPeerStartUiBeingShown;
            if (_peerToPeerActivated)
                LogPeerToPeerStart(GetUserId());
        }

        /// <summary>
        /// Copies the inclusive range start..end, so (28, 29) returns 2 bytes; an end past the
        /// array's length throws IndexOutOfRangeException.
        /// </summary>
        private byte[] ExtractBytesFromArray(int start, int end, byte[] array)
        {
            var bytes = new List<byte>();
            for (var index = start; index <= end; index++)
            {
                bytes.Add(array[index]);
            }
            return bytes.ToArray();
        }
        #endregion Private

        #region Properties
        /// <summary>
        /// Fixed at construction; every Hub/Client branch reads it.
        /// </summary>
        private readonly DeviceType _deviceType;

        /// <summary>
        /// Chosen by the setters and read when presenting starts.
        /// </summary>
        private TelemetryEvent _technology;
        private TelemetryEvent _type;
        /// <summary>
        /// What LogPresentingStart actually opened, read by LogPresentingStop.
        /// </summary>
        private TelemetryEvent _lastTechnologyStarted;
        private TelemetryEvent _lastTypeStarted;

        private readonly ITelemetryRangerPlugin _telemetryRangerPlugin;

        /// <summary>
        /// Only used inside IsTimeToCollectData; the registry value is the copy that lasts between
        /// runs.
        /// </summary>
        private DateTime _nextTimeToUpload;

        /// <summary>
        /// Session for which the screen-sharing event was last logged; Guid.Empty until the first
        /// one.
        /// </summary>
        private Guid _lastSessionSaved = new Guid();
        
        /// <summary>
        /// Set by StartSession and stamped on every row from then on; EndSession does not clear it.
        /// </summary>
        private Guid _currentSession;
        private DateTime _sessionStart;
        private DateTime _sessionEnd;
        private DateTime _collectionStart;
        private DateTime _collectionEnd;

        /// <summary>
        /// Null on Clients; on Hubs cleared at each session start.
        /// </summary>
        private readonly ConcurrentDictionary<string, int> _pluginUseCount;
        /// <summary>
        /// Starts at construction in local time, so PluginUsed ignores calls for the first 30
        /// seconds after construction.
        /// </summary>
        private DateTime _lastTimePluginCounted = DateTime.Now;

        /// <summary>
        /// Set by CheckPeerToPeer at session start; read by EndSession.
        /// </summary>
        private bool _peerToPeerActivated;
        private Guid _peerToPeerUserId;

        private readonly ICoreRuntimeContextAdapter _coreRuntimeContextAdapter;
        private readonly ILoggingManager _loggingManager;

        private readonly ITelemetryEntityRepository _telemetryEntityRepository;
        #endregion Properties
    }
}
