/*
 * Holds the outcome of a role request as a success flag plus a status code.
 */
namespace Intel.Alrovel.Windows.Core.ModeratedMeetings
{
    public class RoleResult
    {
        public bool Success { get; set; }
        public RoleResultStatus Status { get; set; }
    }

    public enum RoleResultStatus
    {
        /// <summary>
        /// First member, so Status reads None until it is assigned.
        /// </summary>
        None,
        Success,
        NotAuthorized,
        UnknownRoleId,
        UnknownUserId,
        RequestPerDayReached
    }
}
