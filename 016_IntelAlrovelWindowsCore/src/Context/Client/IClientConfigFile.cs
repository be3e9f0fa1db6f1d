/*
 * Resets the client configuration file to defaults, returning a success flag and the restored user
 * info.
 */
using Intel.Alrovel.Common.Core;

namespace Intel.Alrovel.Windows.Core.Context.Client
{
    public interface IClientConfigFile
    {
        bool TryUpdateConfigurationFileToDefaultValues(UserInfo userInfoToRestore, out UserInfo restoredUserInfo);
    }
}
