/*
 * Code-behind for a user control that only loads its markup.
 */
namespace Intel.Alrovel.UiControls.Hub.Display
{
    using System.Windows.Controls;

    public partial class LockView : UserControl
    {
        public LockView()
        {
            InitializeComponent();
        }
    }
}
