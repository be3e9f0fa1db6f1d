using System.Windows.Controls;

namespace Intel.Alrovel.UiControls.Hub.Display
{
    public partial class LockView
    {
        public LockView()
        {
            InitializeComponent();
        }
    }
}
