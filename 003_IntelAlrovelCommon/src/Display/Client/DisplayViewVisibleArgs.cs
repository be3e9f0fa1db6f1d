/*
 * Serializable payload naming a display view by its id and client view type.
 */
using System;

namespace Intel.Alrovel.Common.Display.Client
{
    [Serializable]
    public class DisplayViewVisibleArgs
    {
        public Guid DisplayViewId { get; set; }
        public ClientDisplayViewType DisplayViewType { get; set; }
    }
}
