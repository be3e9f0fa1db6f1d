/*
 * Samples this process's CPU and private memory every ten seconds, plus its .NET networking byte
 * counters and machine-wide packet errors, and keeps per-session minimum, maximum and
 * running-average figures. Those figures go to the telemetry manager when a session ends.
 * Initialize must run first: it stores the managers and starts a background thread whose
 * StartTimer resolves the process counters and starts a timer. OnSessionStart and OnSessionEnd
 * bracket a session, and the timer callback ignores ticks outside one. All state is static and
 * shared between the timer callback and the session methods, and network totals are kept relative
 * to baselines captured at each session end.
 */
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Telemetry;
using System;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Threading;
using System.Timers;

namespace Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Telemetry
{
    public static class PerformanceManager
    {
        private static ITelemetryManager _telemetryManager;
        private static ILoggingManager _loggingManager;
        /// <summary>
        /// Per-process "% Processor Time", whose value can exceed 100 on a multicore machine; it is
        /// divided by _coreCount when read.
        /// </summary>
        private static PerformanceCounter _totalProcessorTimeCounter;
        private static PerformanceCounter _bytesSentCounter;
        private static PerformanceCounter _bytesReceivedCounter;
        private static PerformanceCounter _ramCounter;
        private static int _coreCount;
        /// <summary>
        /// True from OnSessionStart until the first accepted sample, which seeds min, max and
        /// average instead of being compared against them.
        /// </summary>
        private static bool _firstLecture;
        private static bool _sessionActive;
        private static bool _networkActive;
        /// <summary>
        /// Number of accepted processor and memory samples in the current session; it is the
        /// divisor of the running averages.
        /// </summary>
        private static long _sampleSize;
        /// <summary>
        /// Count of network samples in the session; at 1 the network figures are seeded, and
        /// OnSessionEnd zeroes it so the next session reseeds them.
        /// </summary>
        private static long _networkSampleSize;
        /// <summary>
        /// Milliseconds between timer ticks; also used to turn per-interval byte deltas into bytes
        /// per second.
        /// </summary>
        private static long _samplingInterval;

        private static double _maxProcessor;
        private static double _minProcessor;
        private static double _avgProcessor;

        private static double _maxMemory;
        private static double _minMemory;
        private static double _avgMemory;

        private static double _maxSentData;
        private static double _minSentData;
        private static double _avgSentData;
        /// <summary>
        /// Bytes sent during the latest interval, that is, the change in the session-relative
        /// reading since the previous tick.
        /// </summary>
        private static double _lastValueDataSent;
        /// <summary>
        /// Session-relative cumulative bytes sent at the previous tick, the baseline for the next
        /// delta; zeroed at session end.
        /// </summary>
        private static double _lastReadingDataSent;
        /// <summary>
        /// Cumulative counter reading taken at the last session end, subtracted so each session's
        /// deltas start from zero.
        /// </summary>
        private static double _lastSessionTotalDataSent;
        /// <summary>
        /// Limits logging to one exception per session; OnSessionStart clears it.
        /// </summary>
        private static bool _errorOnSession = false;

        private static double _maxReceivedData;
        private static double _minReceivedData;
        private static double _avgReceivedData;
        private static double _lastValueReceivedData;
        private static double _lastReadingDataReceived;
        private static double _lastSessionTotalDataReceived;

        /// <summary>
        /// Packet errors summed over all interfaces since the baseline taken at the last session
        /// end, not per interval.
        /// </summary>
        private static double _lastValuePacketDrops;
        private static double _lastSessionTotalPacketDrops;

        private static Process _currentProcess;
        /// <summary>
        /// Instance name of this process in the "Process" category, set in StartTimer and read by
        /// GetPerfCounterForProcessId.
        /// </summary>
        private static string _instanceName;

        public static void Initialize(ITelemetryManager telemetryManager, ILoggingManager loggingManager)
        {
            _telemetryManager = telemetryManager ?? throw new ArgumentNullException(nameof(telemetryManager));
            _loggingManager = loggingManager ?? throw new ArgumentNullException(nameof(loggingManager));
            _coreCount = Environment.ProcessorCount;
            _samplingInterval = 10000;
            _lastSessionTotalDataSent = 0;
            _lastSessionTotalDataReceived = 0;
            _lastValueDataSent = 0;
            _lastValueReceivedData = 0;
            _currentProcess = Process.GetCurrentProcess();
            // StartTimer runs on this thread, resolves the counters, starts the timer and returns;
            // sampling then continues in the timer's Elapsed callbacks.
            ThreadStart threadStart = new ThreadStart(StartTimer);
            Thread thread = ThreadManager.Instance.CreateThread(threadStart, "Hardware metrics");
            thread.Start();
        }

