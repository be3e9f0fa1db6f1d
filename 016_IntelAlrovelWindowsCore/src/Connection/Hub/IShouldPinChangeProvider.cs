/*
 * Lets callers ask whether the current pin should be renewed.
 */
namespace Intel.Alrovel.Windows.Core.Connection.Hub
{
    public interface IShouldPinChangeProvider
    {
        bool ShouldRenewCurrentPin();
    }
}
