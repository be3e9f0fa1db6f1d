/*
 * Identifies a registry hive, current user or local machine; RegistryHelper returns it through an
 * out parameter.
 */
namespace Intel.Alrovel.Windows.Core.Registry
{
    public enum RegistryKeyType
    {
        CurrentUser,
        LocalMachine
    }
}
