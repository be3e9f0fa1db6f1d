/*
 * Manages this client's own meeting on the remote service through IRangerService, naming the
 * device by the pairing token held in
 * ClientCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo. StartMeeting registers a meeting
 * when the id is unknown and then assigns the device to it. It refuses when the device already has
 * a meeting or the meeting already has devices. EndMeeting reverses this, detaching the device
 * before deleting the meeting. SearchMeetingById instead reads the pairing token from the registry
 * under the service's OrganizationId and decrypts it, while GetMeeting and GetMeetingAssigned are
 * plain lookups.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Utilities.Helper;
using Intel.Alrovel.Windows.Core.Connection.Ranger;
using Intel.Alrovel.Windows.Core.Context.Client;
using Intel.Alrovel.Windows.Core.Meeting;
using Intel.Alrovel.Windows.Core.Registry;
using Intel.Alrovel.Windows.Core.Utils;

namespace Intel.Alrovel.Windows.Core.Moderation.Client
{
    public class ClientMeetingManager : IClientMeetingManager
    {
        private readonly ILoggingManager _loggingManager;
        private IRangerService RangerService { get; }

        public ClientMeetingManager(IRangerService rangerService, ILoggingManager loggingManager)
        {
            RangerService = rangerService;
            _loggingManager = loggingManager;
        }
     

        /// <summary>
        /// Returns true only when AssignDeviceToMeeting succeeds. Example: id "A" not found, so
        /// RegisterMeeting then assign; found with an empty device list, so assign only; found with
        /// one device, so false. A found meeting whose MeetingDevices is null falls through to
        /// false.
        /// </summary>
        public bool StartMeeting(string meetingId)
        {
            //gets the meeting associated with this endpoint
            bool hasMeetingAssigned = RangerService.GetMeetingByLongToken(ClientCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.PairingToken) != null;

            // A device that already holds a meeting may not start a second one.
            if (meetingId == null || hasMeetingAssigned)
            {
                return false;
            }

            MeetingJson meeting = RangerService.GetMeetingById(meetingId, ClientCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.PairingToken);

            //if there is a meeting obj with our id, and it has a list of devices.
            if (meeting != null)
            {
                if (meeting.MeetingDevices != null)
                {
                    // if a device is already assigned, then return false
                    if (meeting.MeetingDevices.Count > 0) return false;

                    //else, assign our device to the found meeting
                    return RangerService.AssignDeviceToMeeting(meetingId, ClientCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.PairingToken);
                }
            }
            else
            {
                if (RangerService.RegisterMeeting(meetingId, ClientCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.PairingToken))
                {
                    return RangerService.AssignDeviceToMeeting(meetingId, ClientCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.PairingToken);
                }
            }
            return false;
        }

        /// <summary>
        /// The meeting is deleted only after the device was removed from it. If no meeting is
        /// assigned, or either step fails, the result is false.
        /// </summary>
        public bool EndMeeting()
        {
            MeetingJson meeting = RangerService.GetMeetingByLongToken(ClientCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.PairingToken);
            if (meeting != null)
            {
                if (RangerService.DeleteDeviceFromMeeting(meeting.MeetingId, ClientCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.PairingToken))
                {
                    return RangerService.DeleteMeeting(meeting.MeetingId, ClientCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.PairingToken);
                }
            }
            return false;
        }

        public SearchMeetingByIdResult SearchMeetingById(string meetingId, out List<JObject> meetingHubDevice)
        {
            // Set first so the out value is defined when the registry read, the decryption or the
            // search throws; the exception is then logged and SearchMeetingByIdResult.Null
            // returned.
            meetingHubDevice = null;

            try
            {
                // The stored value is encrypted and becomes usable only after DpapiHelper.Decrypt
                // on the next line.
                string ep = RegistryHelper.GetRegistry($@"{@"SOFTWARE\Intel\Intel Alrovel\Client"}\{RangerService.OrganizationId}", "PairingToken", RegistryKeyType.DWord) as string;

                string pairingToken = DpapiHelper.Decrypt(ep, _loggingManager);

                return RangerService.SearchMeetingById(meetingId, pairingToken, out meetingHubDevice);
            }
            catch (Exception exception)
            {
                _loggingManager.LogException(GetType().Name, $"At GetMeetingAssigned, meetingId: {meetingId}", exception);
            }

            return SearchMeetingByIdResult.Null;
        }

        /// <summary>
        /// Retrieves a meeting if it exists in ranger.
        /// </summary>
        /// <param name="meetingId">The meeting id.</param>
        /// <returns>MeetingJson object or null if it doesn't exist</returns>
        public MeetingJson GetMeeting(string meetingId)
        {
            return RangerService.GetMeetingById(meetingId, ClientCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.PairingToken);
        }

        /// <summary>
        /// Gets the meeting assigned to this device
        /// </summary>
        /// <returns>The meeting assigned to the device, or null if no meeting is assigned</returns>
        public string GetMeetingAssigned()
        {
            var pairingToken = ClientCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.PairingToken;

            var result = RangerService.GetMeetingByLongToken(pairingToken);

            return result?.MeetingId;
        }
    }
}
