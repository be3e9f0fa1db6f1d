/*
 * Describes a client display view allocation: the view type, owning module, friendly name and a
 * Guid tag. ToString starts with a line break and prints the name, view type and owner, leaving
 * out Tag.
 */
using System;
using Intel.Alrovel.Common.Module.Common;

namespace Intel.Alrovel.Common.Display.Client
{
    public class ClientAllocationInfo : MarshalByRefObjectBase
    {
        public ClientDisplayViewType ViewType { get; set; }
        public Guid ModuleOwnerId { get; set; }
        public String FriendlyName { get; set; }
        public Guid Tag { get; set; }

        public override String ToString()
        {
            return Environment.NewLine +
             "FriendlyName: " + FriendlyName +
            String.Format("{0}ViewType: {1}", Environment.NewLine, ViewType) +
            String.Format("{0}ModuleOwnerId: {1}", Environment.NewLine, ModuleOwnerId);
        }
    }
}
