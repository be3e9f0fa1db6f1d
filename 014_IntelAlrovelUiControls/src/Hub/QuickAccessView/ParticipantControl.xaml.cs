/*
 * Shows one participant as an avatar tile, with an image or initials, a role label and a name, and
 * raises DisconnectUserEvent carrying that participant when the disconnect button is clicked.
 * SetUpParticipant builds the UI from a UserInfo and can be called again to refresh it. If there
 * is no avatar image, or decoding fails, it falls back to initials through UpdateAvatarToGeneric
 * and GetNameIcon.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Intel.Alrovel.Common.Core;
using Application = System.Windows.Application;
using System.Windows.Input;
using Cursors = System.Windows.Input.Cursors;
using Intel.Alrovel.UiControls.Lang;
using IoPath = System.IO.Path;

namespace Intel.Alrovel.UiControls.Hub.QuickAccessView
{
    /// <summary>
    /// Interaction logic for ParticipantControl.xaml
    /// </summary>
    public partial class ParticipantControl : UserControl
    {
        /// <summary>
        /// Carries the User stored by the last SetUpParticipant call, which may be null.
        /// </summary>
        public event EventHandler<UserInfo> DisconnectUserEvent;

        public UserInfo User { set; get; }

        public ParticipantControl(UserInfo userInfo)
        {
            InitializeComponent();
            SetUpParticipant(userInfo);
        }

        /// <summary>
        /// The numbered constructor also gives the tile and its child elements automation ids
        /// ending in that number, for example btnParticipant3 and lblNameParticipant3.
        /// </summary>
        public ParticipantControl(UserInfo userInfo, int participantsNumber)
        {
            InitializeComponent();
            SetUpParticipant(userInfo);
            SetValue(AutomationProperties.AutomationIdProperty, "btnParticipant" + participantsNumber);
            btnDiconnect.SetValue(AutomationProperties.AutomationIdProperty, "btnDiconnectParticipant" + participantsNumber);
            lblNameIcon.SetValue(AutomationProperties.AutomationIdProperty, "lblNameIconParticipant" + participantsNumber);
            lblIsLive.SetValue(AutomationProperties.AutomationIdProperty, "lblIsLiveParticipant" + participantsNumber);
            lblName.SetValue(AutomationProperties.AutomationIdProperty, "lblNameParticipant" + participantsNumber);
            Icon.SetValue(AutomationProperties.AutomationIdProperty, "IconParticipant" + participantsNumber);
        }

        public void SetUpParticipant(UserInfo userInfo)
        {
            User = userInfo;
            // A null user is still stored in User, but the visuals are left untouched.
            if (userInfo == null)
                return;
            try
            {
                // An empty byte array is treated the same as no avatar.
                if (userInfo.Avatar?.Data == null || userInfo.Avatar.Data.Length == 0)
                {
                    UpdateAvatarToGeneric(userInfo.Name, userInfo.Initials);
                }
                else
                {
                    BitmapImage bitmapImage = new BitmapImage();

                    using (MemoryStream mStream = new MemoryStream(userInfo.Avatar.Data))
                    {
                        mStream.Position = 0;
                        bitmapImage.BeginInit();
                        bitmapImage.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                        // OnLoad decodes the whole image during EndInit, so the stream can be
                        // disposed right after the using block.
                        bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                        bitmapImage.UriSource = null;
                        bitmapImage.StreamSource = mStream;
                        bitmapImage.EndInit();
                    }
                    // Freezing makes the bitmap read-only so it can be shared across threads.
                    bitmapImage.Freeze();
                    Icon.Source = bitmapImage;
                    // A single space clears the initials overlay while keeping the text element
                    // non-empty.
                    lblNameIcon.Text = " ";
                }
            }
            catch (Exception e)
            {
                // Any decoding error only writes the message to the console and switches to the
                // initials avatar, so a bad image never stops the setup.
                Console.WriteLine(e.Message);
                UpdateAvatarToGeneric(userInfo.Name, userInfo.Initials);
            }

            switch (userInfo.ModeratorRole)
            {
                case ModerationRole.Guest:
                    lblIsLive.Content = StringResources.U4_Participants_Guest;
                    break;
                case ModerationRole.Moderator:
                    lblIsLive.Content = StringResources.U4_Participants_Moderator;
                    break;
                case ModerationRole.Presenter:
                    lblIsLive.Content = StringResources.U4_Participants_Presenter;
                    break;
                default:
                    // Roles not listed above show Presenting only while the user is presenting,
                    // and otherwise a blank label.
                    lblIsLive.Content = userInfo.IsPresenting ? StringResources.U4_Participants_Presenting : " ";
                    break;
            }

            lblName.Text = userInfo.Name;
        }

        private void UpdateAvatarToGeneric(string name, string initials)
        {
            lblNameIcon.Text = GetNameIcon(name, initials);
            Icon.Source = null;
        }




        void OnDisconnectParticipant(object sender, RoutedEventArgs e)
        {
            DisconnectUserEvent?.Invoke(this, User);
        }

        /// <summary>
        /// Initials supplied with the user take priority; a missing name gives "?".
        /// </summary>
        private string GetNameIcon(string participantName, string initials)
        {
            if (!string.IsNullOrEmpty(initials))
            {
                return initials;
            }

            if (string.IsNullOrEmpty(participantName))
            {
                return "?";
            }

            var initialsBuilder = new StringBuilder("");

            // Takes the upper-cased first letter of up to two words, skipping empty pieces left by
            // repeated spaces: "mary  ann smith" gives "MA".
            foreach (string name in participantName.Split(' '))
            {
                if (name.Length == 0)
                    continue;
                initialsBuilder.Append(name[0].ToString().ToUpper());
                if (initialsBuilder.Length == 2)
                {
                    return initialsBuilder.ToString();
                }
            }

            return initialsBuilder.ToString();
        }
    }
}
