/*
 * Hosts content in a fixed 300 by 300 size, set after InitializeComponent so it overrides any size
 * from the markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Intel.Alrovel.UiControls.Hub.Display.Testing
{
    /// <summary>
    /// Interaction logic for PluginContainer.xaml
    /// </summary>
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
