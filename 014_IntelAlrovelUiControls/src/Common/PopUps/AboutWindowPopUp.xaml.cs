using System.Windows;
using System.Windows.Input;
using Intel.Alrovel.UiControls.Lang;

namespace Intel.Alrovel.UiControls.Common.PopUps
{
    /// <summary>
    /// The About window of the client settings. Settings keeps one instance and shows it again, so OK only hides it.
    /// </summary>
    public partial class AboutWindowPopUp
    {
        private string _version;

        public AboutWindowPopUp()
        {
            InitializeComponent();
            TbTitle.Text = StringResources.U4_Settings_About;
        }

        public string Version
        {
            get { return _version; }
            set
            {
                _version = value;
                TbVersion.Text = StringResources.U4_About_Version + " " + value;
            }
        }

        private void BtnOk_OnClick(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        private void Windows_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
