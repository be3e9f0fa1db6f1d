using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Intel.Alrovel.UiControls.Client.Display
{
    /// <summary>
    /// Interaction logic for HtmlIcon.xaml
    /// </summary>
    public partial class HtmlIcon
    {
        /// <summary>
        /// A public delegate field, not an event; it has no null check, so clicking before a
        /// handler is assigned throws.
        /// </summary>
        public System.EventHandler SendClick;

        public HtmlIcon()
        {
            InitializeComponent();
        }

        private void HtmlButton_OnClick(object sender, RoutedEventArgs e)
        {
            SendClick.Invoke(this, System.EventArgs.Empty);
        }

        /// <summary>
        ///     Function to set an icon to the HTML Plugin
        /// </summary>
        public void SetIcon(byte[] imageData)
        {
            // A null image leaves the current icon unchanged.
            if (imageData != null)
            {
                // OnLoad decodes the whole image before the stream is disposed, so the frame stays
                // usable afterwards.
                using (System.IO.MemoryStream stream = new MemoryStream(imageData))
                {
                    var bitmapFrame = BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    imgIcon.Source = bitmapFrame;
                }
            }
        }   
           
        public void SetText(string infoName)
        {
            txtInfoName.Text = infoName;
        }

        public System.Guid ModuleId { get; set; }
        /// <summary>Sets the number notification on the icon</summary>
        /// <param name="number">Number to show in the supbar icon</param>
        public void SetNumberNotification (int number) 
        { 
            HtmlNumberCircle.SetNumberNotification(number);
        }
    }
}
