using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using Intel.Alrovel.Common.Kpi;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Telemetry;
using Intel.Alrovel.Utilities.Helper;
using Intel.Alrovel.Utilities.Wrappers;
using Intel.Alrovel.Windows.Core.Connection.Ranger;
using Intel.Alrovel.Windows.Core.Context.Client;
using Intel.Alrovel.Windows.Core.Kpi;
using Intel.Alrovel.Windows.Core.LoggingAndTelemetry;
using Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Telemetry;
using Intel.Alrovel.Windows.Core.LoggingSubsystem;
using Intel.Alrovel.Windows.Core.LoggingSubsystem.Concurrent;
using Intel.Alrovel.Windows.Core.LoggingSubsystem.Logging;
using Intel.Alrovel.Windows.Core.LoggingSubsystem.Telemetry;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Core.Tests
{
    public class LoggingTelemetryTests : IDisposable
    {
        private static readonly Guid ModuleId = new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1");
        private readonly string _temp = Path.Combine(Path.GetTempPath(), "CoreTests" + Guid.NewGuid().ToString("N"));
        private readonly TempIo _io;

        public LoggingTelemetryTests()
        {
            Directory.CreateDirectory(_temp);
            _io = new TempIo(_temp);
        }

        public void Dispose() => Directory.Delete(_temp, true);

        /// <summary>The temp folder of the process, moved to the test's own folder.</summary>
        private class TempIo : SystemIoWrapper
        {
            private readonly string _path;
            public TempIo(string path) { _path = path; }
            public override string PathGetTempPath() => _path;
        }

        /// <summary>The server: records what is sent, or fails every send (logs throw, telemetry answers false).</summary>
        private class Ranger : RealProxy
        {
            public readonly List<string> Sent = new List<string>();
            public bool Fail;
            public Ranger() : base(typeof(IRangerService)) { }
            public IRangerService Service => (IRangerService)GetTransparentProxy();

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var telemetry = call.MethodName == nameof(IRangerService.SendTelemetryJson);
                if (Fail && !telemetry) return new ReturnMessage(new System.Net.WebException("offline"), call);
                if (!Fail) Sent.Add((string)call.Args[0]);
                return new ReturnMessage(telemetry ? (object)!Fail : null, null, 0, call.LogicalCallContext, call);
            }
        }

        private class Adapter : ICoreRuntimeContextAdapter
        {
            public readonly Guid Session = Guid.NewGuid();
            public bool DoesUserAcceptPrivacyStatement() => true;
            public DeviceType GetDeviceType() => DeviceType.Client;
            public Guid GetCurrentSessionId() => Session;
            public Guid GetUserId() => new Guid("11111111-2222-3333-4444-555555555555");
            public string GetDeviceName() => "room";
            public Guid GetCoreModuleId() => ModuleId;
            public Guid GetOrganizationId() => new Guid("66666666-7777-8888-9999-000000000000");
            public Version GetAlrovelVersion() => new Version(3, 1);
        }

        private class Log : ILoggingManager
        {
            public void LogMessage(LogLevel severity, string source, string message, DateTime timestamp) { }
            public void LogMessage(LogLevel severity, string source, string message) { }
            public void LogException(string source, string message, Exception ex) => throw ex;
        }

        /// <summary>The rows of "SELECT {columns} FROM {table}", the table's @names taken from values.</summary>
        private static List<string[]> Rows(SqLitePlugin store, string table, string columns, params KeyValuePair<string, object>[] values)
        {
            var reader = store.CreateSqlCommandWrapper($"SELECT {columns} FROM {table}", values.ToList()).ExecuteReaderWrapper();
            var rows = new List<string[]>();
            while (reader.Read())
            {
                rows.Add(columns.Split(new[] { ", " }, StringSplitOptions.None).Select(c => reader[c]?.ToString()).ToArray());
            }
            return rows;
        }

        private SqLitePlugin Store(ICoreRuntimeContextAdapter adapter) =>
            new SqLitePlugin(_io, new SqliteConnectionWrapperProvider(), "test.db", adapter);

        [Fact]
        public void ModuleLogEntryIsStoredInSqliteTheJsonLogTheTextLogAndTheUploadCache()
        {
            var adapter = new NullCoreRuntimeContextAdapter();
            var store = Store(adapter);
            using (var pipeline = new LoggingPipeline(_io, store, adapter, () => null))
            {
                pipeline.ModuleLoggingManager.LogMessage(ModuleId, LogLevel.Error, "Disk", "disk full");
                pipeline.ModuleLoggingManager.LogMessage(ModuleId, LogLevel.Debug, "Disk", "checked");
                // Written while logging is quiet, not only when the pipeline stops.
                Assert.True(SpinWait.SpinUntil(() => Rows(store, "Logging", "Message").Count == 2, 5000));
            }

            var rows = Rows(store, "Logging ORDER BY Severity", "Severity, Source, Message, Module, Status");
            Assert.Equal(new[] { "2", "Disk", "disk full", ModuleId.ToString(), "1" }, rows[0]);
            Assert.Equal("checked", rows[1][2]);

            var logFolder = Path.Combine(_temp, "AlrovelLog");
            var jsonLines = File.ReadAllLines(Path.Combine(logFolder, DateTime.Now.ToString("yyyyMMdd") + "_log.txt")).Select(JObject.Parse).ToList();
            Assert.Equal(new[] { "checked", "disk full" }, jsonLines.Select(j => (string)j["Message"]).OrderBy(m => m));

            // The text log keeps Info and above; the upload cache keeps errors and warnings.
            var text = File.ReadAllText(Path.Combine(logFolder, "Logging.txt"));
            Assert.Contains("[Disk] disk full", text);
            Assert.DoesNotContain("checked", text);
            var cached = Directory.GetFiles(Path.Combine(_temp, "AlrovelRangerLogCache", "Client", Guid.Empty.ToString()), "*.json");
            Assert.Equal("disk full", (string)JObject.Parse(File.ReadAllText(cached.Single()))["Message"]);
        }

        [Fact]
        public void CachedLogsAreSentInOneBatchAndKeptOnlyWhileTheSendFails()
        {
            var adapter = new NullCoreRuntimeContextAdapter();
            var ranger = new Ranger { Fail = true };
            using (var pipeline = new LoggingPipeline(_io, Store(adapter), adapter, () => null))
            {
                pipeline.ModuleLoggingManager.LogMessage(ModuleId, LogLevel.Warning, "Net", "slow link");
                pipeline.ModuleLoggingManager.LogException(ModuleId, "Net", "send", new IOException("reset"));

                pipeline.RangerUploader.UploadLogs(ranger.Service);
                ranger.Fail = false;
                pipeline.RangerUploader.UploadLogs(ranger.Service);
                pipeline.RangerUploader.UploadLogs(ranger.Service);
            }

            var logs = (JArray)JObject.Parse(ranger.Sent.Single())["Logs"];
            Assert.Equal(new[] { 2, 3 }, logs.Select(l => (int)l["Severity"]).OrderBy(s => s));
            Assert.All(logs, l => Assert.Equal("Log Entry", (string)l["Event"]));
            Assert.Contains(logs, l => ((string)l["Message"]).Contains("EXCEPTION: send - reset"));
        }

        [Fact]
        public void LogWorkerGoesOnWithLaterEntriesAfterAFailedWrite()
        {
            var failed = new ManualResetEventSlim();
            var written = new ManualResetEventSlim();
            var worker = new BatchProcessorWorker();
            var batches = new BatchProcessor<string>(1, 1000, entries =>
            {
                if (entries.Contains("locked")) { failed.Set(); throw new IOException("file in use"); }
                written.Set();
            }, worker, new DateTimeHelper());
            var stop = new CancellationTokenSource();
            var thread = new Thread(() => worker.Dequeue(stop.Token));
            thread.Start();

            batches.Enqueue("locked");
            Assert.True(failed.Wait(5000));
            batches.Enqueue("later");
            Assert.True(written.Wait(5000));
            stop.Cancel();
            thread.Join();
        }

        [Fact]
        public void SessionTelemetryIsStoredThenSentAndMarkedUploadedWhenTheServerAccepts()
        {
            var adapter = new Adapter();
            var store = Store(adapter);
            var ranger = new Ranger();
            var context = new ClientCoreRuntimeContext { RangerService = ranger.Service };
            var telemetry = new TelemetryManager(new TelemetryRangerPlugin(store, context), adapter, new Log(), new TelemetryEntityRepositoryForSqlite(store));

            telemetry.StartSession(this, EventArgs.Empty);
            telemetry.LogTelemetryEvent(ModuleId, new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("Step", "Open") });
            Assert.Equal(new[] { "Step", "Open", "1" }, Rows(store, "Metadata", "Key, Value, Status").Single());

            ranger.Fail = true;
            telemetry.EndSession(this, EventArgs.Empty);
            Assert.DoesNotContain(Rows(store, "Telemetry", "Status"), r => r[0] == "2");

            ranger.Fail = false;
            telemetry.EndSession(this, EventArgs.Empty);
            var events = (JArray)JObject.Parse(ranger.Sent.Single())["Events"];
            var pluginDefined = events.Single(e => (int)e["Id"] == (int)TelemetryEvent.PluginDefined);
            Assert.Equal(new[] { "Step", "Open" }, new[] { (string)pluginDefined["Metadata"][0]["Key"], (string)pluginDefined["Metadata"][0]["Value"] });
            Assert.All(Rows(store, "Telemetry WHERE EventId = @EventId", "Status", new KeyValuePair<string, object>("@EventId", (int)TelemetryEvent.PluginDefined)), r => Assert.Equal("2", r[0]));
            Assert.All(Rows(store, "Metadata", "Status"), r => Assert.Equal("2", r[0]));
        }

        [Fact]
        public void TelemetryStoredBeforeTheOrganizationIsKnownIsStillSummed()
        {
            var store = Store(new NullCoreRuntimeContextAdapter());
            var repository = new TelemetryEntityRepositoryForSqlite(store);
            var session = Guid.NewGuid();
            var start = DateTime.UtcNow;
            var step = new List<Metadata> { new Metadata { Key = "Step", Value = "Open" } };
            repository.Write(new TelemetryEntity(session, Guid.Empty, TelemetryEvent.PluginDefined, start, start, ModuleId, Guid.Empty, step));
            repository.Write(new TelemetryEntity(session, Guid.Empty, TelemetryEvent.SessionLock, start, start.AddSeconds(5), ModuleId, Guid.Empty, new List<Metadata>()));
            var window = new SendParameters { Start = new DateTimeOffset(start.AddMinutes(-1)).ToUnixTimeMilliseconds(),
                End = new DateTimeOffset(start.AddMinutes(1)).ToUnixTimeMilliseconds(), Session = session, Identifiers = new Identifiers() };

            Assert.Equal("Open", store.RetrievePluginDefinedSummation(ref window).Metadata.Single().Value);
            Assert.Equal(1, store.RetrieveLockSummation(ref window).Metadata.Single(m => m.Key == "Count").Value);
            // Of what was stored then, only the session marker is a session.
            var begins = new TelemetryEntity(session, TelemetryEvent.SessionBegins, start, start.AddSeconds(9), Guid.Empty);
            var locked = new TelemetryEntity(session, TelemetryEvent.SessionLock, start, start.AddSeconds(5), Guid.Empty);
            Assert.Equal(new[] { begins.EndTimeStamp }, new EventTypeSplitter(new Adapter()).GetSessions(new[] { begins, locked }, DeviceType.Client).Select(x => x.End));
        }

        [Fact]
        public void KpiEventsOfALaunchAreStoredUnderOneGuidWhenKpiIsEnabled()
        {
            const string key = @"SOFTWARE\Intel\Intel Alrovel";
            using (var settings = Registry.CurrentUser.CreateSubKey(key))
            {
                settings.SetValue("EnableKpi", "1");
                settings.SetValue("KpiServer", "http://localhost/kpi");
            }
            // The process's store, in the test's own folder (Mono reads the temp folder once per process).
            var instance = typeof(SqLitePlugin).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static);
            var store = Store(new NullCoreRuntimeContextAdapter());
            instance.SetValue(null, store);
            try
            {
                KpiManager.Instance.LogEvent(KpiEvent.ApplicationLaunch, KpiType.Start);
                KpiManager.Instance.LogEvent(KpiEvent.ApplicationLaunch, KpiType.End);
            }
            finally
            {
                instance.SetValue(null, null);
                using (var settings = Registry.CurrentUser.OpenSubKey(key, true))
                {
                    settings.DeleteValue("EnableKpi");
                    settings.DeleteValue("KpiServer");
                }
            }

            var guid = store.GetLatestAppLaunchStart();
            const string launch = "Kpi WHERE EventId = 'ApplicationLaunch' AND Guid = @Guid AND EventType = @EventType";
            int Count(string type) => Rows(store, launch, "Guid",
                new KeyValuePair<string, object>("@Guid", guid.ToString()), new KeyValuePair<string, object>("@EventType", type)).Count;
            Assert.NotEqual(Guid.Empty, guid);
            Assert.Equal(new[] { 1, 1 }, new[] { Count("Start"), Count("End") });
        }
    }
}
