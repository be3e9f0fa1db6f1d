/*
 * Hosts a test user control, built from its XAML and fixed at 300 by 300 units.
 */
namespace Intel.Alrovel.UiControls.Hub.Display.Testing
{
    using System.Windows.Controls;
    public partial class PluginContainer : UserControl
    {
        public PluginContainer()
        {
            InitializeComponent();
            Height = 300;
            Width = 300;           
        }
    }
}