        public static void OnSessionStart()
        {
            try
            {
                // The per-session flags are reset before any counter is touched, so CPU and memory
                // are still recorded for this session even if creating the network counters fails.
                _sessionActive = true;
                _firstLecture = true;
                _sampleSize = 0;
                _errorOnSession = false;
                // Empty when no networking instance name contains the application name; the
                // session still runs, and IsNetworkReady can create the byte counters later.
                string instanceName = GetInstanceName(".NET CLR Networking");
                if (string.IsNullOrWhiteSpace(instanceName))
                    return;
                // Counters that already exist are reused across sessions; only a missing one is
                // created.
                if (_bytesReceivedCounter == null)
                    _bytesReceivedCounter = new PerformanceCounter(".NET CLR Networking", "Bytes Received", instanceName, true);
                if (_bytesSentCounter == null)
                    _bytesSentCounter = new PerformanceCounter(".NET CLR Networking", "Bytes Sent", instanceName, true);
            }
            catch (Exception e)
            {
                CheckAndLogError("Error creating net counters", e);
            }
        }

        public static void OnSessionEnd()
        {
            // Cleared first so that later timer ticks return early and stop changing the figures
            // logged below.
            _sessionActive = false;
            _telemetryManager.LogProcessorMaxUsage(_maxProcessor);
            _telemetryManager.LogProcessorMinUsage(_minProcessor);
            _telemetryManager.LogProcessorAvgUsage(_avgProcessor);
            _telemetryManager.LogMemoryMaxUsage(_maxMemory);
            _telemetryManager.LogMemoryMinUsage(_minMemory);
            _telemetryManager.LogMemoryAvgUsage(_avgMemory);

            _telemetryManager.LogMaxDataSent(_maxSentData);
            _telemetryManager.LogMinDataSent(_minSentData);
            _telemetryManager.LogAvgDataSent(_avgSentData);

            _telemetryManager.LogMaxDataReceived(_maxReceivedData);
            _telemetryManager.LogMinDataReceived(_minReceivedData);
            _telemetryManager.LogAvgDataReceived(_avgReceivedData);

            _telemetryManager.LogPacketDrops(_lastValuePacketDrops);

            // Baselines are advanced only while the network is ready.
            if (IsNetworkReady())
            {
                // The current raw totals become the baselines the next session subtracts, so its
                // readings start near zero; with 1,200,000 bytes sent now, a later raw value of
                // 1,250,000 reads as 50,000.
                _lastSessionTotalDataReceived = GetBytesReceived();
                _lastSessionTotalDataSent = GetBytesSent();
                _lastSessionTotalPacketDrops = GetInboundPacketErrors() + GetOutboundPacketErrors();
            }
            // Zeroing the previous readings matches the new baselines, so the first delta of the
            // next session equals its first reading.
            _lastReadingDataSent = 0;
            _lastReadingDataReceived = 0;
            _networkSampleSize = 0;
            _sampleSize = 0;
        }

        private static float GetProcessorPercentageUsage()
        {
            try
            {
                // Process CPU time is summed across cores, so dividing by the core count gives a
                // share of the whole machine: 200 on 8 cores yields 25. On any exception one error
                // per session is logged and 0 is returned, which the timer treats as a skipped
                // sample.
                return _totalProcessorTimeCounter.NextValue() / _coreCount;
            }
            catch (Exception ex)
            {
                CheckAndLogError("Error on getting percentage usage", ex);
                return 0.0f;
            }
        }

        private static float GetBytesSent()
        {
            try
            {
                // RawValue is the cumulative byte count since the counter instance began; a
                // counter that was never created reads as 0.
                return _bytesSentCounter?.RawValue ?? 0;
            }
            catch (Exception ex)
            {
                CheckAndLogError("Error on getting bytes sent", ex);
                return 0.0f;
            }
        }

        private static float GetBytesReceived()
        {
            try
            {
                return _bytesReceivedCounter?.RawValue ?? 0;
            }
            catch (Exception ex)
            {
                CheckAndLogError("Error on getting bytes received", ex);
                return 0.0f;
            }
        }

