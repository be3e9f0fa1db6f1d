using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Utilities.Wrappers;
using Intel.Alrovel.Windows.Core.Context;
using Intel.Alrovel.Windows.Core.Manifest;
using Intel.Alrovel.Windows.Core.Meeting;
using Newtonsoft.Json.Linq;

namespace Intel.Alrovel.Windows.Core.Connection.Ranger
{
    /// <summary>
    /// The hub's and the client's connection to the server, over an IRangerHelper. Creating it puts the server's
    /// certificate under SslCertificateValidator's check (an untrusted certificate ends the program).
    /// </summary>
    public class WindowsRangerService : IRangerService
    {
        private readonly IRangerHelper _rangerHelper;

        public WindowsRangerService(ICoreRuntimeContext context, IRangerHelper rangerHelper)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            _rangerHelper = rangerHelper ?? throw new ArgumentNullException(nameof(rangerHelper));
            new SslCertificateValidator(rangerHelper.RangerUrl, context, context.RegistryKeyHelper, new CertificateValidationActions());
        }

        public WindowsRangerService(ICoreRuntimeContext context, string orgId, string url)
            : this(context, new RangerHelper(context?.LogManager, new StreamReaderWrapperProvider(), new HttpWebRequestWrapperProvider(), url, Guid.Parse(orgId)))
        {
        }

        public string RangerUrl => _rangerHelper.RangerUrl;

        public Guid OrganizationId => _rangerHelper.OrganizationId;

        public string AuthorizationToken { get; set; }

        public Dictionary<string, string> GetServerConfiguration() => _rangerHelper.GetServerConfiguration(out _);

        public AutoPairResult AutoPairClient(string otp, string machineName, string email, out string longToken) =>
            _rangerHelper.AutoPairClient(otp, machineName, email, out longToken);

        public AutoPairResult AutoPairHub(string otp, string friendlyName, string fqdn, out string longToken) =>
            _rangerHelper.AutoPairHub(otp, friendlyName, fqdn, out longToken);

        public JObject GetProfile(string authToken) => _rangerHelper.GetProfile(authToken);

        public List<ManifestJson> GetClientVersionManifestConfigId(string authToken, string configurationId) =>
            _rangerHelper.GetClientVersionObject(authToken, configurationId);

        public JObject GetAuthorizationToken(List<KeyValuePair> bodyParameters) => _rangerHelper.GetAuthorizationToken(bodyParameters);

        public GetTokenPairingStatusResult GetShortCodeStatus(string shortCode, string fqdn, string friendlyName, out string longToken) =>
            _rangerHelper.GetShortTokenStatus(shortCode, fqdn, friendlyName, out longToken);

        public GetTokenPairingStatusResult GetLongTokenStatus(string longToken) => _rangerHelper.GetLongTokenStatus(longToken);

        public JObject GetAuthorizationTokenStatus() => _rangerHelper.GetAuthorizationTokenStatus(AuthorizationToken);

        public List<ManifestJson> CheckVersion(string token) => _rangerHelper.VersionCheck(token);

        public bool UpdateOus(string token, string ous) => _rangerHelper.UpdateOus(token, ous);

        public List<ManifestJson> GetClientVersionManifest() => _rangerHelper.GetClientVersionManifest(AuthorizationToken);

        public JObject RequestPin(string token, List<KeyValuePair> bodyParameters, Dictionary<string, List<string>> arraysBodyParameters) =>
            _rangerHelper.RequestPin(token, bodyParameters, arraysBodyParameters);

        public PinLookUpResult PinLookUp(string pin, string token, out Collection<KeyValuePair> connectionInfo) =>
            _rangerHelper.PinLookUp(pin, token, out connectionInfo);

        public MeetingJson GetMeetingById(string meetingId, string token) => _rangerHelper.GetMeetingById(meetingId, token);

        public SearchMeetingByIdResult SearchMeetingById(string meetingId, string token, out List<JObject> meetingHubDevice) =>
            _rangerHelper.SearchMeetingById(meetingId, token, out meetingHubDevice);

        public MeetingJson GetMeetingByLongToken(string token) => _rangerHelper.GetMeetingByLongToken(token);

        public bool RegisterMeeting(string meetingId, string token) => _rangerHelper.RegisterMeeting(meetingId, token);

        public bool DeleteMeeting(string meetingId, string token) => _rangerHelper.DeleteMeeting(meetingId, token);

        public bool AssignDeviceToMeeting(string meetingId, string token) => _rangerHelper.AssignDeviceToMeeting(meetingId, token);

        public bool DeleteDeviceFromMeeting(string meetingId, string token) => _rangerHelper.DeleteDeviceFromMeeting(meetingId, token);

        /// <summary>
        /// Email when the server knows the user's client (the user's token, hashed with the nonce), else None.
        /// </summary>
        public VerificationProvider VerifyUser(UserInfo userInfo, string token) =>
            _rangerHelper.VerifyClient(token, userInfo.Token, userInfo.Email, userInfo.Nounce) ? VerificationProvider.Email : VerificationProvider.None;

        public bool VerifyModerator(string email, string nonce, string token, string token256Sha) =>
            _rangerHelper.VerifyModerator(token, token256Sha, email, nonce);

        public bool VerifyModeratorLegacy(string moderationToken, string authToken) => _rangerHelper.VerifyModeratorLegacy(authToken, moderationToken);

        public int RequestBecomeModerator(string token, List<KeyValuePair> bodyParameters) => _rangerHelper.RequestBecomeModerator(token, bodyParameters);

        public int RequestBecomeModeratorLegacy(string token, string email) => _rangerHelper.RequestBecomeModeratorLegacy(token, email);

        /// <summary>
        /// Throws when the logs did not reach the server, so that the uploader keeps them for the next time.
        /// </summary>
        public void SendLoggingJson(string json)
        {
            if (!_rangerHelper.Logging(json, AuthorizationToken))
            {
                throw new InvalidOperationException("The server did not take the logs.");
            }
        }

        public bool SendTelemetryJson(string json) => _rangerHelper.Telemetry(json, AuthorizationToken);

        public JObject GetProfileUpdateDate(string authToken) => _rangerHelper.GetProfileUpdateDate(authToken);
    }
}
