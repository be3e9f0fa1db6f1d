/*
 * Client session that adds the local user's info and an event raised when that info updates.
 */
using System;
using Intel.Alrovel.Common.Core;

namespace Intel.Alrovel.Common.Context.Client
{
    public interface IClientSessionContext : ISessionContext
    {
        UserInfo MyUserInfo { get; }

        event EventHandler<UserInfo> MyUserInfoUpdated;
    }
}
