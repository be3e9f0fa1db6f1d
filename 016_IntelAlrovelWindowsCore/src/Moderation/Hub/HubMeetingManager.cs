using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Utilities.Helper;
using Intel.Alrovel.Windows.Core.Context.Hub;
using System;

namespace Intel.Alrovel.Windows.Core.Moderation.Hub
{
    /// <summary>
    /// Links this hub device to cloud meetings, using the device token decrypted from the org's
    /// PairingToken registry value on every call.
    /// </summary>
    public class HubMeetingManager : IHubMeetingManager
    {
        private readonly Connection.Ranger.IRangerService _rangerService;
        private readonly ILoggingManager _loggingManager;



        public HubMeetingManager(Connection.Ranger.IRangerService rangerService, ILoggingManager loggingManager)
        {
            _rangerService = rangerService;
            _loggingManager = loggingManager ?? throw new ArgumentNullException(nameof(loggingManager));
        }

        /// <summary>
        /// Returns true only when the device was not already in a meeting and either joined an
        /// existing meeting that had no devices or registered a new one and joined it. All other
        /// cases return false.
        /// </summary>
        public bool StartMeeting(string meetingId)
        {
            try
            {
                var pairingToken = Registry.RegistryHelper.GetRegistry($"SOFTWARE\\Intel\\Intel Alrovel\\Hub\\{HubCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.OrgId}", "PairingToken", Intel.Alrovel.Utilities.Helper.RegistryKeyType.PersistentRegistry) as string;
                var alrovelDeviceToken = Utils.DpapiHelper.Decrypt(pairingToken, _loggingManager);
                // The device must not already be assigned to any meeting. A null meetingId skips
                // all work.
                if (meetingId != null && _rangerService.GetMeetingByLongToken(alrovelDeviceToken) == null)
                {
                    Meeting.MeetingJson meetingJson = _rangerService.GetMeetingById(meetingId, alrovelDeviceToken);
                    if (meetingJson != null)
                    {
                        if (meetingJson.MeetingDevices != null)
                        {
                            // An existing meeting that already has any device is not joined.
                            if (meetingJson.MeetingDevices.Count > 0)
                                return false;
                            return _rangerService.AssignDeviceToMeeting(meetingId, alrovelDeviceToken);
                        }
                    }
                    else
                    {
                        // An unknown meeting id is registered first, and only then is the device
                        // assigned.
                        if (_rangerService.RegisterMeeting(meetingId, alrovelDeviceToken))
                        {
                            return _rangerService.AssignDeviceToMeeting(meetingId, alrovelDeviceToken);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _loggingManager.LogException(GetType().Name, $"At StartMeeting, meetingId: {meetingId}", e);
            }
            return false;
        }

        /// <summary>
        /// Removes this device from its current meeting and then deletes that meeting. If removal
        /// fails, the meeting is kept.
        /// </summary>
        public bool EndMeeting()
        {
            try
            {
                var pairingToken = Registry.RegistryHelper.GetRegistry($"SOFTWARE\\Intel\\Intel Alrovel\\Hub\\{HubCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.OrgId}", "PairingToken", Intel.Alrovel.Utilities.Helper.RegistryKeyType.PersistentRegistry) as string;
                var alrovelDeviceToken = Utils.DpapiHelper.Decrypt(pairingToken, _loggingManager);
                Meeting.MeetingJson meetingJson = _rangerService.GetMeetingByLongToken(alrovelDeviceToken);
                if (meetingJson != null)
                {
                    if (_rangerService.DeleteDeviceFromMeeting(meetingJson.MeetingId, alrovelDeviceToken))
                    {
                        return _rangerService.DeleteMeeting(meetingJson.MeetingId, alrovelDeviceToken);
                    }
                }
            }
            catch (Exception e)
            {
                _loggingManager.LogException(GetType().Name, "At EndMeeting", e);
            }
            return false;
        }

        /// <summary>
        /// Null both when no meeting is assigned and when the lookup throws.
        /// </summary>
        public string GetMeetingAssigned()
        {
            try
            {
                var pairingToken = Registry.RegistryHelper.GetRegistry($"SOFTWARE\\Intel\\Intel Alrovel\\Hub\\{HubCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.OrgId}", "PairingToken", Intel.Alrovel.Utilities.Helper.RegistryKeyType.PersistentRegistry) as string;
                var alrovelDeviceToken = Utils.DpapiHelper.Decrypt(pairingToken, _loggingManager);
                Meeting.MeetingJson meetingJson = _rangerService.GetMeetingByLongToken(alrovelDeviceToken);
                return meetingJson?.MeetingId;
            }
            catch (Exception e)
            {
                _loggingManager.LogException(GetType().Name, $"At GetMeetingAssigned", e);
                return null;
            }
        }

        public Meeting.MeetingJson GetMeeting(string meetingId)
        {
            try
            {
                var pairingToken = Registry.RegistryHelper.GetRegistry($"SOFTWARE\\Intel\\Intel Alrovel\\Hub\\{HubCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionInfo.OrgId}", "PairingToken", Intel.Alrovel.Utilities.Helper.RegistryKeyType.PersistentRegistry) as string;
                var alrovelDeviceToken = Utils.DpapiHelper.Decrypt(pairingToken, _loggingManager);
                Meeting.MeetingJson meetingJson = _rangerService.GetMeetingById(meetingId, alrovelDeviceToken);
                return meetingJson;
            }
            catch (Exception e)
            {
                _loggingManager.LogException(GetType().Name, $"At GetMeeting, meetingId: {meetingId}", e);
                return null;
            }
        }

        /// <summary>
        /// Ending the session ends the cloud meeting too, and its result is discarded.
        /// </summary>
        public void OnEndSession(object sender, EventArgs e)
        {
            EndMeeting();
        }
    }
}
