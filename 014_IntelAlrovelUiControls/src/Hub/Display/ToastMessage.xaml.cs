using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Timers;

namespace Intel.Alrovel.UiControls.Hub.Display
{
    public partial class ToastMessage
    {
        public ToastMessage()
        {
            InitializeComponent();
        }

        public BitmapImage ToastImage
        {
            set { this.ToastMessageImage.Source = value; }
        }
        public string ToastText
        {
            set { this.ToastMessageTextBlock.Text = value; }
        }
    }
}
