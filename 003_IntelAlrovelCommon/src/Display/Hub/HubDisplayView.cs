/*
 * Hub display view that also carries the WPF Grid that hosts its content.
 */
using Intel.Alrovel.Common.Display;
using System.Windows.Controls;

namespace Intel.Alrovel.Common.Display.Hub
{
    public class HubDisplayView : DisplayView
    {
        public Grid Container { get; set; }
    }
}
