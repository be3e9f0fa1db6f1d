/*
 * Lists the calls made to the Ranger server: pairing, token status, manifests, profile, pin
 * lookup, meetings, moderation, logging and telemetry. Results come back as JObject, bool, int or
 * result enums, and some calls return extra data through out parameters. RangerUrl and
 * OrganizationId are settable here, while IRangerService exposes them read-only.
 */
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Windows.Core.Manifest;
using Intel.Alrovel.Windows.Core.Meeting;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Intel.Alrovel.Windows.Core.Connection.Ranger
{
    public interface IRangerHelper
    {
        string RangerUrl { get; set; }
        System.Guid OrganizationId { get; set; }
        JObject GetAuthorizationToken(List<KeyValuePair> bodyParameters);
        /// <summary>
        /// The status text comes back through result next to the dictionary, unlike
        /// IRangerService.GetServerConfiguration, which has no out parameter.
        /// </summary>
        Dictionary<string, string> GetServerConfiguration(out string result);
        /// <summary>
        /// As an out parameter, longToken is assigned on every normal return, including results
        /// other than Success.
        /// </summary>
        AutoPairResult AutoPairHub(string otp, string friendlyName, string fqdn, out string longToken);
        AutoPairResult AutoPairClient(string otp, string machineName, string email, out string longToken);
        GetTokenPairingStatusResult GetLongTokenStatus(string longToken);
        /// <summary>
        /// Returns the long token through an out parameter as well, so callers read it only after
        /// checking the status result.
        /// </summary>
        GetTokenPairingStatusResult GetShortTokenStatus(string shortCode, string fqdn, string friendlyName, out string longToken);
        JObject GetAuthorizationTokenStatus(string authorizationToken);
        List<ManifestJson> VersionCheck(string token);
        bool UpdateOus(string token, string ous);
        List<ManifestJson> GetClientVersionManifest(string authorizationToken);
        List<ManifestJson> GetClientVersionObject(string authorizationToken, string configurationId);
        JObject GetProfile(string token);
        JObject GetProfileUpdateDate(string authToken);
        JObject RequestPin(string token, List<KeyValuePair> bodyParameters, Dictionary<string, List<string>> arraysBodyParameters);
        /// <summary>
        /// Connection details come back as key/value pairs in connectionInfo, and the outcome comes
        /// back as the PinLookUpResult.
        /// </summary>
        PinLookUpResult PinLookUp(string pin, string token, out Collection<KeyValuePair> connectionInfo);
        MeetingJson GetMeetingById(string meetingId, string token);
        /// <summary>
        /// Matching hub devices come back as raw JObjects, and the outcome comes back as the result
        /// enum.
        /// </summary>
        SearchMeetingByIdResult SearchMeetingById(string meetingId, string token, out List<JObject> meetingHubDevices);
        MeetingJson GetMeetingByLongToken(string token);
        bool RegisterMeeting(string meetingId, string token);
        bool DeleteMeeting(string meetingId, string token);
        bool AssignDeviceToMeeting(string meetingId, string token);
        bool DeleteDeviceFromMeeting(string meetingId, string token);
        /// <summary>
        /// Takes token, token256Sha, email, nonce in that order, while
        /// IRangerService.VerifyModerator takes email and nonce first.
        /// </summary>
        bool VerifyModerator(string token, string token256Sha, string email, string nonce);
        bool VerifyModeratorLegacy(string authToken, string moderationToken);
        bool VerifyClient(string token, string token256Sha, string email, string nonce);
        /// <summary>
        /// Returns an int rather than a result enum.
        /// </summary>
        int RequestBecomeModerator(string token, List<KeyValuePair> bodyParameters);
        int RequestBecomeModeratorLegacy(string token, string email);
        bool Logging(string json, string token);
        bool Telemetry(string json, string token);
    }
}
