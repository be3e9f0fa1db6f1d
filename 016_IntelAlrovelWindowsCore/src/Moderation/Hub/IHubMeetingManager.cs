using Intel.Alrovel.Windows.Core.Connection.Ranger;
using Intel.Alrovel.Windows.Core.Meeting;
using System;

namespace Intel.Alrovel.Windows.Core.Moderation.Hub
{
    /// <summary>
    /// Interface for meeting manager
    /// </summary>
    public interface IHubMeetingManager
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
        /// End the current meeting.
        /// </summary>
        /// <returns>True if successful, otherwise false</returns>
        bool EndMeeting();

        /// <summary>
        /// Get the assigned meeting id on the SE ID meeting.
        /// </summary>
        /// <returns>meeting id</returns>
        string GetMeetingAssigned();

        /// <summary>
        /// Handles the end of the session, and its signature lets it subscribe directly to an
        /// EventHandler event.
        /// </summary>
        void OnEndSession(object sender, EventArgs e);
    }
}
