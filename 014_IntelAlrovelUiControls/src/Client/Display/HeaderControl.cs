/*
 * Shows the current user's name and avatar in a header, and forwards a settings click to
 * subscribers of ShowSettings. User updates are queued on the control's dispatcher, so callers on
 * other threads can use them. The avatar comes from BytesHelper, which is given the stored avatar
 * bytes and the initials string from GetNameIcon.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Intel.Alrovel.Common.Utils;

namespace Intel.Alrovel.UiControls.Client.Display
{
    /// <summary>
    ///     HeaderControl component
    /// </summary>
    public partial class HeaderControl
    {
        public HeaderControl()
        {
            InitializeComponent();
        }

        public event EventHandler ShowSettings;

        public void OnUserChanged(SettingsInfo settingsInfo)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                SetUserInformation(settingsInfo);
            }));
        }

        public void SetUserInformation(SettingsInfo settingsInfo)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                UserNameTextBox.Text = settingsInfo.UserName;
                ImgAvatar.Source = BytesHelper.BytesToAvatar(settingsInfo.UserAvatar,
                    GetNameIcon(settingsInfo.UserName, settingsInfo.Initials));
            }));
        }

        private void OpenSettings(object sender, RoutedEventArgs e)
        {
            ShowSettings?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Non-blank initials win, and a blank name gives "?". Otherwise it takes the first letter
        /// of up to two space-separated words and upper-cases them, so "ada king lovelace" gives
        /// "AK".
        /// </summary>
        private string GetNameIcon(string participantName, string initials)
        {
            if (!string.IsNullOrWhiteSpace(initials))
                return initials;

            if (string.IsNullOrWhiteSpace(participantName))
                return "?";

            var sb = new StringBuilder();
            var words = participantName.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var word in words)
            {
                sb.Append(word[0].ToString());
                if (sb.Length == 2)
                    break;
            }

            return sb.ToString().ToUpper();
        }
    }
}
