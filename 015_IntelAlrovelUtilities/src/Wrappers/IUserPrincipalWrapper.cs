/*
 * Declares read-only access to a user's display name and email address.
 */
namespace Intel.Alrovel.Utilities.Wrappers
{
    public interface IUserPrincipalWrapper
    {
        string DisplayName { get; }
        string EmailAddress { get; }
    }
}
