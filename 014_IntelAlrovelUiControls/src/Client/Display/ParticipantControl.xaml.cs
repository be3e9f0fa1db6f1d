/*
 * Shows one participant as an avatar, or initials when there is no usable image, along with a role
 * label and a name. It also offers a details panel with role radio buttons and a disconnect
 * action. SetUpParticipant fills the visuals from a UserInfo and stores it in User. The disconnect
 * and role handlers then read that stored User to build their events, so SetUpParticipant must run
 * with a non-null user before they are used.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.UiControls.Lang;
using UserInfo = Intel.Alrovel.Common.Core.UserInfo;

namespace Intel.Alrovel.UiControls.Client.Display
{
    /// <summary>
    /// Interaction logic for ParticipantControl.xaml
    /// </summary>
    public partial class ParticipantControl : UserControl
    {
        /// <summary>
        /// Event for when disconnecting user
        /// </summary>
        public event EventHandler<UserInfo> DisconnectUserEvent;
        /// <summary>
        /// Event for when requesting user role change
        /// </summary>
        public event EventHandler<UserRoleEventArgs> RoleRequestedForUser;
        /// <summary>
        /// Gets or sets the User
        /// </summary>
        /// <value>
        /// The user.
        /// </value>
        public UserInfo User { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParticipantControl" /> class.
        /// </summary>
        /// <param name="userInfo">The user information.</param>
        /// <param name="userRole">The user role.</param>
        public ParticipantControl(UserInfo userInfo, Common.Core.ModerationRole userRole)
        {
            // Builds the visual tree first, so the named elements exist before SetUpParticipant
            // writes to them.
            InitializeComponent();
            SetUpParticipant(userInfo);
        }

        /// <summary>
        /// Sets the up participant.
        /// </summary>
        /// <param name="userInfo">The user information.</param>
        public void SetUpParticipant(UserInfo userInfo)
        {
            User = userInfo;
            // User is assigned before the null check, so a null user clears User but leaves the
            // previous visuals in place.
            if (userInfo == null) return;
            try
            {
                // A missing or zero-length image falls back to initials instead of trying to
                // decode empty data.
                if (userInfo.Avatar?.Data == null || userInfo.Avatar.Data.Length == 0)
                {
                    UpdateAvatarToGeneric(userInfo.Name, userInfo.Initials);
                }
                else
                {
                    BitmapImage avatarImage = new BitmapImage();
                    using (MemoryStream stream = new MemoryStream(userInfo.Avatar.Data))
                    {
                        stream.Position = 0;
                        avatarImage.BeginInit();
                        avatarImage.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                        // OnLoad decodes the whole image during EndInit, so the stream can be
                        // disposed when the using block ends. Freeze then makes the bitmap
                        // read-only.
                        avatarImage.CacheOption = BitmapCacheOption.OnLoad;
                        avatarImage.UriSource = null;
                        avatarImage.StreamSource = stream;
                        avatarImage.EndInit();
                    }
                    avatarImage.Freeze();
                    Icon.Source = avatarImage;
                    // A single space keeps the initials label from showing over the real avatar
                    // image.
                    lblNameIcon.Content = " ";
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                // A decode failure in the image data ends in the same initials fallback as a
                // missing image.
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
                    // Roles without a named case show "presenting" only while IsPresenting is
                    // true. Otherwise the label is a blank space.
                    lblIsLive.Content = userInfo.IsPresenting ? StringResources.U4_Participants_Presenting : " ";
                    break;
            }

            lblName.Text = userInfo.Name;
        }

        private void UpdateAvatarToGeneric(string name, string initials)
        {
            lblNameIcon.Content = GetNameIcon(name, initials);
            Icon.Source = null;
        }

        private void OnDisconnectParticipant(object sender, RoutedEventArgs e)
        {
            DisconnectUserEvent?.Invoke(this, User);
        }

        private string GetNameIcon(string participantName, string initials)
        {
            // Explicit initials take priority. An empty name with no initials gives "?".
            if (!string.IsNullOrEmpty(initials))
                return initials;

            if (string.IsNullOrEmpty(participantName))
                return "?";

            StringBuilder result = new StringBuilder("");
            // Takes the uppercased first letter of each space-separated word and stops after two.
            // For example, "anna maria lee" gives "AM" and "bob" gives "B". Repeated spaces
            // produce no empty words.
            foreach (string name in participantName.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                result.Append(name[0].ToString().ToUpper());
                if (result.Length == 2)
                    return result.ToString();
            }
            return result.ToString();
        }



        /// <summary>
        /// Shows the details.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        public void BtnMenu_OnClick(object sender, RoutedEventArgs e)
        {
            // Hidden, unlike Collapsed, keeps the participant grid's layout space while the
            // details grid is shown.
            GrdParticipant.Visibility = Visibility.Hidden;
            GrdParticipantDetails.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Closes the details.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void BtnCloseDetails_OnClick(object sender, RoutedEventArgs e)
        {
            GrdParticipant.Visibility = Visibility.Visible;
            GrdParticipantDetails.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Forwards the request to change the user's moderation role.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void ToggleButton_OnChecked(object sender, RoutedEventArgs e)
        {
            // Ignores check events from disabled buttons, so no role request is sent for them.
            if (!((RadioButton)sender).IsEnabled) return;

            // Reads User.Id, so SetUpParticipant must have stored a non-null user first.
            UserRoleEventArgs userRole = new UserRoleEventArgs
            {
                UserId = User.Id
            };

            // Maps the role by the button's XAML name. Any other name leaves ModerationRole at the
            // enum's default value, and the event is still raised.
            switch (((RadioButton)sender).Name)
            {
                case "RadGuest":
                    userRole.ModerationRole = ModerationRole.Guest;
                    break;
                case "RadPresenter":
                    userRole.ModerationRole = ModerationRole.Presenter;
                    break;
                case "RadModerator":
                    userRole.ModerationRole = ModerationRole.Moderator;
                    break;
            }

            RoleRequestedForUser?.Invoke(this, userRole);
        }
    }
}
