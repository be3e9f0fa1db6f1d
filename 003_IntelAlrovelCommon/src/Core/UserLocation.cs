/*
 * Five location values, 0 to 4: Unknown, then in room and remote, each with a guest variant.
 */
using System;

namespace Intel.Alrovel.Common.Core
{
    [Serializable]
    public enum UserLocation
    {
        Unknown,
        InRoom,
        InRoomGuest,
        Remote,
        RemoteGuest
    }
}
