using System;

namespace Intel.Alrovel.Windows.Core.PeerToPeer.Module.RemoteViewModule.Constants
{
    public static class RemoteViewMessageConstants
    {
        /// <summary>
        /// The remote view module's id, the one the client's feature module manager knows it by.
        /// </summary>
        public static readonly Guid RemoteViewModuleId = new Guid("964767AA-99E7-42ff-BD0B-B2A030EB5658");
    }
}
