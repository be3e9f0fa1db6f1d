/*
 * Draws a signal-strength indicator made of three bars and a base element, coloured from four
 * brushes to show poor, ok or good network health, and gives screen readers a matching name. The
 * brushes are looked up in the constructor. Because they are static, each new instance reassigns
 * them for every instance.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media;
using Intel.Alrovel.UiControls.Lang;

namespace Intel.Alrovel.UiControls.Client.Connection
{
    /// <summary>
    /// Interaction logic for NetworkIcon.xaml
    /// </summary>
    public partial class NetworkIcon : UserControl
    {
        /// <summary>
        /// These are shared by all instances and overwritten by every constructor. Each is null
        /// when the resource that is found is not a SolidColorBrush.
        /// </summary>
        private static SolidColorBrush _networkInactive;
        private static SolidColorBrush _networkActive;
        private static SolidColorBrush _networkActiveMedium;
        private static SolidColorBrush _networkActiveLow;




        public NetworkIcon()
        {
            InitializeComponent();
            _networkInactive = FindResource("NetworkIndicatorNotActive") as SolidColorBrush;
            _networkActive = FindResource("NetworkIndicatorActive") as SolidColorBrush;
            _networkActiveMedium = FindResource("NetworkIndicatorActiveMedium") as SolidColorBrush;
            _networkActiveLow = FindResource("NetworkIndicatorActiveLow") as SolidColorBrush;
        }

        public void StatusPoor()
        {
            Good.Fill = _networkInactive;
            Ok.Fill = _networkInactive;
            Poor.Fill = _networkInactive;
            // Poor lights only the base, in the low colour, and leaves all three bars dimmed.
            BaseIndicator.Fill = _networkActiveLow;

            if (Container != null)
            {
                AutomationProperties.SetName(Container, StringResources.U4_NetworkStatusIndicator_NetworkHealthIsPoor);
            }

        }

        public void StatusOk()
        {
            Good.Fill = _networkInactive;
            // Ok lights the base, Poor and Ok bars in the medium colour and leaves Good dimmed.
            Ok.Fill = _networkActiveMedium;
            Poor.Fill = _networkActiveMedium;
            BaseIndicator.Fill = _networkActiveMedium;

            if (Container != null)
            {
                AutomationProperties.SetName(Container, StringResources.U4_NetworkStatusIndicator_NetworkHealthIsOk);
            }
        }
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
