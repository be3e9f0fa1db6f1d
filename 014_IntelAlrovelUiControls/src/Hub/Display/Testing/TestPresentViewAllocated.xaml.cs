/*
 * The code only loads the control's markup and adds no state, events or behaviour of its own.
 */
using System.Windows.Controls;

namespace Intel.Alrovel.UiControls.Hub.Display.Testing
{
    /// <summary>
    /// Interaction logic for TestPresentViewAllocated.xaml
    /// </summary>
    public partial class TestPresentViewAllocated : UserControl
    {
        public TestPresentViewAllocated()
        {
            InitializeComponent();
        }
    }
}
