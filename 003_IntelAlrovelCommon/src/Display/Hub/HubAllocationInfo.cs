/*
 * Describes a hub display allocation: the user and hub involved, the physical display, a take-over
 * token, the view type, owning module, name, an untyped tag, an id and a reuse flag.
 */
using System;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Module.Common;

namespace Intel.Alrovel.Common.Display.Hub
{
    [Serializable]
    public class HubAllocationInfo : MarshalByRefObjectBase
    {
        public UserInfo UserInfo { get; set; }
        public HubInfo HubInfo { get; set; }
        public PhysicalDisplay PhysicalDisplay { get; set; }
        public Guid TakeOverToken { get; set; }
        public HubDisplayViewType ViewType { get; set; }
        public Guid ModuleOwnerId { get; set; }
        public string FriendlyName { get; set; }
        public Object Tag { get; set; }
        public Guid Id { get; set; }
        public bool ReuseControl { get; set; }

        /// <summary>
        /// Prints only FriendlyName, ViewType, ModuleOwnerId and PhysicalDisplay, which uses its
        /// own ToString and prints as empty text when null. The user, hub, token, tag and id are
        /// left out.
        /// </summary>
        public override string ToString()
        {
            var printedString = "HubAllocationInfo:" + Environment.NewLine;

            printedString += "FriendlyName: " + FriendlyName +
                             string.Format("{0}{1}: {2}", Environment.NewLine, "ViewType", ViewType) +
                             string.Format("{0}{1}: {2}", Environment.NewLine, "ModuleOwnerId", ModuleOwnerId) +
                             string.Format("{0}{1}: {2}", Environment.NewLine, "PhysicalDisplay", this.PhysicalDisplay);

            return printedString;
        }

    }
}
