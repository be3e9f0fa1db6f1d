using System;
using System.Collections.Generic;
using System.Linq;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.BL
{
   /// <summary>
   /// Scheduled meetings: a device registers a meeting by its id, joins and leaves it with its token, and finds the
   /// devices of a meeting with their public (connection) properties.
   /// </summary>
   public class ScheduleMeetingServices
   {
      private readonly IDataAccess _dataAccess;

      public ScheduleMeetingServices(IDataAccess dataAccess)
      {
         _dataAccess = dataAccess;
      }

      /// <summary>
      /// The meeting with each of its devices as { DeviceId, DeviceProperties }.
      /// </summary>
      public Meeting GetMeeting(string orgId, string meetingId)
      {
         ValidOrg(orgId);
         var meeting = _dataAccess.GetMeeting(orgId, meetingId);
         if (meeting.MeetingId == null)
            throw new ApiException(ApiError.MeetingDoesntExist);
         meeting.MeetingDevices = _dataAccess.GetDeviceListByMeeting(orgId, meetingId)
            .Select(d => new Dictionary<string, object>
            {
               { "DeviceId", d.DeviceId },
               { "DeviceProperties", _dataAccess.GetDevicePropertiesById(new Device { DeviceId = d.DeviceId }, true) }
            }).ToList();
         return meeting;
      }

      /// <summary>
      /// The meeting that the device is in.
      /// </summary>
      public Meeting GetMeetingByLongToken(string orgId, string token)
      {
         ValidOrg(orgId);
         var meeting = _dataAccess.GetMeetingByLongToken(orgId, token);
         if (meeting.MeetingId == null)
            throw new ApiException(ApiError.MeetingDoesntExist);
         return meeting;
      }

      public bool RegisterMeeting(string orgId, string meetingId)
      {
         ValidOrg(orgId);
         if (string.IsNullOrWhiteSpace(meetingId))
            throw new ApiException(ApiError.InvalidMeeting);
         if (_dataAccess.GetMeeting(orgId, meetingId).MeetingId != null)
            throw new ApiException(ApiError.MeetingAlreadyExists);
         return _dataAccess.AddMeeting(orgId, meetingId);
      }

      public bool DeleteMeeting(string orgId, string meetingId)
      {
         ValidOrg(orgId);
         return _dataAccess.DeleteMeeting(orgId, meetingId);
      }

      public bool AssignDeviceToMeeting(string orgId, string meetingId, string token)
      {
         ValidOrg(orgId);
         if (_dataAccess.GetMeeting(orgId, meetingId).MeetingId == null)
            throw new ApiException(ApiError.MeetingDoesntExist);
         return _dataAccess.AddDeviceToMeeting(orgId, meetingId, token);
      }

      public bool DeleteDeviceFromMeeting(string orgId, string meetingId, string token)
      {
         ValidOrg(orgId);
         return _dataAccess.DeleteDeviceFromMeeting(orgId, meetingId, token);
      }

      /// <summary>
      /// The client URI that joins a meeting of the org; the scheduler adds MEETINGID and SERVERURL.
      /// </summary>
      public string GetMeetingUri(string orgId)
      {
         ValidOrg(orgId);
         return $"intelunite-client:connect?ORGID={orgId}&ORGNAME={Uri.EscapeDataString(_dataAccess.GetOrgDetailsById(orgId).OrgName)}";
      }

      private void ValidOrg(string orgId)
      {
         if (!HelperMethods.ValidateOrgId(_dataAccess, orgId))
            throw new ApiException(ApiError.InvalidOrgID);
      }
   }
}
