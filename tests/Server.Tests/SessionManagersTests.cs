using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Intel.Alrovel.Common.Command.Serialize;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.MessageBreaker;
using Intel.Alrovel.Utilities.Helper;
using Intel.Alrovel.Windows.Core.Connection.Hub;
using Intel.Alrovel.Windows.Core.Connection.Ranger;
using Intel.Alrovel.Windows.Core.Context.Hub;
using Intel.Alrovel.Windows.Core.Moderation;
using Intel.Alrovel.Windows.Core.Moderation.Hub;
using Intel.Alrovel.Windows.Core.Module.Feature.Hub;
using Intel.Alrovel.Windows.Core.Registry;
using Intel.Alrovel.Windows.Core.Utils;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Server.Tests
{
    /// <summary>
    /// The hub's moderation and meeting managers (016) against the host, through WindowsRangerService, with the
    /// hub's organization and token in the registry as its launcher leaves them.
    /// </summary>
    [Collection("server")]
    public class SessionManagersTests : IDisposable
    {
        private const string Org = "439a3faa-6a04-45a3-8207-a73f43ffef0c";
        private const string HubKey = @"SOFTWARE\Intel\Intel Alrovel\Hub";
        private readonly ServerHostFixture _server;
        private readonly HubCoreRuntimeContext _hub = HubCoreRuntimeContext.Instance;

        private class Log : ILoggingManager
        {
            public void LogMessage(LogLevel severity, string source, string message, DateTime timestamp) { }
            public void LogMessage(LogLevel severity, string source, string message) { }
            public void LogException(string source, string message, Exception ex) { }
        }

        /// <summary>The feature modules the hub program hands in; told of role changes, nothing more here.</summary>
        private class NoModules : RealProxy
        {
            public NoModules() : base(typeof(IHubFeatureModuleManager)) { }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var type = (call.MethodBase as MethodInfo)?.ReturnType;
                return new ReturnMessage(type != null && type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null, null, 0, call.LogicalCallContext, call);
            }
        }

        public SessionManagersTests(ServerHostFixture server)
        {
            _server = server;
            _hub.LogManager = new Log();
            _hub.RegistryKeyHelper = new RegistryHelper();
            _hub.TimerHelperFactory = new TimerHelperFactory();
            _hub.DpapiHelper = new DpapiHelper();
            _hub.CommandSerializer = new JsonCommandSerializer();
            _hub.MessageRouter = new HubQueueMessageRouter(new MessageBreakerHelper(65535));
            _hub.FeatureModuleManager = (IHubFeatureModuleManager)new NoModules().GetTransparentProxy();
            _hub.SessionContext = new HubSessionContext(_hub.LogManager);
            _hub.SessionContext.UpdateMyHubInfo(HubSessionContext.CreateMyHubInfo());
        }

        public void Dispose() => RegistryHelper.DeleteSubKey(HubKey, Org, RegistryKeyType.CurrentUser);

        private string Url => _server.Client.BaseAddress + "1.0";

        private JObject Admin(HttpMethod method, string path, object body = null) =>
            _server.Send(method, $"1.0/{Org}/{path}", _server.Token("admin@alrovel.local", "Alrovel#Admin1").Result, body).Result.Item2;

        /// <summary>A device paired with an admin's one-time token: its long token.</summary>
        private string Paired(string name, string email = null)
        {
            var otp = ((JObject)Admin(HttpMethod.Post, "otp-pairing-tokens", new { amount = 1, expireTimeInHours = 1 })["Data"]).Properties().Single().Name;
            var ranger = new WindowsRangerService(_hub, Org, Url);
            string token;
            if (email == null) ranger.AutoPairHub(otp, name, name, out token);
            else ranger.AutoPairClient(otp, name, email, out token);
            return token;
        }

        /// <summary>The hub as its launcher leaves it: the organization and its token in the registry, read by HubDeviceInfo.</summary>
        private void HubPairedAs(string fqdn)
        {
            var token = Paired(fqdn);
            foreach (var value in new Dictionary<string, string> { ["ServerUrl"] = _server.Client.BaseAddress.ToString().TrimEnd('/'), ["OrganizationId"] = Org,
                         ["OrganizationName"] = "Alrovel", ["PairingToken"] = DpapiHelper.Encrypt(token) })
                RegistryHelper.SaveRegistryStatic($@"{HubKey}\{Org}", value.Key, value.Value, RegistryKeyType.CurrentUser, RegistryValueKind.String);
            _hub.DeviceInfo = new HubDeviceInfo(_hub, Guid.Parse(Org));
            _hub.RangerService = new WindowsRangerService(_hub, Org, _hub.DeviceInfo.OrgConnectionInfo.ServerUrl);
            _hub.MeetingManager = new HubMeetingManager(_hub.RangerService, _hub.LogManager);
            _hub.ModerationManager = new HubModerationManager(_hub.RangerService, _hub);
        }

        private UserInfo Joins(string name, string nonce = null, string clientToken = null)
        {
            var user = new UserInfo { Id = Guid.NewGuid(), Name = name, Email = name.ToLower() + "@sessions.local", Nounce = nonce,
                Token = clientToken == null ? null : string.Concat(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(clientToken + nonce)).Select(b => b.ToString("x2"))) };
            _hub.SessionContext.AddUser(user);
            return user;
        }

        [Fact]
        public void InAStrictSessionTheServerSaysWhoIsModeratorAndTakesTheOthersRequests()
        {
            HubPairedAs("strict-hub.corp.local");
            _hub.SessionContext.ModerationMode = ModerationMode.Strict;
            _hub.ClientPairingMode = PairingMode.Enhanced;
            Admin(HttpMethod.Post, "moderators", new { Email = "kim@sessions.local", Name = "Kim" });
            var kim = Joins("Kim", "n1", Paired("PC-KIM", "kim@sessions.local"));
            var lou = Joins("Lou", "n2", Paired("PC-LOU", "lou@sessions.local"));
            var moderation = _hub.ModerationManager;

            // The enhanced way: the client's hash of its token, checked by the server.
            Assert.True(moderation.PromoteMeToModerator(kim.Id, null, null, out var promoted).Success);
            Assert.Equal(ModerationRole.Moderator, promoted.ModeratorRole);
            var filed = moderation.PromoteMeToModerator(lou.Id, null, null, out _);
            Assert.Equal((false, RoleResultStatus.Success), (filed.Success, filed.Status));
            Assert.NotEqual(ModerationRole.Moderator, lou.ModeratorRole);
            Assert.Contains(Directory.GetFiles(Path.Combine(_server.MailDir, "new")).Select(File.ReadAllText), m => m.Contains("lou@sessions.local"));
            moderation.PromoteMeToModerator(lou.Id, null, null, out _);
            moderation.PromoteMeToModerator(lou.Id, null, null, out _);
            Assert.Equal(RoleResultStatus.RequestPerDayReached, moderation.PromoteMeToModerator(lou.Id, null, null, out _).Status);

            // A participant who joins is made moderator, or attendee, by the same check.
            var newcomer = new UserInfo { Email = kim.Email, Nounce = kim.Nounce, Token = kim.Token };
            moderation.CheckModerator(newcomer, null, false);
            Assert.Equal(ModerationRole.Moderator, newcomer.ModeratorRole);
            newcomer.Token = "forged";
            moderation.CheckModerator(newcomer, null, false);
            Assert.Equal(ModerationRole.Attendee, newcomer.ModeratorRole);

            // The legacy way: a request has the server mail the moderator a token, which then promotes.
            _hub.ClientPairingMode = PairingMode.Legacy;
            kim.ModeratorRole = ModerationRole.None;
            Assert.Equal(RoleResultStatus.Success, moderation.PromoteMeToModerator(kim.Id, null, kim.Email, out _).Status);
            Assert.Equal(ModerationRole.None, kim.ModeratorRole);
            var mailed = Directory.GetFiles(Path.Combine(_server.MailDir, "new")).Select(File.ReadAllText).Where(m => m.Contains("To: " + kim.Email))
                .Select(m => Regex.Match(m, @"<br/>([A-Za-z0-9_-]{43})")).Single(m => m.Success).Groups[1].Value;
            Assert.True(moderation.PromoteMeToModerator(kim.Id, mailed, kim.Email, out _).Success);
            Assert.Equal(ModerationRole.Moderator, kim.ModeratorRole);
        }

        [Fact]
        public void AHubStartsAMeetingThatAnotherHubCannotJoinAndEndsIt()
        {
            HubPairedAs("meeting-hub.corp.local");
            var meetings = _hub.MeetingManager;

            Assert.True(meetings.StartMeeting("room-7"));
            Assert.Equal("room-7", meetings.GetMeetingAssigned());
            Assert.Single(meetings.GetMeeting("room-7").MeetingDevices);
            Assert.False(meetings.StartMeeting("room-8"));

            var first = RegistryHelper.GetRegistry($@"{HubKey}\{Org}", "PairingToken", RegistryKeyType.CurrentUser);
            HubPairedAs("meeting-hub2.corp.local");
            Assert.False(_hub.MeetingManager.StartMeeting("room-7"));
            Assert.Null(_hub.MeetingManager.GetMeetingAssigned());

            RegistryHelper.SaveRegistryStatic($@"{HubKey}\{Org}", "PairingToken", first, RegistryKeyType.CurrentUser, RegistryValueKind.String);
            Assert.True(meetings.EndMeeting());
            Assert.Null(meetings.GetMeetingAssigned());
            Assert.Null(meetings.GetMeeting("room-7"));
        }
    }
}
