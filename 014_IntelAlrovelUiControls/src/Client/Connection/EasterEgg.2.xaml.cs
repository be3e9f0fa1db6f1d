/*
 * A window whose code-behind does nothing beyond loading its XAML-defined content.
 */
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;

namespace Intel.Alrovel.UiControls.Client.Connection
{
    /// <summary>
    /// Interaction logic for EasterEgg.xaml
    /// </summary>
    public partial class EasterEgg : Window
    {
        public EasterEgg()
        {
            InitializeComponent();
        }
    }
}
