/*
 * Service-level counterpart of IRangerHelper with mostly matching calls. It holds a settable
 * AuthorizationToken, and RangerUrl and OrganizationId are read-only here. Some calls drop the
 * token or out arguments the helper takes, and several parameter orders differ from the helper's.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Intel.Alrovel.Windows.Core.Meeting;
using Newtonsoft.Json.Linq;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Windows.Core.Manifest;

namespace Intel.Alrovel.Windows.Core.Connection.Ranger
{
    public interface IRangerService
    {
        /// <summary>
        /// Unlike the helper's version, it has no out status string.
        /// </summary>
        Dictionary<string, string> GetServerConfiguration();
        AutoPairResult AutoPairClient(string otp, string machineName, string email, out string longToken);
        AutoPairResult AutoPairHub(string otp, string friendlyName, string fqdn, out string longToken);
        string RangerUrl { get; }
        Guid OrganizationId { get; }
        string AuthorizationToken { get; set; }

        JObject GetProfile(string authToken);
        List<ManifestJson> GetClientVersionManifestConfigId(string authToken, string configurationId);
        JObject GetAuthorizationToken(List<KeyValuePair> bodyParameters);
        /// <summary>
        /// Corresponds to IRangerHelper.GetShortTokenStatus under a different name and with the
        /// same arguments.
        /// </summary>
        GetTokenPairingStatusResult GetShortCodeStatus(string shortCode, string fqdn, string friendlyName, out string longToken);
        GetTokenPairingStatusResult GetLongTokenStatus(string longToken);
        /// <summary>
        /// Takes no token argument, unlike the helper's version, so any token it uses comes from
        /// the service's own state.
        /// </summary>
        JObject GetAuthorizationTokenStatus();
        List<ManifestJson> CheckVersion(string token);
        bool UpdateOus(string token, string ous);
        /// <summary>
        /// Also takes no token argument, unlike IRangerHelper.GetClientVersionManifest.
        /// </summary>
        List<ManifestJson> GetClientVersionManifest();

        JObject RequestPin(string token, List<KeyValuePair> bodyParameters, Dictionary<string, List<string>> arraysBodyParameters);
        PinLookUpResult PinLookUp(string pin, string token, out Collection<KeyValuePair> connectionInfo);
        MeetingJson GetMeetingById(string meetingId, string token);
        SearchMeetingByIdResult SearchMeetingById(string meetingId, string token, out List<JObject> meetingHubDevice);
        MeetingJson GetMeetingByLongToken(string token);
        bool RegisterMeeting(string meetingId, string token);
        bool DeleteMeeting(string meetingId, string token);
        bool AssignDeviceToMeeting(string meetingId, string token);
        bool DeleteDeviceFromMeeting(string meetingId, string token);

        /// <summary>
        /// Returns a VerificationProvider rather than a bool.
        /// </summary>
        VerificationProvider VerifyUser(UserInfo userInfo, string token);
        /// <summary>
        /// Takes email and nonce before the tokens, the reverse of IRangerHelper.VerifyModerator.
        /// </summary>
        bool VerifyModerator(string email, string nonce, string token, string token256Sha);
        bool VerifyModeratorLegacy(string moderationToken, string authToken);
        int RequestBecomeModerator(string token, List<KeyValuePair> bodyParameters);
        int RequestBecomeModeratorLegacy(string token, string email);
        /// <summary>
        /// Returns nothing, so callers cannot see whether sending the log succeeded, unlike
        /// SendTelemetryJson.
        /// </summary>
        void SendLoggingJson(string json);
        bool SendTelemetryJson(string json);
        JObject GetProfileUpdateDate(string authToken);
    }
}
