/*
 * Declares read-only access to an identity's IdSid string.
 */
namespace Intel.Alrovel.Utilities.Wrappers
{
    public interface IWindowsIdentityWrapper
    {
        string IdSid { get; }
    }
}
