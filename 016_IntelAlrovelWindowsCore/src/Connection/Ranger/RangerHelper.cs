using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Utilities.Wrappers;
using Intel.Alrovel.Windows.Core.Manifest;
using Intel.Alrovel.Windows.Core.Meeting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Intel.Alrovel.Windows.Core.Connection.Ranger
{
    /// <summary>
    /// Calls the routes of the server (Ranger, the Web API) at {RangerUrl}/{OrganizationId}/..., with the device's
    /// token in the header "token" and JSON bodies. Every answer is the server's {code, success, data}: code 200 is a
    /// success, any other code is the server's error, whatever the HTTP status that carries it.
    /// </summary>
    public class RangerHelper : IRangerHelper
    {
        private const int Success = 200;

        private static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

        private readonly ILoggingManager _loggingManager;
        private readonly IStreamReaderWrapperProvider _streamReaderWrapperProvider;
        private readonly IHttpWebRequestWrapperProvider _httpWebRequestWrapperProvider;

        public RangerHelper(ILoggingManager loggingManager, IStreamReaderWrapperProvider streamReaderWrapperProvider,
            IHttpWebRequestWrapperProvider httpWebRequestWrapperProvider, string rangerUrl, Guid organizationId)
        {
            _loggingManager = loggingManager ?? throw new ArgumentNullException(nameof(loggingManager));
            _streamReaderWrapperProvider = streamReaderWrapperProvider ?? throw new ArgumentNullException(nameof(streamReaderWrapperProvider));
            _httpWebRequestWrapperProvider = httpWebRequestWrapperProvider ?? throw new ArgumentNullException(nameof(httpWebRequestWrapperProvider));
            RangerUrl = rangerUrl;
            OrganizationId = organizationId;
        }

        public string RangerUrl { get; set; }

        public Guid OrganizationId { get; set; }

        public JObject GetAuthorizationToken(List<KeyValuePair> bodyParameters)
        {
            return TrySend("POST", "client-pairing-tokens", null, Body(bodyParameters));
        }

        /// <summary>
        /// A server that cannot be reached throws (WebException); an answer with an error code gives null and the
        /// server's message in result.
        /// </summary>
        public Dictionary<string, string> GetServerConfiguration(out string result)
        {
            var response = Send("GET", "server-configuration", null);
            result = Message(response);
            return Code(response) == Success ? response.GetValue("data", StringComparison.OrdinalIgnoreCase).ToObject<Dictionary<string, string>>() : null;
        }

        public AutoPairResult AutoPairHub(string otp, string friendlyName, string fqdn, out string longToken)
        {
            return AutoPair("hub-pairing-tokens/otp", new JObject { ["otp"] = otp, ["fqdn"] = fqdn, ["friendlyName"] = friendlyName }, out longToken);
        }

        public AutoPairResult AutoPairClient(string otp, string machineName, string email, out string longToken)
        {
            return AutoPair("client-pairing-tokens/otp", new JObject { ["otp"] = otp, ["machineName"] = machineName, ["email"] = email }, out longToken);
        }

        public GetTokenPairingStatusResult GetLongTokenStatus(string longToken)
        {
            return TokenStatus(TrySend("GET", $"hub-pairing-tokens/{System.Uri.EscapeDataString(longToken ?? string.Empty)}", null), out _);
        }

        public GetTokenPairingStatusResult GetShortTokenStatus(string shortCode, string fqdn, string friendlyName, out string longToken)
        {
            var response = TrySend("PUT", "hub-pairing-tokens/short-code", null, new JObject { ["shortCode"] = shortCode, ["fqdn"] = fqdn, ["friendlyName"] = friendlyName });
            return TokenStatus(response, out longToken);
        }

        public JObject GetAuthorizationTokenStatus(string authorizationToken)
        {
            return TrySend("GET", $"client-pairing-tokens/{System.Uri.EscapeDataString(authorizationToken ?? string.Empty)}", null);
        }

        /// <summary>
        /// The modules of the hub's configuration; an empty list when the server does not answer them.
        /// </summary>
        public List<ManifestJson> VersionCheck(string token)
        {
            return GetClientVersionManifest(token) ?? new List<ManifestJson>();
        }

        public bool UpdateOus(string token, string ous)
        {
            return Code(TrySend("POST", "device-ous", token, new JObject { ["OrgUnits"] = ous })) == Success;
        }

        public List<ManifestJson> GetClientVersionManifest(string authorizationToken)
        {
            return Manifests(TrySend("GET", "device-configurations", authorizationToken));
        }

        public List<ManifestJson> GetClientVersionObject(string authorizationToken, string configurationId)
        {
            return Manifests(TrySend("GET", $"device-configurations/{System.Uri.EscapeDataString(configurationId ?? string.Empty)}", authorizationToken));
        }

        public JObject GetProfile(string token)
        {
            return TrySend("GET", "devices-profiles", token);
        }

        public JObject GetProfileUpdateDate(string authToken)
        {
            return TrySend("GET", "device-configurations/last-update-datetime", authToken);
        }

        /// <summary>
        /// The values of arraysBodyParameters go into the body as arrays.
        /// </summary>
        public JObject RequestPin(string token, List<KeyValuePair> bodyParameters, Dictionary<string, List<string>> arraysBodyParameters)
        {
            var body = Body(bodyParameters);
            foreach (var array in arraysBodyParameters ?? new Dictionary<string, List<string>>())
            {
                body[array.Key] = new JArray(array.Value);
            }

            return TrySend("POST", "pins", token, body);
        }

        public PinLookUpResult PinLookUp(string pin, string token, out Collection<KeyValuePair> connectionInfo)
        {
            connectionInfo = null;
            var response = TrySend("GET", $"pins/{System.Uri.EscapeDataString(pin ?? string.Empty)}", token);
            if (response == null)
            {
                return PinLookUpResult.Null;
            }

            var code = Code(response);
            if (code == Success)
            {
                connectionInfo = new Collection<KeyValuePair>(response.GetValue("data", StringComparison.OrdinalIgnoreCase).Value<JObject>()
                    .Properties().Select(p => new KeyValuePair(p.Name, p.Value.ToString())).ToList());
                return PinLookUpResult.SuccessAtV4;
            }

            return Enum.IsDefined(typeof(PinLookUpResult), code) ? (PinLookUpResult)code : PinLookUpResult.InternalError;
        }

        public MeetingJson GetMeetingById(string meetingId, string token)
        {
            return Meeting(TrySend("GET", $"meetings/{System.Uri.EscapeDataString(meetingId ?? string.Empty)}", token));
        }

        public SearchMeetingByIdResult SearchMeetingById(string meetingId, string token, out List<JObject> meetingHubDevices)
        {
            meetingHubDevices = null;
            var response = TrySend("GET", $"meetings/{System.Uri.EscapeDataString(meetingId ?? string.Empty)}", token);
            if (response == null)
            {
                return SearchMeetingByIdResult.Null;
            }

            var meeting = Code(response) == Success ? response.GetValue("data", StringComparison.OrdinalIgnoreCase) as JObject : null;
            if (meeting == null)
            {
                return SearchMeetingByIdResult.NotFound;
            }

            meetingHubDevices = (meeting.GetValue(nameof(MeetingJson.MeetingDevices), StringComparison.OrdinalIgnoreCase) as JArray)?.OfType<JObject>().ToList() ?? new List<JObject>();
            return SearchMeetingByIdResult.FoundAtV4;
        }

        public MeetingJson GetMeetingByLongToken(string token)
        {
            return Meeting(TrySend("GET", "meetings/device-status", token));
        }

        public bool RegisterMeeting(string meetingId, string token)
        {
            return Code(TrySend("POST", $"meetings/{System.Uri.EscapeDataString(meetingId ?? string.Empty)}", token)) == Success;
        }

        public bool DeleteMeeting(string meetingId, string token)
        {
            return Code(TrySend("DELETE", $"meetings/{System.Uri.EscapeDataString(meetingId ?? string.Empty)}", token)) == Success;
        }

        public bool AssignDeviceToMeeting(string meetingId, string token)
        {
            return Code(TrySend("PUT", $"meetings/{System.Uri.EscapeDataString(meetingId ?? string.Empty)}/devices/", token)) == Success;
        }

        public bool DeleteDeviceFromMeeting(string meetingId, string token)
        {
            return Code(TrySend("DELETE", $"meetings/{System.Uri.EscapeDataString(meetingId ?? string.Empty)}/devices/", token)) == Success;
        }

        /// <summary>
        /// token256Sha is the SHA-256 of the user's own token and the nonce, so the user's token never travels.
        /// </summary>
        public bool VerifyModerator(string token, string token256Sha, string email, string nonce)
        {
            return IsTrue(TrySend("GET", $"moderators?{Query(email, nonce, token256Sha)}", token), "isModerator");
        }

        public bool VerifyModeratorLegacy(string authToken, string moderationToken)
        {
            return IsTrue(TrySend("GET", $"moderators/legacy?token={System.Uri.EscapeDataString(moderationToken ?? string.Empty)}", authToken), "isModerator");
        }

        public bool VerifyClient(string token, string token256Sha, string email, string nonce)
        {
            return IsTrue(TrySend("GET", $"valid-clients?{Query(email, nonce, token256Sha)}", token), "isVerifiedClient");
        }

        /// <summary>
        /// The server's code; 0 when the server does not answer.
        /// </summary>
        public int RequestBecomeModerator(string token, List<KeyValuePair> bodyParameters)
        {
            return Code(TrySend("POST", "moderators/requests", token, Body(bodyParameters)));
        }

        public int RequestBecomeModeratorLegacy(string token, string email)
        {
            return Code(TrySend("POST", "moderators/requests/legacy", token, new JObject { ["email"] = email }));
        }

        public bool Logging(string json, string token)
        {
            return Code(TrySend("POST", "logs", token, JObject.Parse(json))) == Success;
        }

        public bool Telemetry(string json, string token)
        {
            return Code(TrySend("POST", "telemetry", token, JObject.Parse(json))) == Success;
        }

        private AutoPairResult AutoPair(string route, JObject body, out string longToken)
        {
            longToken = null;
            var response = TrySend("PUT", route, null, body);
            switch (Code(response))
            {
                case Success:
                    longToken = (response.GetValue("data", StringComparison.OrdinalIgnoreCase) as JObject)?.GetValue("longToken", StringComparison.OrdinalIgnoreCase)?.Value<string>();
                    return string.IsNullOrEmpty(longToken) ? AutoPairResult.PairingFailed : AutoPairResult.Success;
                case 0:
                case 500:
                    return AutoPairResult.ServerError;
                case 1:
                case 109:
                case 126:
                    // Missing parameter, invalid FQDN, invalid machine name.
                    return AutoPairResult.InternalError;
                default:
                    return AutoPairResult.PairingFailed;
            }
        }

        /// <summary>
        /// data.tokenStatus: Active (paired; a short code's answer carries the long token too), Inactive (the code
        /// is not entered yet), Disabled (the administrator disabled the hub).
        /// </summary>
        private static GetTokenPairingStatusResult TokenStatus(JObject response, out string longToken)
        {
            longToken = null;
            if (response == null)
            {
                return GetTokenPairingStatusResult.NoResponse;
            }

            switch (Code(response))
            {
                case Success:
                    var data = response.GetValue("data", StringComparison.OrdinalIgnoreCase) as JObject;
                    longToken = data?.GetValue("longToken", StringComparison.OrdinalIgnoreCase)?.Value<string>();
                    switch (data?.GetValue("tokenStatus", StringComparison.OrdinalIgnoreCase)?.Value<string>())
                    {
                        case "Active":
                            return GetTokenPairingStatusResult.Successful;
                        case "Inactive":
                            return GetTokenPairingStatusResult.HubWaitingForCode;
                        case "Disabled":
                            return GetTokenPairingStatusResult.HubRevoked;
                        default:
                            return GetTokenPairingStatusResult.UnknownError;
                    }
                case 2:
                    // The organization is not known: the hub launcher's name for a hub the server cannot validate.
                    return GetTokenPairingStatusResult.HubValidationFailed;
                case 110:
                case 806:
                    // Invalid short code, long token that does not exist.
                    return GetTokenPairingStatusResult.InvalidToken;
                case 1807:
                    return GetTokenPairingStatusResult.ExceededSeatLimit;
                case 1809:
                    return GetTokenPairingStatusResult.LicenseExpired;
                case 500:
                    return GetTokenPairingStatusResult.ServiceNotAvailable;
                default:
                    return GetTokenPairingStatusResult.UnknownError;
            }
        }

        private List<ManifestJson> Manifests(JObject response)
        {
            return Code(response) == Success ? response.GetValue("data", StringComparison.OrdinalIgnoreCase).ToObject<List<ManifestJson>>(Serializer) : null;
        }

        private MeetingJson Meeting(JObject response)
        {
            var meeting = Code(response) == Success ? response.GetValue("data", StringComparison.OrdinalIgnoreCase) as JObject : null;
            // The server gives the meeting's time in epoch milliseconds.
            if (meeting?.GetValue(nameof(MeetingJson.Timestamp), StringComparison.OrdinalIgnoreCase) is JValue time && time.Type == JTokenType.Integer)
            {
                time.Replace(DateTimeOffset.FromUnixTimeMilliseconds(time.Value<long>()).UtcDateTime);
            }

            return meeting?.ToObject<MeetingJson>(Serializer);
        }

        private static bool IsTrue(JObject response, string name)
        {
            return Code(response) == Success && ((response.GetValue("data", StringComparison.OrdinalIgnoreCase) as JObject)?.GetValue(name, StringComparison.OrdinalIgnoreCase)?.Value<bool>() ?? false);
        }

        private static string Query(string email, string nonce, string token256Sha)
        {
            return $"email={System.Uri.EscapeDataString(email ?? string.Empty)}&nonce={System.Uri.EscapeDataString(nonce ?? string.Empty)}&token={System.Uri.EscapeDataString(token256Sha ?? string.Empty)}";
        }

        private static JObject Body(IEnumerable<KeyValuePair> parameters)
        {
            var body = new JObject();
            foreach (var parameter in parameters ?? Enumerable.Empty<KeyValuePair>())
            {
                body[parameter.Key] = parameter.Value;
            }

            return body;
        }

        private static int Code(JObject response)
        {
            return response?.GetValue("code", StringComparison.OrdinalIgnoreCase)?.Value<int>() ?? 0;
        }

        private static string Message(JObject response)
        {
            var data = response.GetValue("data", StringComparison.OrdinalIgnoreCase);
            return Code(response) == Success ? "Success" : (data as JObject)?.GetValue("message", StringComparison.OrdinalIgnoreCase)?.Value<string>();
        }

        /// <summary>
        /// Like Send, but a failure is logged and gives null.
        /// </summary>
        private JObject TrySend(string method, string route, string token, JObject body = null)
        {
            try
            {
                return Send(method, route, token, body);
            }
            catch (Exception exception)
            {
                _loggingManager.LogException(GetType().Name, $"At {method} {route}", exception);
                return null;
            }
        }

        private JObject Send(string method, string route, string token, JObject body = null)
        {
            var request = _httpWebRequestWrapperProvider.CreateHttpWebRequestWrapper(new System.Uri($"{RangerUrl}/{OrganizationId}/{route}"));
            request.Method = method;
            request.Accept = "application/json";
            if (token != null)
            {
                request.Headers["token"] = token;
            }

            if (body == null && method != "GET")
            {
                request.ContentLength = 0;
            }
            else if (body != null)
            {
                var bytes = Encoding.UTF8.GetBytes(body.ToString(Formatting.None));
                request.ContentType = "application/json";
                request.ContentLength = bytes.Length;
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            }

            try
            {
                using (var response = request.GetResponse())
                {
                    return Read(response.GetResponseStream(), HttpStatusCode.OK);
                }
            }
            catch (WebException exception) when (exception.Response is HttpWebResponse response)
            {
                using (response)
                {
                    return Read(response.GetResponseStream(), response.StatusCode);
                }
            }
        }

        /// <summary>
        /// An answer that is not the server's {code, success, data} (a route that does not exist, a proxy's page)
        /// gets the HTTP status as its code. The message of an error stands in data.message.
        /// </summary>
        private JObject Read(Stream stream, HttpStatusCode status)
        {
            string text;
            using (var reader = _streamReaderWrapperProvider.CreateStreamReaderWrapper(stream, Encoding.UTF8))
            {
                text = reader.ReadToEnd();
            }

            JObject json = null;
            try
            {
                json = JObject.Parse(text);
            }
            catch (JsonReaderException)
            {
            }

            if (json?.GetValue("code", StringComparison.OrdinalIgnoreCase) == null)
            {
                json = new JObject { ["code"] = (int)status, ["success"] = false, ["data"] = text };
            }

            var data = json.GetValue("data", StringComparison.OrdinalIgnoreCase);
            if (Code(json) != Success && data?.Type == JTokenType.String)
            {
                data.Replace(new JObject { ["message"] = data });
            }

            return json;
        }
    }
}
