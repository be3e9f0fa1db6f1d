/*
 * A draggable message window with a subject line and a message body that closes on OK.
 * Accessibility tools see it through a peer built from the message text block.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Input;
using Intel.Alrovel.UiControls.Lang;

namespace Intel.Alrovel.UiControls.Hub.VproAndPlatformCheck
{
    /// <summary>
    /// Interaction logic for MessagesPopUp.xaml
    /// </summary>
    public partial class MessagesPopUp
    {
        public MessagesPopUp(string messages)
        {
            InitializeComponent();
            TbMessage.Text = messages;
            // The one-argument form leaves the subject empty.
            TbSubject.Text = null;
        }

        public MessagesPopUp(string subject, string messages)
        {
            InitializeComponent();
            TbSubject.Text = subject;
            TbMessage.Text = messages;
        }

        private void BtnOk_OnClick(object sender, RoutedEventArgs e)
        {
            // Closes only while the window is active.
            if (IsActive) Close();
        }

        private void Windows_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // The automation peer is built from the message text block, so UI automation reads the
            // message as this window's content.
            return new TextBlockAutomationPeer(TbMessage);
        }
    }
}
