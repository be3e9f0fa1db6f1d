/*
 * Collects an email address for a moderation request, pre-filled from the signed-in Windows user's
 * domain account. Submit is enabled only while the text parses as a mail address. Submit raises
 * RequestAccepted with the text, and Cancel raises RequestCancel.
 */
using System;
using System.DirectoryServices.AccountManagement;
using System.Net.Mail;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;

namespace Intel.Alrovel.UiControls.Client.Display
{
    /// <summary>
    /// Interaction logic for ModerationLegacy.xaml
    /// </summary>
    public partial class ModerationLegacy : UserControl
    {
        public event EventHandler<string> RequestAccepted;
        public event EventHandler RequestCancel;
        public bool SubmitWasClicked { get; set; }

        public ModerationLegacy()
        {
            InitializeComponent();
            LoadEmailFromCurrentWindowsUser();
        }

        private void LoadEmailFromCurrentWindowsUser()
        {
            try
            {
                // Looks up the current Windows account in the domain. Any failure, such as having
                // no reachable domain, is caught below and leaves the box empty.
                string email = UserPrincipal.FindByIdentity(new PrincipalContext(ContextType.Domain), WindowsIdentity.GetCurrent().Name)?.EmailAddress;
                if (email != null)
                {
                    TxtEMail.Text = email;
                }
            }
            catch (Exception)

            {
                //ignored
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            RequestCancel?.Invoke(this, null);
        }

        private void BtnSubmit_Click(object sender, RoutedEventArgs e)
        {
            // The event is raised before SubmitWasClicked is set, so handlers still see false.
            RequestAccepted?.Invoke(this, TxtEMail.Text);
            SubmitWasClicked = true;
        }
		
        private void TxtEMail_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // The MailAddress constructor throws on malformed input. Its result is discarded,
                // and only whether it throws decides if Submit is enabled.
                MailAddress m = new MailAddress(TxtEMail.Text);
                BtnSubmit.IsEnabled = true;
            }
            catch (Exception)
            {
                BtnSubmit.IsEnabled = false;
            }
            
        }
    }
}
