/*
 * Extends the core and common client session contracts with local user updates and a
 * lost-connection handler.
 */
using Intel.Alrovel.Common.Core;

namespace Intel.Alrovel.Windows.Core.Context.Client
{
    public interface IClientCoreSessionContext : ICoreSessionContext, Common.Context.Client.IClientSessionContext
    {
        void UpdateMyUserInfo(UserInfo newMyUserInfo);
        void OnConnectionLost(object sender, UserInfo userInfo);
    }
}