        private static float GetOutboundPacketErrors()
        {
            float outboundErrors = 0;
            NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface networkInterface in interfaces)
            {
                // These counts are cumulative and cover every interface on the machine, not only
                // this process's traffic.
                outboundErrors += networkInterface.GetIPStatistics().OutgoingPacketsWithErrors;
            }
            return outboundErrors;
        }

        private static float GetInboundPacketErrors()
        {
            float inboundErrors = 0;
            NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface networkInterface in interfaces)
            {
                inboundErrors += networkInterface.GetIPStatistics().IncomingPacketsWithErrors;
            }
            return inboundErrors;
        }

        /// <summary>
        /// Scans every category whose name contains categoryName, so a versioned category name also
        /// matches. It returns the last instance whose name contains the application name, ignoring
        /// case, or an empty string when nothing matches or the scan throws.
        /// </summary>
        private static string GetInstanceName(string categoryName)
        {
            try
            {
                string instanceName = "";
                string appName = "Intel Alrovel Hub";
                PerformanceCounterCategory[] counterCats = PerformanceCounterCategory.GetCategories();
                foreach (PerformanceCounterCategory counterCat in counterCats)
                {
                    if (counterCat.CategoryName.Contains(categoryName))
                    {
                        foreach (string instance in counterCat.GetInstanceNames())
                        {
                            if (instance.ToLower().Contains(appName.ToLower()))
                                instanceName = instance;
                        }
                    }
                }
                return instanceName;
            }
            catch (Exception e)
            {
                CheckAndLogError("Error getting instance", e);
                return "";
            }
        }

        private static void CheckAndLogError(string message, Exception e)
        {
            if (!_errorOnSession)
            {
                _loggingManager.LogException("PerformanceManager", message, e);
                _errorOnSession = true;
            }
        }

        #region Get_Process_Instance_Name

        /// <summary>
        /// The process argument is not read; the counter is built from _instanceName, so
        /// GetInstanceNameForProcessId must run first, and null is returned while no name is known.
        /// </summary>
        private static PerformanceCounter GetPerfCounterForProcessId(Process process, string category = "Process", string processCounterName = "% Processor Time")
        {
            if (string.IsNullOrEmpty(_instanceName))
                return null;
            return new PerformanceCounter(category, processCounterName, _instanceName);
        }

        /// <summary>
        /// This method can be used to find the instance name of a process from the process object.
        /// </summary>
        /// <param name="process">The Process object</param>
        /// <param name="category">default: "Process"</param>
        private static string GetInstanceNameForProcessId(Process process, string category = "Process")
        {
            string processName = System.IO.Path.GetFileNameWithoutExtension(process.ProcessName);

            PerformanceCounterCategory processCategory = new PerformanceCounterCategory(category);
            string[] instances = processCategory.GetInstanceNames();
            foreach (string instance in instances)
            {
                // Several processes with the same name get instances such as name and name#1, so
                // each candidate's "ID Process" counter is read to find the one whose id matches;
                // null is returned when none does.
                if (instance.StartsWith(processName))
                {
                    using (PerformanceCounter cnt = new PerformanceCounter(category, "ID Process", instance, true))
                    {
                        int val = (int)cnt.RawValue;
                        if (val == process.Id)
                        {
                            return instance;
                        }
                    }
                }
            }
            return null;
        }

        #endregion

        /// <summary>
        /// The order matters: the instance name is resolved before both counters that use it, and
        /// the timer starts only after they exist. Any exception is logged and leaves no timer
        /// running.
        /// </summary>
        private static void StartTimer()
        {
            try
            {
                _instanceName = GetInstanceNameForProcessId(_currentProcess);
                _totalProcessorTimeCounter = GetPerfCounterForProcessId(_currentProcess);
                _ramCounter = new PerformanceCounter("Process", "Working Set - Private", _instanceName, true);
                System.Timers.Timer timer = new System.Timers.Timer(_samplingInterval);
                timer.Elapsed += OnTimedEvent;
                timer.Start();
            }
            catch (Exception e)
            {
                CheckAndLogError("Error on processor and memory counter", e);
            }
        }

        private static void OnTimedEvent(object source, ElapsedEventArgs e)
        {
            // Ticks outside a session are discarded.
            if (!_sessionActive)
                return;
            double processor = GetProcessorPercentageUsage();
            // Private working set in bytes converted to kilobytes.
            double memory = _ramCounter.NextValue() / 1024f;
            // A zero reading, such as the first NextValue of a new counter or the 0 returned after
            // a failure, skips the whole tick, including memory and network, and is not counted as
            // a sample.
            if (Math.Abs(processor) < 0.00001)
            {
                return;
            }
            _sampleSize++;
            if (_firstLecture)
            {
                _avgProcessor = _minProcessor = _maxProcessor = processor;
                _avgMemory = _minMemory = _maxMemory = memory;
                _firstLecture = false;
            }
            else
            {
                if (processor > _maxProcessor)
                    _maxProcessor = processor;
                if (processor < _minProcessor)
                    _minProcessor = processor;
                // Incremental mean: with an average of 10 after 2 samples and a third sample of
                // 16, (10*2+16)/3 = 12.
                _avgProcessor = (_avgProcessor * (_sampleSize - 1) + processor) / _sampleSize;

                if (memory > _maxMemory)
                    _maxMemory = memory;
                if (memory < _minMemory)
                    _minMemory = memory;
                _avgMemory = (_avgMemory * (_sampleSize - 1) + memory) / _sampleSize;
                // Network figures are gathered only on later samples, never on the sample that
                // clears _firstLecture.
                if (IsNetworkReady())
                {
                    _networkSampleSize++;

                    // The previous session-relative reading is the baseline for this delta.
                    double readingSent = GetBytesSent() - _lastSessionTotalDataSent;
                    double readingReceived = GetBytesReceived() - _lastSessionTotalDataReceived;
                    // Delta since the previous tick; session readings of 30,000 and then 80,000
                    // give 50,000 bytes.
                    _lastValueDataSent = readingSent - _lastReadingDataSent;
                    _lastValueReceivedData = readingReceived - _lastReadingDataReceived;
                    _lastReadingDataSent = readingSent;
                    _lastReadingDataReceived = readingReceived;
                    // Per-second rate: 50,000 bytes over a 10,000 ms interval is 5,000 bytes per
                    // second.
                    double valueSentData = _lastValueDataSent / (_samplingInterval / 1000.0);
                    double valueReceivedData = _lastValueReceivedData / (_samplingInterval / 1000.0);
                    // The first network sample seeds all three figures; the comparisons that
                    // follow then change nothing, and the average works out to the value itself.
                    if (_networkSampleSize == 1)
                    {
                        _avgSentData = _minSentData = _maxSentData = valueSentData;
                        _avgReceivedData = _minReceivedData = _maxReceivedData = valueReceivedData;
                    }
                    if (valueSentData > _maxSentData)
                        _maxSentData = valueSentData;
                    if (valueSentData < _minSentData)
                        _minSentData = valueSentData;
                    _avgSentData = (_avgSentData * (_networkSampleSize - 1) + valueSentData) / _networkSampleSize;

                    if (valueReceivedData > _maxReceivedData)
                        _maxReceivedData = valueReceivedData;
                    if (valueReceivedData < _minReceivedData)
                        _minReceivedData = valueReceivedData;
                    _avgReceivedData = (_avgReceivedData * (_networkSampleSize - 1) + valueReceivedData) / _networkSampleSize;
                    _lastValuePacketDrops = GetOutboundPacketErrors() + GetInboundPacketErrors();
                    // Made relative to the total recorded at the last session end.
                    _lastValuePacketDrops -= _lastSessionTotalPacketDrops;
                }
            }
        }

        private static bool IsNetworkReady()
        {
            // Once the network has been found ready, the answer is cached for the rest of the
            // process.
            if (_networkActive)
                return true;
            string instanceName = GetInstanceName(".NET CLR Networking");
            if (instanceName.Equals(""))
            {
                return false;
            }
            try
            {
                // These replace any counters OnSessionStart created. A failure here is logged, but
                // the network is still marked ready below, and the getters then use whatever
                // counters exist or return 0.
                _bytesReceivedCounter = new PerformanceCounter(".NET CLR Networking 4.0.0.0", "Bytes Received", instanceName, true);
                _bytesSentCounter = new PerformanceCounter(".NET CLR Networking 4.0.0.0", "Bytes Sent", instanceName, true);
            }
            catch(Exception e)
            {
                CheckAndLogError("Error on network ready counters", e);
            }
            
            // The results are discarded; these calls only read each source once before sampling
            // relies on them.
            GetBytesSent();
            GetBytesReceived();
            GetOutboundPacketErrors();
            GetInboundPacketErrors();
            _networkActive = true;
            return _networkActive;
        }
    }
}
