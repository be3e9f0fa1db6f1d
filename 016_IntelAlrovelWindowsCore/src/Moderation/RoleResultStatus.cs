/*
 * Role request outcomes; None is zero and thus the default.
 */
namespace Intel.Alrovel.Windows.Core.Moderation
{
    public enum RoleResultStatus
    {
        None,
        Success,
        NotAuthorized,
        UnknownRoleId,
        UnknownUserId,
        RequestPerDayReached
    }
}
