using Intel.Alrovel.Windows.Core.Connection.Ranger;
using Intel.Alrovel.Windows.Core.Meeting;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Intel.Alrovel.Windows.Core.Moderation.Client
{
    /// <summary>
    /// Interface for the client meeting manager
    /// </summary>
    public interface IClientMeetingManager
    {
        /// <summary>
        /// Start meeting on the hub.
        /// </summary>
        /// <param name="meetingId">meeting identifier</param>
        /// <returns>True if successful, otherwise false</returns>
        bool StartMeeting(string meetingId);

        /// <summary>
        /// Get the information about a meeting using its ID
        /// </summary>
        /// <param name="meetingId">the meeting id</param>
        /// <returns>the meeting found, null if not found/error occurred</returns>
        MeetingJson GetMeeting(string meetingId);

        /// <summary>
        /// Get the assigned meeting id on the SE ID meeting.
        /// </summary>
        /// <returns>meeting id</returns>
        string GetMeetingAssigned();

        /// <summary>
        /// End the current meeting.
        /// </summary>
        /// <returns>True if successful, otherwise false</returns>
        bool EndMeeting();

        /// <summary>
        /// Searches for a meeting by its identifier. The matching hub device entries come back
        /// through the out list as raw JSON objects, and the returned status tells the caller
        /// whether anything was found.
        /// </summary>
        SearchMeetingByIdResult SearchMeetingById(string meetingId, out List<JObject> meetingHubDivice);
    }
}
