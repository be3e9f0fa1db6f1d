using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Intel.Alrovel.Server.Manifest;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Server.Tests
{
    /// <summary>Through the running host: PINs, moderators, meetings, the log view and default manifests.</summary>
    [Collection("server")]
    public class PinsModeratorsMeetingsTests
    {
        private const string Org = "439a3faa-6a04-45a3-8207-a73f43ffef0c";
        private readonly ServerHostFixture _server;

        public PinsModeratorsMeetingsTests(ServerHostFixture server) { _server = server; }

        private Task<string> AdminToken() => _server.Token("admin@alrovel.local", "Alrovel#Admin1");

        /// <summary>Sends JSON (or the given content) as the admin (bearer), as a device (Token header) or anonymously.</summary>
        private async Task<(HttpStatusCode, JObject)> Send(HttpMethod method, string path, object body = null, string bearer = null, string device = null)
        {
            var request = new HttpRequestMessage(method, path.StartsWith("1.0/") ? path : $"1.0/{Org}/{path}");
            if (bearer != null) request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", bearer);
            if (device != null) request.Headers.Add("Token", device);
            if (body != null) request.Content = body as HttpContent ?? new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            var response = await _server.Client.SendAsync(request);
            return (response.StatusCode, JObject.Parse(await response.Content.ReadAsStringAsync()));
        }

        /// <summary>A hub paired with a one-time token: its long token and id.</summary>
        private async Task<(string token, string id)> PairHub(string admin, string fqdn)
        {
            var (_, otp) = await Send(HttpMethod.Post, "otp-pairing-tokens", new { amount = 1, expireTimeInHours = 1 }, admin);
            var (_, hub) = await Send(HttpMethod.Put, "hub-pairing-tokens/otp", new { otp = ((JObject)otp["Data"]).Properties().Single().Name, fqdn });
            return ((string)hub["Data"]["longToken"], (string)hub["Data"]["deviceId"]);
        }

        private static HttpContent Csv(string csv)
        {
            var file = new StringContent(csv);
            file.Headers.ContentType = new MediaTypeHeaderValue("text/csv");
            return new MultipartFormDataContent { { file, "UploadedFile", "upload.csv" } };
        }

        private string[] Mails(string to) =>
            Directory.GetFiles(Path.Combine(_server.MailDir, "new")).Select(File.ReadAllText).Where(m => m.Contains("To: " + to)).ToArray();

        [Fact]
        public async Task AHubGetsAPinAnAdminReservesOneForItAndAnotherDeviceFindsTheHubByIt()
        {
            var admin = await AdminToken();
            var (hub, hubId) = await PairHub(admin, "pin-hub1.corp.local");
            var (other, otherId) = await PairHub(admin, "pin-hub2.corp.local");

            var (_, requested) = await Send(HttpMethod.Post, "pins", new { listenPort = "4433", RenewCurrentPIN = "True", ipAddresses = new[] { "10.0.0.7", "10.0.0.8" } }, null, hub);
            var (_, reserved) = await Send(HttpMethod.Post, "pins/481516", new { DeviceId = hubId }, admin);
            var (_, taken) = await Send(HttpMethod.Post, "pins/481516", new { DeviceId = otherId }, admin);
            var (_, found) = await Send(HttpMethod.Get, "pins/481516", null, null, other);
            var (_, unknown) = await Send(HttpMethod.Get, "pins/999999", null, null, other);
            var (_, kept) = await Send(HttpMethod.Post, "pins", new { listenPort = "4433", RenewCurrentPIN = "True", ipAddresses = new[] { "10.0.0.7" } }, null, hub);

            Assert.Matches("^[0-9]{6}$", (string)requested["Data"]["Pin"]);
            Assert.Equal(300, (int)requested["Data"]["PinExpirationTime"]);   // the seeded PinExpirationTime, 5 minutes
            Assert.True((bool)reserved["Data"]["IsReserved"]);
            Assert.Equal(832, (int)taken["Code"]);                             // PinAlreadyReserved
            Assert.Equal(new[] { "10.0.0.7", "10.0.0.8" }, found["Data"]["ipAddresses"].Select(a => (string)a));
            Assert.Equal("4433", (string)found["Data"]["listenPort"]);
            Assert.Equal(812, (int)unknown["Code"]);                           // InvalidPin
            Assert.Equal("481516", (string)kept["Data"]["Pin"]);                // a reserved PIN stays
        }

        [Fact]
        public async Task AnAdminReservesPinsFromACsvAndARowOfAnUnknownDeviceIsReported()
        {
            var admin = await AdminToken();
            var (_, hubId) = await PairHub(admin, "csv-hub.corp.local");

            var (status, bulk) = await Send(HttpMethod.Post, "pins-bulk", Csv("Fqdn,Pin\ncsv-hub.corp.local,271-828\nnowhere.corp.local,314159\n"), admin);
            var (_, listed) = await Send(HttpMethod.Get, "pins?isReserved=true&query=csv-hub", null, admin);
            var (_, notCsv) = await Send(HttpMethod.Post, "pins-bulk", new MultipartFormDataContent { { new StringContent("x"), "UploadedFile", "a.txt" } }, admin);

            Assert.Equal(HttpStatusCode.BadRequest, status);
            Assert.Equal("nowhere.corp.local", (string)bulk["Data"].Single()["ItemName"]);
            Assert.Equal(804, (int)bulk["Data"].Single()["Result"]);             // DeviceIdDoesNotExist
            var row = listed["Data"]["Records"].Single();
            Assert.Equal((hubId, "271828"), ((string)row["DeviceId"], (string)row["Pin"]));
            Assert.Equal(6, (int)notCsv["Code"]);                               // InvalidCsvFileInformation
        }

        [Fact]
        public async Task AnAdminAddsListsAndRemovesModeratorsAlsoFromACsv()
        {
            var admin = await AdminToken();

            var (_, added) = await Send(HttpMethod.Post, "moderators", new { Email = "mia@mods.local", Name = "Mia" }, admin);
            var (_, again) = await Send(HttpMethod.Post, "moderators", new { Email = "mia@mods.local", Name = "Mia" }, admin);
            var (_, bulk) = await Send(HttpMethod.Post, "moderators-bulk", Csv("Email,Name,Action\nned@mods.local,\"Flanders, Ned\",1\nmia@mods.local,Mia,0\n"), admin);
            var (_, listed) = await Send(HttpMethod.Get, "moderators-list?query=mods.local", null, admin);

            Assert.True((bool)added["Success"]);
            Assert.Single(Mails("mia@mods.local"));
            Assert.Equal(1001, (int)again["Code"]);                             // ModeratorAlready
            Assert.True((bool)bulk["Success"]);
            Assert.Equal(new[] { "ned@mods.local" }, listed["Data"]["Records"].Select(r => (string)r["Email"]));
            Assert.Equal(new[] { "Flanders, Ned" }, listed["Data"]["Records"].Select(r => (string)r["Name"]));
        }

        [Fact]
        public async Task AHubTellsAModeratorByClientHashOrByTheMailedLegacyTokenAndRequestsAreLimited()
        {
            var admin = await AdminToken();
            var (hub, _) = await PairHub(admin, "mod-hub.corp.local");
            var (_, otp) = await Send(HttpMethod.Post, "otp-pairing-tokens", new { amount = 1, expireTimeInHours = 1 }, admin);
            var (_, client) = await Send(HttpMethod.Put, "client-pairing-tokens/otp", new { otp = ((JObject)otp["Data"]).Properties().Single().Name, machineName = "PC-ZOE", email = "zoe@corp.local" });
            await Send(HttpMethod.Post, "moderators", new { Email = "zoe@corp.local", Name = "Zoe" }, admin);
            var hash = string.Concat(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes((string)client["Data"]["longToken"] + "n1")).Select(b => b.ToString("x2")));

            var (_, byHash) = await Send(HttpMethod.Get, $"moderators?email=zoe@corp.local&nonce=n1&token={hash}", null, null, hub);
            var (_, wrongHash) = await Send(HttpMethod.Get, $"moderators?email=zoe@corp.local&nonce=n2&token={hash}", null, null, hub);
            var requests = new List<JObject> { (await Send(HttpMethod.Post, "moderators/requests/legacy", new { Email = "zoe@corp.local" }, null, hub)).Item2 };
            var token = Mails("zoe@corp.local").Select(m => Regex.Match(m, @"<br/>([A-Za-z0-9_-]{43})")).Single(m => m.Success).Groups[1].Value;
            var (_, byToken) = await Send(HttpMethod.Get, $"moderators/legacy?token={token}", null, null, hub);
            for (var i = 0; i < 3; i++)
                requests.Add((await Send(HttpMethod.Post, "moderators/requests/legacy", new { Email = "zoe@corp.local" }, null, hub)).Item2);

            Assert.True((bool)byHash["Data"]["IsModerator"]);
            Assert.False((bool)wrongHash["Data"]["IsModerator"]);
            Assert.All(requests.Take(3), r => Assert.True((bool)r["Success"]));
            Assert.Equal(1003, (int)requests[3]["Code"]);                      // ModeratorMaxRequestReached
            Assert.True((bool)byToken["Data"]["IsModerator"]);
        }

        [Fact]
        public async Task AHubRegistersAMeetingJoinsItAndIsListedWithItsProperties()
        {
            var admin = await AdminToken();
            var (hub, hubId) = await PairHub(admin, "meet-hub.corp.local");
            await Send(HttpMethod.Post, "pins", new { listenPort = "4433", ipAddresses = new[] { "10.0.1.1" } }, null, hub);

            var (_, registered) = await Send(HttpMethod.Post, "meetings/weekly-42", null, null, hub);
            var (_, twice) = await Send(HttpMethod.Post, "meetings/weekly-42", null, null, hub);
            var (_, joined) = await Send(HttpMethod.Put, "meetings/weekly-42/devices/", null, null, hub);
            var (_, meeting) = await Send(HttpMethod.Get, "meetings/weekly-42", null, null, hub);
            var (_, mine) = await Send(HttpMethod.Get, "meetings/device-status", null, null, hub);
            var (asUser, _) = await Send(HttpMethod.Get, "meetings/weekly-42", null, admin);

            Assert.True((bool)registered["Success"]);
            Assert.Equal(122, (int)twice["Code"]);                             // MeetingAlreadyExists
            Assert.True((bool)joined["Success"]);
            var device = meeting["Data"]["MeetingDevices"].Single();
            Assert.Equal(hubId, (string)device["DeviceId"]);
            Assert.Contains(device["DeviceProperties"], p => (string)p["DevicePropertyKey"] == "ip" && (string)p["DevicePropertyValue"] == "10.0.1.1");
            Assert.Equal("weekly-42", (string)mine["Data"]["MeetingId"]);
            Assert.Equal(HttpStatusCode.Unauthorized, asUser);
        }

        [Fact]
        public async Task AnAdminReadsTheLogsThatADeviceSentWithinATimeRange()
        {
            var admin = await AdminToken();
            var (hub, _) = await PairHub(admin, "log-hub.corp.local");
            await Send(HttpMethod.Post, "logs", new { Logs = new[] { new { Fqdn = "log-hub.corp.local", Severity = 3, Source = "pins", TimeStamp = 1600000000000, Message = "no address" } } }, null, hub);

            var (_, inRange) = await Send(HttpMethod.Get, "logs?startTime=1500000000000&endTime=1700000000000&query=log-hub", null, admin);
            var (_, before) = await Send(HttpMethod.Get, "logs?endTime=1500000000000&query=log-hub", null, admin);
            var (_, reversed) = await Send(HttpMethod.Get, "logs?startTime=1700000000000&endTime=1500000000000", null, admin);

            Assert.Equal("no address", (string)inRange["Data"]["Records"].Single()["Message"]);
            Assert.Empty(before["Data"]["Records"]);
            Assert.False((bool)reversed["Success"]);
        }

        [Fact]
        public async Task TheServerIsHealthyWithItsDatabaseAndCacheAndUnhealthyWithoutTheCache()
        {
            async Task<JToken> Health() => (await Send(HttpMethod.Get, "1.0/health?detail=1")).Item2["Data"];
            // The cache connection may still be coming up (under load, or after the stop below).
            async Task<JToken> Settled()
            {
                var health = await Health();
                for (var i = 0; i < 60 && (string)health["HealthStatus"] != "Healthy"; i++)
                {
                    await Task.Delay(500);
                    health = await Health();
                }
                return health;
            }

            var up = await Settled();
            _server.Redis.Stop();
            JToken down;
            try
            {
                down = await Health();
            }
            finally
            {
                _server.Redis.Start();
            }
            // The cache connection comes back before the next test needs it.
            await Settled();

            Assert.Equal("Healthy", (string)up["HealthStatus"]);
            Assert.Equal(new[] { "DB Write OK", "DB Read OK", "Cache Write OK", "Cache Read OK" }, up["Items"].Select(i => (string)i));
            Assert.Equal("Unhealthy", (string)down["HealthStatus"]);
            Assert.Equal(new[] { "DB Write OK", "DB Read OK", "Cache Write Error", "Cache Read Error" }, down["Items"].Select(i => (string)i));
        }

        [Fact]
        public async Task AnAdminReadsTheActiveNotificationsAndAnyoneTheOrgsLandingUri()
        {
            _server.Db.Sql("INSERT INTO notification VALUES ('n-1', 'en', 'Maintenance tonight', 0, 1, 2, 1), ('n-2', 'en', 'Done', 0, 1, 2, 0);", "alrovel");

            var (_, active) = await Send(HttpMethod.Get, "1.0/notifications", null, await AdminToken());
            var (_, landing) = await Send(HttpMethod.Get, "landing/uri");

            Assert.Equal(new[] { "Maintenance tonight" }, active["Data"].Select(n => (string)n["Text"]));
            Assert.StartsWith($"intelunite-client:register?ORGID={Org}&SERVERURL=https://127.0.0.1:", (string)landing["Data"]);
        }

        [Fact]
        public async Task AServiceWithTheApiKeyInstallsADefaultManifestOnce()
        {
            var manifest = new AlrovelCoreManifest
            {
                Id = System.Guid.NewGuid(), Name = new MultiLanguageString("Core"), Version = new System.Version(3, 1, 0, 7),
                ModuleManifests = new System.Collections.ObjectModel.Collection<ModuleManifest>
                {
                    new ModuleManifest { ModuleId = System.Guid.NewGuid(), Name = new MultiLanguageString("Whiteboard"), ModuleVersion = new System.Version(1, 2), Owner = AlrovelModuleOwner.Client },
                    new ModuleManifest { ModuleId = System.Guid.NewGuid(), Name = new MultiLanguageString("Pointer"), ModuleVersion = new System.Version(1, 2), Owner = AlrovelModuleOwner.Hub }
                }
            };
            manifest.ModuleManifests[0].Settings.Add(new ConfigurationSetting { KeyName = "Color", Name = new MultiLanguageString("Color"), DefaultValue = "red" });
            HttpContent Bson() => new ByteArrayContent(new BsonManifestSerializer().SerializeAlrovelCoreManifest(manifest));
            async Task<(HttpStatusCode, JObject)> Post(string key)
            {
                var request = new HttpRequestMessage(HttpMethod.Post, "1.0/default-manifests") { Content = Bson() };
                if (key != null) request.Headers.Add("ApiKey", key);
                var response = await _server.Client.SendAsync(request);
                return (response.StatusCode, JObject.Parse(await response.Content.ReadAsStringAsync()));
            }

            var (_, installed) = await Post(ServerHostFixture.ApiKey);
            var (_, again) = await Post(ServerHostFixture.ApiKey);
            var (wrongKey, _) = await Post("guess");
            manifest.Version = new System.Version(3, 1, 0, 9);
            foreach (var module in manifest.ModuleManifests)
                module.ModuleVersion = new System.Version(1, 3);
            await Post(ServerHostFixture.ApiKey);
            var admin = await AdminToken();
            var (_, org) = await Send(HttpMethod.Post, "1.0/orgs", new { name = "After two installs", description = "Default modules" }, admin);
            var held = MySqlHelper.ExecuteScalar(_server.Db.ConnectionString, "SELECT GROUP_CONCAT(v.is_hub, ' ', m.version ORDER BY v.is_hub, m.version) FROM version v " +
                "JOIN version_module USING (version_id) JOIN module m USING (module_id) WHERE v.org_id = @org AND m.manifest_id IN (SELECT manifest_id FROM module WHERE alrovel_module_id = @core)",
                new MySqlParameter("@org", (string)org["Data"]["id"]), new MySqlParameter("@core", manifest.Id.ToString()));
            await Send(HttpMethod.Delete, $"1.0/orgs/{org["Data"]["id"]}", null, admin);

            Assert.Matches("^[0-9a-f-]{36}$", (string)installed["Data"]["ModuleId"]);
            Assert.Equal(820, (int)again["Code"]);                              // ModuleAlreadyExist
            Assert.Equal(HttpStatusCode.Unauthorized, wrongKey);
            Assert.Equal("0 1.3,1 1.3,1 3.1.0.9", held);                      // the new org's default client and hub configurations: the newer versions only
        }
    }
}
