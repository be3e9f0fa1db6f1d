using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Server.Tests
{
    /// <summary>Through the running host: pairing, the device runtime and the device inventory.</summary>
    [Collection("server")]
    public class DevicesTests
    {
        private const string Org = "439a3faa-6a04-45a3-8207-a73f43ffef0c";
        private readonly ServerHostFixture _server;

        public DevicesTests(ServerHostFixture server) { _server = server; }

        private Task<string> AdminToken() => _server.Token("admin@alrovel.local", "Alrovel#Admin1");

        /// <summary>Sends as the admin (bearer) or as a device (Token header) or anonymously.</summary>
        private Task<(HttpStatusCode, JObject)> Send(HttpMethod method, string path, object body = null, string bearer = null, string device = null) =>
            _server.Send(method, $"1.0/{Org}/{path}", bearer, body, device == null ? new (string, string)[0] : new[] { ("Token", device) });

        private async Task<string> NewOtp(string admin)
        {
            var (_, created) = await Send(HttpMethod.Post, "otp-pairing-tokens", new { amount = 1, expireTimeInHours = 1 }, admin);
            return ((JObject)created["Data"]).Properties().Single().Name;
        }

        private async Task<(string token, string code)> RequestClientPairing(string email, string machine)
        {
            var (_, requested) = await Send(HttpMethod.Post, "client-pairing-tokens", new { email, machineName = machine });
            var mail = Directory.GetFiles(Path.Combine(_server.MailDir, "new")).Select(File.ReadAllText).Single(m => m.Contains(email));
            Assert.Contains("href=\"https://localhost?orgId=", mail);      // the org's AdminPortalPath, not the address the request came to
            return ((string)requested["Data"]["authorizationToken"], Regex.Match(mail, @"authCode=(\d+)").Groups[1].Value);
        }

        [Fact]
        public async Task AnAdminPairsAHubByShortCodeAndAHubPairsItselfOnceWithAOneTimeToken()
        {
            var admin = await AdminToken();
            var (_, byCode) = await Send(HttpMethod.Post, "hub-pairing-tokens", new { ShortPairingToken = "482 913" }, admin);
            var (_, again) = await Send(HttpMethod.Post, "hub-pairing-tokens", new { ShortPairingToken = "482913" }, admin);
            var (_, malformed) = await Send(HttpMethod.Post, "hub-pairing-tokens", new { ShortPairingToken = "48291x" }, admin);
            var otp = await NewOtp(admin);
            var (_, listed) = await Send(HttpMethod.Get, "otp-pairing-tokens", null, admin);
            var (paired, hub) = await Send(HttpMethod.Put, "hub-pairing-tokens/otp", new { otp, fqdn = "hub1.corp.local", friendlyName = "Hub 1" });
            var (_, reused) = await Send(HttpMethod.Put, "hub-pairing-tokens/otp", new { otp, fqdn = "hub2.corp.local" });
            var expired = await NewOtp(admin);
            _server.Db.Execute("UPDATE otp_token SET expire_datetime_utc = 0 WHERE otp = @otp;", ("@otp", expired));
            var (_, late) = await Send(HttpMethod.Put, "hub-pairing-tokens/otp", new { otp = expired, fqdn = "hub3.corp.local" });

            Assert.Equal(2002, (int)byCode["Code"]);                         // DevicePairingSuccessful
            Assert.Equal(119, (int)again["Code"]);                           // AlreadyValidatedShortCode
            Assert.Equal(110, (int)malformed["Code"]);                       // InvalidShortPairingToken
            Assert.Contains(listed["Data"]["Records"], r => (string)r["Otp"] == otp);
            Assert.Equal(HttpStatusCode.OK, paired);
            Assert.Equal(43, ((string)hub["Data"]["longToken"]).Length);
            Assert.Equal(120, (int)reused["Code"]);                          // InvalidOtpToken: spent
            Assert.Equal(120, (int)late["Code"]);
        }

        [Fact]
        public async Task AClientPairsThroughTheEmailFlowAndAWrongOrExpiredCodeIsRefused()
        {
            var (token, code) = await RequestClientPairing("ann@corp.local", "PC-ANN");
            var (_, waiting) = await Send(HttpMethod.Get, $"client-pairing-tokens/{token}");
            var (_, wrong) = await Send(HttpMethod.Put, "client-pairing-tokens", new { authCode = code == "000000" ? "000001" : "000000", authToken = token });
            var (redeemed, _) = await Send(HttpMethod.Put, "client-pairing-tokens", new { authCode = code, authToken = token });
            var (_, active) = await Send(HttpMethod.Get, $"client-pairing-tokens/{token}");
            var (lateToken, lateCode) = await RequestClientPairing("bob@corp.local", "PC-BOB");
            _server.Db.Execute("UPDATE device SET expire_datetime_utc = 0 WHERE long_token = @token;", ("@token", lateToken));
            var (_, late) = await Send(HttpMethod.Put, "client-pairing-tokens", new { authCode = lateCode, authToken = lateToken });
            var (_, expired) = await Send(HttpMethod.Get, $"client-pairing-tokens/{lateToken}");

            Assert.Equal("Inactive", (string)waiting["Data"]["tokenStatus"]);
            Assert.Equal(104, (int)wrong["Code"]);                           // InvalidActivationToken
            Assert.Equal(HttpStatusCode.OK, redeemed);
            Assert.Equal("Active", (string)active["Data"]["tokenStatus"]);
            Assert.Equal(828, (int)late["Code"]);                            // PairingTokenRedeemedFailure
            Assert.Equal("Expired", (string)expired["Data"]["tokenStatus"]);
        }

        [Fact]
        public async Task APairedDeviceGetsItsConfigurationAndProfileAndAnAdminListsDisablesAndDeletesIt()
        {
            var admin = await AdminToken();
            var otp = await NewOtp(admin);
            var (_, hub) = await Send(HttpMethod.Put, "hub-pairing-tokens/otp", new { otp, fqdn = "room7.corp.local" });
            var device = (string)hub["Data"]["longToken"];
            var id = (string)hub["Data"]["deviceId"];
            _server.Db.Execute(@"INSERT INTO version VALUES ('v-hub', @org, 'Hubs', 1, 1700000000000);
                INSERT INTO node VALUES ('n-rooms', @org, NULL, 'Rooms', 1, 1, 'v-hub');
                UPDATE device SET node_id = 'n-rooms' WHERE device_id = @id;
                INSERT INTO module (module_id, org_id, alrovel_module_id, version) VALUES ('m-core', @org, 'core', '2.1');
                INSERT INTO version_module VALUES ('v-hub', 'm-core');
                INSERT INTO module_property (property_id, module_id, property_key_name, property_default_value) VALUES ('p-color', 'm-core', 'Color', 'red');
                INSERT INTO module_property_value VALUES ('pv-1', 'p-color', @id, 1, 'blue', 'admin');", ("@org", Org), ("@id", id));

            var (_, modules) = await Send(HttpMethod.Get, "device-configurations", null, null, device);
            var (_, profile) = await Send(HttpMethod.Get, "devices-profiles", null, null, device);
            var (_, updated) = await Send(HttpMethod.Get, "device-configurations/last-update-datetime", null, null, device);
            var (_, ous) = await Send(HttpMethod.Post, "device-ous", new { OrgUnits = "OU=Rooms,DC=corp,DC=local" }, null, device);
            var (_, logs) = await Send(HttpMethod.Post, "logs", new { Logs = new[] { new { Fqdn = "room7.corp.local", Severity = 2, Source = "core", TimeStamp = 1700000000001, Message = "started" } } }, null, device);
            var (_, hubs) = await Send(HttpMethod.Get, "devices?deviceType=1&query=room7", null, admin);
            var (_, details) = await Send(HttpMethod.Get, $"devices/{id}", null, admin);
            var (_, disabled) = await Send(HttpMethod.Put, $"devices/{id}", new { IsEnabled = false }, admin);
            var (refused, _) = await Send(HttpMethod.Get, "device-configurations", null, null, device);
            var (_, deleted) = await Send(HttpMethod.Delete, "devices", new[] { new { DeviceId = id } }, admin);
            var (_, gone) = await Send(HttpMethod.Get, $"devices/{id}", null, admin);

            Assert.Equal("2.1", (string)modules["Data"].Single()["Version"]);
            Assert.Equal("blue", (string)profile["Data"].Single()["propertyValue"]);
            Assert.Equal("1700000000000", (string)updated["Data"]["lastUpdateDateTime"]);
            Assert.True((bool)ous["Success"]);
            Assert.Equal(1, (int)logs["Data"]["numberOfInsertedLogs"]);
            Assert.Equal(id, (string)hubs["Data"]["Records"].Single()["DeviceId"]);
            Assert.Equal("Hubs", (string)details["Data"]["VersionName"]);
            Assert.False((bool)disabled["Data"]["IsEnabled"]);
            Assert.Equal(HttpStatusCode.Unauthorized, refused);
            Assert.True((bool)deleted["Success"]);
            Assert.Equal(804, (int)gone["Code"]);                            // DeviceIdDoesNotExist
        }

        [Fact]
        public async Task AHubTellsAPairedClientOfAUserFromOneThatIsNot()
        {
            var admin = await AdminToken();
            var (_, hub) = await Send(HttpMethod.Put, "hub-pairing-tokens/otp", new { otp = await NewOtp(admin), fqdn = "room8.corp.local" });
            var (_, client) = await Send(HttpMethod.Put, "client-pairing-tokens/otp", new { otp = await NewOtp(admin), machineName = "PC-CAT", email = "cat@corp.local" });
            string Hash(string value) => string.Concat(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(value)).Select(b => b.ToString("x2")));
            var hubToken = (string)hub["Data"]["longToken"];

            var (_, valid) = await Send(HttpMethod.Get, $"valid-clients?email=cat@corp.local&nonce=n1&token={Hash((string)client["Data"]["longToken"] + "n1")}", null, null, hubToken);
            var (_, invalid) = await Send(HttpMethod.Get, $"valid-clients?email=cat@corp.local&nonce=n1&token={Hash("guess" + "n1")}", null, null, hubToken);

            Assert.True((bool)valid["Data"]["IsVerifiedClient"]);
            Assert.False((bool)invalid["Data"]["IsVerifiedClient"]);
        }
    }
}
