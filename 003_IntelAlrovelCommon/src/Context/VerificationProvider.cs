/*
 * Identity verification kinds: none, e-mail or Active Directory, with values 0, 1 and 2.
 */
namespace Intel.Alrovel.Common.Context
{
    public enum VerificationProvider
    {
        None,
        Email,
        ActiveDirectory
    }
}
