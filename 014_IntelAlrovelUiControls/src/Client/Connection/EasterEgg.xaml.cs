/*
 * Declares a window whose constructor only loads its XAML-defined content and holds no logic of
 * its own.
 */
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using Intel.Alrovel.Common.Diagnostics;

namespace Intel.Alrovel.UiControls.Client.Connection
{
    public partial class EasterEgg : Window
    {
        public EasterEgg()
        {
            InitializeComponent();
        }
    }
}
