using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Telemetry;
using Intel.Alrovel.Server.Manifest;
using Intel.Alrovel.Utilities.Helper;
using Intel.Alrovel.Utilities.Wrappers;
using Intel.Alrovel.Windows.Core.Connection.Hub;
using Intel.Alrovel.Windows.Core.Connection.Ranger;
using Intel.Alrovel.Windows.Core.Context.Client;
using Intel.Alrovel.Windows.Core.Context.Hub;
using Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Telemetry;
using Intel.Alrovel.Windows.Core.LoggingSubsystem.Logging;
using Intel.Alrovel.Windows.Core.Registry;
using Intel.Alrovel.Windows.Core.Utils;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Server.Tests
{
    /// <summary>
    /// The hub's and the client's connection to the server (016 WindowsRangerService over RangerHelper, with
    /// SslCertificateValidator checking the host's certificate, which the fixture makes Mono trust) against the host.
    /// </summary>
    [Collection("server")]
    public class RangerTests
    {
        private const string Org = "439a3faa-6a04-45a3-8207-a73f43ffef0c";
        private readonly ServerHostFixture _server;

        public RangerTests(ServerHostFixture server) { _server = server; }

        private class Log : ILoggingManager
        {
            public void LogMessage(LogLevel severity, string source, string message, DateTime timestamp) { }
            public void LogMessage(LogLevel severity, string source, string message) { }
            public void LogException(string source, string message, Exception ex) { }
        }

        private string Url => _server.Client.BaseAddress + "1.0";

        /// <summary>The hub's way (004): the context with its helpers, the service made from the org and the URL.</summary>
        private IRangerService Hub()
        {
            var hub = HubCoreRuntimeContext.Instance;
            hub.LogManager = new Log();
            hub.RegistryKeyHelper = new RegistryHelper();
            hub.TimerHelperFactory = new TimerHelperFactory();
            return hub.RangerService = new WindowsRangerService(hub, Org, Url);
        }

        private JObject Admin(HttpMethod method, string path, object body = null) =>
            _server.Send(method, $"1.0/{Org}/{path}", _server.Token("admin@alrovel.local", "Alrovel#Admin1").Result, body).Result.Item2;

        [Fact]
        public void TheHubLoadsItsServerConfiguration()
        {
            Hub();
            var hub = HubCoreRuntimeContext.Instance;

            Assert.True(hub.LoadServerConfiguration());
            Assert.Equal((string)JObject.Parse(_server.Client.GetStringAsync($"1.0/{Org}/server-configuration").Result)["Data"]["orgName"], hub.OrgName);
            Assert.Equal(PrivacyMode.PromptUser, hub.PrivacyMode);
            Assert.Equal(PairingMode.Enhanced, hub.PairingMode);
            Assert.True(hub.OtaUpdateEnabled);
            Assert.True(hub.VerifyPluginsBeforeLoading);
        }

        [Fact]
        public void AnOrgThatIsNotThereGivesNoConfiguration()
        {
            var hub = HubCoreRuntimeContext.Instance;
            hub.LogManager = new Log();
            hub.RegistryKeyHelper = new RegistryHelper();

            Assert.Null(new WindowsRangerService(hub, Guid.NewGuid().ToString(), Url).GetServerConfiguration());
        }

        [Fact]
        public void AHubPairsItselfWithAOneTimeTokenOnce()
        {
            var ranger = Hub();
            var otp = ((JObject)Admin(HttpMethod.Post, "otp-pairing-tokens", new { amount = 1, expireTimeInHours = 1 })["Data"]).Properties().Single().Name;

            Assert.Equal(AutoPairResult.Success, ranger.AutoPairHub(otp, "hub-otp.corp.local", "hub-otp.corp.local", out var token));
            Assert.Equal(GetTokenPairingStatusResult.Successful, ranger.GetLongTokenStatus(token));
            Assert.Equal(AutoPairResult.PairingFailed, ranger.AutoPairHub(otp, "hub-otp2.corp.local", "hub-otp2.corp.local", out var none));
            Assert.Null(none);
        }

        [Fact]
        public void AHubWaitsWithItsShortCodeUntilTheAdministratorEntersIt()
        {
            var ranger = Hub();

            Assert.Equal(GetTokenPairingStatusResult.HubWaitingForCode, ranger.GetShortCodeStatus("271828", "hub-code.corp.local", "Room 12", out var early));
            Admin(HttpMethod.Post, "hub-pairing-tokens", new { ShortPairingToken = "271 828" });
            Assert.Equal(GetTokenPairingStatusResult.Successful, ranger.GetShortCodeStatus("271828", "hub-code.corp.local", "Room 12", out var token));
            Assert.Equal(GetTokenPairingStatusResult.HubWaitingForCode, ranger.GetShortCodeStatus("271828", "hub-code.corp.local", "Room 12", out _));

            Assert.Null(early);
            Assert.Equal(GetTokenPairingStatusResult.Successful, ranger.GetLongTokenStatus(token));
            Assert.Equal(GetTokenPairingStatusResult.InvalidToken, ranger.GetShortCodeStatus("27182x", "hub-code.corp.local", "Room 12", out _));
            Assert.Contains("Room 12", Admin(HttpMethod.Get, "devices?deviceType=1&query=hub-code").ToString());
        }

        [Fact]
        public void AHubsTokenThatIsDisabledOrUnknownIsRefused()
        {
            var token = PairedDevice("hub-off.corp.local");
            var ranger = Hub();
            _server.Db.Execute("UPDATE device SET is_enabled = 0 WHERE long_token = @token;", ("@token", token));

            Assert.Equal(GetTokenPairingStatusResult.HubRevoked, ranger.GetLongTokenStatus(token));
            Assert.Equal(GetTokenPairingStatusResult.InvalidToken, ranger.GetLongTokenStatus("no-such-token"));
        }

        [Fact]
        public void AClientPairsThroughTheEmailFlowAndItsTokenTurnsActive()
        {
            var client = ClientCoreRuntimeContext.Instance;
            client.LogManager = new Log();
            client.RegistryKeyHelper = new RegistryHelper();
            var ranger = new WindowsRangerService(client, new RangerHelper(client.LogManager, new StreamReaderWrapperProvider(), new HttpWebRequestWrapperProvider(), Url, Guid.Parse(Org)));

            var answer = ranger.GetAuthorizationToken(new List<KeyValuePair> { new KeyValuePair("email", "carl@corp.local"), new KeyValuePair("machineName", "PC-CARL") });
            ranger.AuthorizationToken = (string)answer["Data"]["authorizationToken"];
            var waiting = ranger.GetAuthorizationTokenStatus();
            var mail = Directory.GetFiles(Path.Combine(_server.MailDir, "new")).Select(File.ReadAllText).Single(m => m.Contains("carl@corp.local"));
            _server.Client.PutAsync($"1.0/{Org}/client-pairing-tokens", new StringContent(JsonConvert.SerializeObject(new
                { authCode = Regex.Match(mail, @"authCode=(\d+)").Groups[1].Value, authToken = ranger.AuthorizationToken }), Encoding.UTF8, "application/json")).Wait();
            var active = ranger.GetAuthorizationTokenStatus();

            Assert.Equal(200, (int)answer["Code"]);
            Assert.Equal("Inactive", (string)waiting["Data"]["tokenStatus"]);
            Assert.Equal("Active", (string)active["Data"]["tokenStatus"]);
            Assert.Equal(1, (int)ranger.GetAuthorizationToken(new List<KeyValuePair> { new KeyValuePair("email", "carl@corp.local") })["Code"]);
        }

        private class RenewPin : IShouldPinChangeProvider
        {
            public bool ShouldRenewCurrentPin() => true;
        }

        private string PairedDevice(string fqdn, bool hub = true)
        {
            var otp = ((JObject)Admin(HttpMethod.Post, "otp-pairing-tokens", new { amount = 1, expireTimeInHours = 1 })["Data"]).Properties().Single().Name;
            string token;
            if (hub) Hub().AutoPairHub(otp, fqdn, fqdn, out token);
            else Hub().AutoPairClient(otp, fqdn, "dora@corp.local", out token);
            return token;
        }

        [Fact]
        public void AHubRequestsAPinThatAClientLooksUp()
        {
            var token = PairedDevice("hub-pin.corp.local");
            var client = PairedDevice("PC-DORA", false);
            // The hub as its launcher leaves it: the organization and its token in the registry, read by HubDeviceInfo.
            const string hubKey = @"SOFTWARE\Intel\Intel Alrovel\Hub";
            foreach (var value in new Dictionary<string, string> { ["ServerUrl"] = _server.Client.BaseAddress.ToString().TrimEnd('/'), ["OrganizationId"] = Org,
                         ["OrganizationName"] = "Alrovel", ["PairingToken"] = DpapiHelper.Encrypt(token) })
                RegistryHelper.SaveRegistryStatic($@"{hubKey}\{Org}", value.Key, value.Value, RegistryKeyType.CurrentUser, RegistryValueKind.String);
            var hub = HubCoreRuntimeContext.Instance;
            Hub();
            hub.DpapiHelper = new DpapiHelper();
            hub.SessionContext = new HubSessionContext(hub.LogManager);
            hub.SessionContext.UpdateMyHubInfo(HubSessionContext.CreateMyHubInfo());
            PinChangedArgs received = null;
            try
            {
                hub.DeviceInfo = new HubDeviceInfo(hub, Guid.Parse(Org));
                var ranger = new WindowsRangerService(hub, Org, hub.DeviceInfo.OrgConnectionInfo.ServerUrl);
                var requester = new HubTcpRangerPinRequester(new HubTcpRangerConnectionBodyParameters(4242, "AB12", "Sha256"), hub.LogManager, ranger,
                    new Network(), new RenewPin(), hub, hub.RegistryKeyHelper);
                requester.PinReceived += (sender, args) => received = args;
                requester.BeginRequestPin();

                Assert.Matches(@"^\d+$", received.Pin);
                Assert.Equal(PinLookUpResult.SuccessAtV4, ranger.PinLookUp(received.Pin, client, out var connection));
                Assert.Contains(connection, p => p.Key == "listenPort" && p.Value == "4242");
                Assert.Contains(connection, p => p.Key == "certificateHash" && p.Value == "AB12");
                Assert.Equal(PinLookUpResult.InvalidPin, ranger.PinLookUp("1", client, out _));
            }
            finally
            {
                RegistryHelper.DeleteSubKey(hubKey, Org, RegistryKeyType.CurrentUser);
                RegistryHelper.DeleteValue(hubKey, "Pin", RegistryKeyType.CurrentUser);
            }
        }

        [Fact]
        public void AHubChecksItsVersionAndDownloadsItsPackages()
        {
            var manifest = new AlrovelCoreManifest { Id = Guid.NewGuid(), Name = new MultiLanguageString("Hub core"), Version = new Version(5, 0, 1, 2),
                ModuleManifests = new System.Collections.ObjectModel.Collection<ModuleManifest> { new ModuleManifest { ModuleId = Guid.NewGuid(), Name = new MultiLanguageString("Screen"), ModuleVersion = new Version(2, 0), Owner = AlrovelModuleOwner.Hub } } };
            var install = new HttpRequestMessage(HttpMethod.Post, "1.0/default-manifests") { Content = new ByteArrayContent(new BsonManifestSerializer().SerializeAlrovelCoreManifest(manifest)) };
            install.Headers.Add("ApiKey", ServerHostFixture.ApiKey);
            var core = (string)JObject.Parse(_server.Client.SendAsync(install).Result.Content.ReadAsStringAsync().Result)["Data"]["ModuleId"];
            var token = PairedDevice("hub-ota.corp.local");
            _server.Db.Execute(@"INSERT INTO version VALUES ('v-ota', @org, 'OTA', 1, 1700000000000);
                INSERT INTO version_module SELECT 'v-ota', module_id FROM module WHERE manifest_id = (SELECT manifest_id FROM module WHERE module_id = @core);
                INSERT INTO node VALUES ('n-ota', @org, NULL, 'OTA rooms', 1, 1, 'v-ota');
                UPDATE device SET node_id = 'n-ota' WHERE long_token = @token;", ("@org", Org), ("@core", core), ("@token", token));
            var ranger = Hub();

            var manifests = ranger.CheckVersion(token);
            using (var client = new WebClient())
            {
                // As the launcher downloads: {RangerUrl}/{OrgId}/{ManifestUrl} with the hub's token, checked by SHA-256.
                client.Headers["token"] = token;
                foreach (var package in manifests)
                    Assert.Equal(package.Hash, BitConverter.ToString(SHA256.Create().ComputeHash(client.DownloadData($"{ranger.RangerUrl}/{ranger.OrganizationId}/{package.ManifestUrl}"))));
                var module = manifests.Single(m => !m.IsCore);
                Assert.Equal(manifest.ModuleManifests[0].ModuleId, new BsonManifestSerializer().DeserializeModuleManifest(new MemoryStream(client.DownloadData($"{ranger.RangerUrl}/{ranger.OrganizationId}/{module.ManifestUrl}"))).ModuleId);
            }

            Assert.Equal(2, manifests.Count);
            Assert.Contains("903", _server.Client.SendAsync(new HttpRequestMessage(HttpMethod.Get, $"1.0/{Org}/manifests/{Guid.NewGuid()}") { Headers = { { "Token", token } } }).Result.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void LogsReachTheServerAndARefusedSendThrows()
        {
            var token = PairedDevice("hub-log.corp.local");
            var ranger = Hub();
            var json = JsonConvert.SerializeObject(new LogJsonObject { Logs = new List<LogJson> { new LogJson { Event = "Log Entry", Severity = 2, Fqdn = "hub-log.corp.local", Source = "Core", TimeStamp = 1700000000002, Message = "projector lost" } } });

            ranger.AuthorizationToken = token;
            ranger.SendLoggingJson(json);
            ranger.AuthorizationToken = "no-such-token";

            Assert.Throws<InvalidOperationException>(() => ranger.SendLoggingJson(json));
            Assert.Contains("projector lost", Admin(HttpMethod.Get, "logs?query=projector").ToString());
        }

        [Fact]
        public void TelemetryReachesTheServerUnderTheDevice()
        {
            var token = PairedDevice("hub-tel.corp.local");
            var ranger = Hub();
            var json = JsonConvert.SerializeObject(new TelemetryJsonRoot { DeviceType = DeviceType.Hub, Events = new[] { new TelemetryJson { SessionId = "s-tel",
                StartTimestamp = 1700000000000, EndTimestamp = 1700000060000, Source = "Core", Id = (int)TelemetryEvent.Pin,
                Metadata = new List<Metadata> { new Metadata { Key = "pinUsed", Value = 3 } } } } });

            ranger.AuthorizationToken = token;
            Assert.True(ranger.SendTelemetryJson(json));
            ranger.AuthorizationToken = "no-such-token";
            Assert.False(ranger.SendTelemetryJson(json));
            var noEvents = new HttpRequestMessage(HttpMethod.Post, $"1.0/{Org}/telemetry") { Content = new StringContent("{\"DeviceType\":2}", Encoding.UTF8, "application/json"), Headers = { { "Token", token } } };
            Assert.Equal(1, (int)JObject.Parse(_server.Client.SendAsync(noEvents).Result.Content.ReadAsStringAsync().Result)["Code"]);   // MissingParameter

            Assert.Equal($"{(int)TelemetryEvent.Pin} 2 pinUsed 3", MySql.Data.MySqlClient.MySqlHelper.ExecuteScalar(_server.Db.ConnectionString,
                "SELECT CONCAT_WS(' ', e.event_id, e.device_type, m.`key`, m.value) FROM device_event e JOIN device_metadata m USING (device_event_id) JOIN device d ON d.device_id = e.device_id WHERE d.long_token = @token", new MySql.Data.MySqlClient.MySqlParameter("@token", token)));
        }
    }
}
