/*
 * Describes one remote view: its id, the owning user or hub, the user's initials, the owner type
 * and an element number.
 */
using System;

namespace Intel.Alrovel.Common.Core
{
    public class RemoteViewInfo
    {
        public Guid Id { get; set; }

        public UserInfo User { get; set; }

        public HubInfo Hub { get; set; }

        public string UserInitials { get; set; }

        public PresentationOwnerType OwnerType { get; set; }

        public int ElementNum { get; set; }
    }
}
