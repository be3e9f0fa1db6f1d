/*
 * Shows network health as four indicator shapes (Good, Ok, Poor, BaseIndicator), painted with
 * brushes that the constructor looks up from resources. Each Status method repaints all four
 * shapes for one health level. When Container exists, it also sets that element's automation name
 * to a localized health message. The brushes are static, so every instance paints with whatever
 * the most recently constructed instance found.
 */
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media;
using Intel.Alrovel.UiControls.Lang;

namespace Intel.Alrovel.UiControls.Client.Connection
{
    /// <summary>
    /// Interaction logic for NetworkIcon.xaml
    /// </summary>
    public partial class NetworkIcon
    {
        /// <summary>
        /// Static and shared by all instances: each constructor overwrites these four fields.
        /// </summary>
        private static SolidColorBrush _networkInactive;
        private static SolidColorBrush _networkActive;
        private static SolidColorBrush _networkActiveMedium;
        private static SolidColorBrush _networkActiveLow;

        public NetworkIcon()
        {
            InitializeComponent();
            // FindResource throws if the key is missing, and the "as" cast gives null if the
            // resource is not a SolidColorBrush.
            _networkInactive = this.FindResource("NetworkIndicatorNotActive") as SolidColorBrush;
            _networkActive = this.FindResource("NetworkIndicatorActive") as SolidColorBrush;
            _networkActiveMedium = this.FindResource("NetworkIndicatorActiveMedium") as SolidColorBrush;
            _networkActiveLow = this.FindResource("NetworkIndicatorActiveLow") as SolidColorBrush;

        }
        /// <summary>
        /// Poor lights only the base shape, in the low colour, and turns the other three off.
        /// </summary>
        public void StatusPoor()
        {
            Good.Fill = _networkInactive;
            Ok.Fill = _networkInactive;
            Poor.Fill = _networkInactive;
            BaseIndicator.Fill = _networkActiveLow;

            // The fills above change even when Container is null; only the automation name is
            // skipped.
            if (Container != null)
            {
                AutomationProperties.SetName(Container, StringResources.U4_NetworkStatusIndicator_NetworkHealthIsPoor);
            }
        }

        /// <summary>
        /// Ok lights the base, Poor and Ok shapes in the medium colour and leaves Good off.
        /// </summary>
        public void StatusOk()
        {
            Good.Fill = _networkInactive;
            Ok.Fill = _networkActiveMedium;
            Poor.Fill = _networkActiveMedium;
            BaseIndicator.Fill = _networkActiveMedium;

            if (Container != null)
            {
                AutomationProperties.SetName(Container, StringResources.U4_NetworkStatusIndicator_NetworkHealthIsOk);
            }
        }

        /// <summary>
        /// Good lights all four shapes in the full active colour.
        /// </summary>
        public void StatusGood()
        {
            Good.Fill = _networkActive;
            Ok.Fill = _networkActive;
            Poor.Fill = _networkActive;
            BaseIndicator.Fill = _networkActive;

            if (Container != null)
            {
                AutomationProperties.SetName(Container, StringResources.U4_NetworkStatusIndicator_NetworkHealthIsGood);
            }
        }
    }
}
