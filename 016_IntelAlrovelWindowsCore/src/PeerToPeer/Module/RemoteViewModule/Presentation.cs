using System;
using Intel.Alrovel.Common.Core;

namespace Intel.Alrovel.Windows.Core.PeerToPeer.Module.RemoteViewModule
{
    /// <summary>
    /// One shared screen offered to the remote view: its id, who presents it and its size.
    /// </summary>
    public class Presentation
    {
        public Guid Id { get; set; }

        public UserInfo UserInfo { get; set; }

        public HubInfo HubInfo { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }
    }
}
