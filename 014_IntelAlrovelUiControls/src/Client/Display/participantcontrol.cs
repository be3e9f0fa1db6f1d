/*
 * Shows one participant: an avatar image or an initials badge, a role label, the name, and a
 * details grid toggled by the menu buttons. SetUpParticipant fills these elements from a UserInfo
 * and can be called again to refresh them. The button handlers do not act themselves; they raise
 * events carrying the current User, or a UserRoleEventArgs for a role change, for the hosting code
 * to handle. GetNameIcon builds the badge text when no image is usable.
 */
namespace Intel.Alrovel.UiControls.Client.Display
{
  using System;
  using System.Diagnostics.CodeAnalysis;
  using System.IO;
  using System.Text;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Media.Imaging;

  using Intel.Alrovel.Common.Core;
  using Intel.Alrovel.UiControls.Lang;

  /// <summary>
  /// Interaction logic for ParticipantControl.xaml
  /// </summary>
  public partial class ParticipantControl : UserControl
  {
    // user info
    public UserInfo User { get; set; }
    private readonly ModerationMode _moderationMode;
    /// <summary>
    /// Initializes a new instance of the <see cref="ParticipantControl"/> class.
    /// Creates a participant control in a chat panel
    /// </summary>
    /// <param name="userInfo">
    /// </param>
    /// <param name="moderationMode">
    /// </param>
    public ParticipantControl(UserInfo userInfo, ModerationMode moderationMode)
    {
      // This must run before SetUpParticipant, which uses the named elements created from XAML.
      this.InitializeComponent();
      this._moderationMode = moderationMode;
      this.SetUpParticipant(userInfo);
    }

    public void SetUpParticipant(UserInfo userInfo)
    {
      // User is stored even when null, and in that case nothing else is updated, so the visuals
      // keep their earlier state.
      this.User = userInfo;
      if (User == null)
      {
        return;
      }

      try
      {
        // Both elements are shown first, and then the branch below hides whichever one does not
        // apply.
        lblNameIcon.Visibility = Visibility.Visible;
        Icon.Visibility = Visibility.Visible;
        // A null Avatar, null data or zero-length data all fall back to the initials badge.
        if (userInfo.Avatar?.Data == null || userInfo.Avatar.Data.Length == 0)
        {
          this.UpdateAvatarToGeneric(userInfo.Name, userInfo.Initials);
          this.Icon.Visibility = Visibility.Hidden;
        }
        else
        {
          var imageAvatar = new BitmapImage();

          using (var mem = new MemoryStream(userInfo.Avatar.Data))
          {
            mem.Position = 0;
            imageAvatar.BeginInit();
            imageAvatar.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
            // OnLoad makes the bitmap read the whole stream at EndInit, so the stream can be
            // disposed when the using block ends.
            imageAvatar.CacheOption = BitmapCacheOption.OnLoad;
            imageAvatar.UriSource = null;
            imageAvatar.StreamSource = mem;
            imageAvatar.EndInit();
          }
          // Freezing makes the bitmap read-only, so it can be shared across threads.
          imageAvatar.Freeze();

          this.Icon.Source = imageAvatar;
          this.lblNameIcon.Content = string.Empty;
          lblNameIcon.Visibility = Visibility.Hidden;
        }
      }
      catch (Exception ex)
      {
        // Any failure while decoding the avatar bytes falls back to the initials badge.
        Console.WriteLine(ex.Message);
        this.UpdateAvatarToGeneric(userInfo.Name, userInfo.Initials);
      }

      // set role
      lblIsLive.Visibility = Visibility.Visible;
      // Guest, Moderator and Presenter show their role text and the menu button and hide the
      // disconnect button. Any other role shows the presenting text only when IsPresenting is set,
      // hides the menu, and leaves btnDisconnect as it was.
      switch (userInfo.ModeratorRole)
      {
        case ModerationRole.Guest:
          lblIsLive.Content = StringResources.U4_Participants_Guest;
          btnMenu.Visibility = Visibility.Visible;
          btnDisconnect.Visibility = Visibility.Hidden;
          break;
        case ModerationRole.Moderator:
          lblIsLive.Content = StringResources.U4_Participants_Moderator;
          btnMenu.Visibility = Visibility.Visible;
          btnDisconnect.Visibility = Visibility.Hidden;
          break;
        case ModerationRole.Presenter:
          lblIsLive.Content = StringResources.U4_Participants_Presenter;
          btnMenu.Visibility = Visibility.Visible;
          btnDisconnect.Visibility = Visibility.Hidden;
          break;
        default:
          if (userInfo.IsPresenting)
          {
            lblIsLive.Content = StringResources.U4_Participants_Presenting;
          }
          else
          {
            lblIsLive.Content = string.Empty;
            lblIsLive.Visibility = Visibility.Hidden;
          }
          btnMenu.Visibility = Visibility.Hidden;
          break;
      }

      lblName.Text = userInfo.Name;
    }

    private void UpdateAvatarToGeneric(string name, string initials)
    {
      // The image source is cleared so an earlier avatar does not stay on screen behind the badge.
      this.lblNameIcon.Content = this.GetNameIcon(name, initials);
      this.Icon.Source = null;
    }

    public event EventHandler<UserInfo> DisconnectUserEvent;
    private void OnDisconnectParticipant(object sender, RoutedEventArgs e)
    {
      if (DisconnectUserEvent != null)
      {
        // Passes the current User, which can be null if it was set up with none.
        DisconnectUserEvent(this, User);
      }
    }

    /// <summary>
    /// Given initials win, an empty name gives "?", and otherwise the first letters of at most two
    /// space-separated words are upper-cased, so "ada mae lee" gives "AM", "ada" gives "A" and a
    /// name of only spaces gives an empty string.
    /// </summary>
    private string GetNameIcon(string participantName, string initials)
    {
      try
      {
        if (!string.IsNullOrEmpty(initials))
        {
          return initials;
        }

        if (string.IsNullOrEmpty(participantName))
        {
          return "?";
        }

        var result = new StringBuilder("");
        var nameParts = participantName.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        foreach (var namePart in nameParts)
        {
          // RemoveEmptyEntries ensures every part has a first character.
          result.Append(namePart[0].ToString().ToUpper()); ////first letter
          if (result.Length == 2)
          {
            return result.ToString();
            ////icon contains only 2 chars!!! (first letter of two names)
          }
        }
        return result.ToString();
      }
      catch
      {
        return "?";
      }
    }

    public void BtnMenu_OnClick(object sender, RoutedEventArgs e)
    {
      // The summary grid and the details grid swap visibility, and BtnCloseDetails_OnClick swaps
      // them back.
      this.GrdParticipant.Visibility = Visibility.Collapsed;
      this.GrdParticipantDetails.Visibility = Visibility.Visible;
    }

    private void BtnCloseDetails_OnClick(object sender, RoutedEventArgs e)
    {
      this.GrdParticipant.Visibility = Visibility.Visible;
      this.GrdParticipantDetails.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// The roll button on checked.
    /// </summary>
    /// <param name="sender">
    /// The sender.
    /// </param>
    /// <param name="e">
    /// The e.
    /// </param>
    private void ToggleButton_OnChecked(object sender, RoutedEventArgs e)
    {
      // if disable option don't do anything
      var clickedButton = (RadioButton)sender;
      // A disabled option raises no role request.
      if (clickedButton.IsEnabled == false)
      {
        return;
      }

      // return role and user id
      var args = new UserRoleEventArgs { UserId = this.User.Id };

      // The role comes from the XAML element name, and any other name leaves ModerationRole at its
      // default value.
      switch (clickedButton.Name)
      {
        case "RadGuest":
          {
            args.ModerationRole = ModerationRole.Guest;
            break;
          }

        case "RadPresenter":
          {
            args.ModerationRole = ModerationRole.Presenter;
            break;
          }

        case "RadModerator":
          {
            args.ModerationRole = ModerationRole.Moderator;
            
            break;
          }
      }

      if (this.RoleRequestedForUser != null)
      {
        this.RoleRequestedForUser(this, args);
      }
    }

    public event EventHandler<UserRoleEventArgs> RoleRequestedForUser;

    public event EventHandler<UserInfo> PreviewUserRequest;

    public event EventHandler<UserInfo> StopPresentUserRequest;


    /// <summary>
    /// The participant preview button_ click.
    /// </summary>
    /// <param name="sender">
    /// The sender.
    /// </param>
    /// <param name="e">
    /// The e.
    /// </param>
    private void ParticipantPreviewButton_Click(object sender, RoutedEventArgs e)
    {
      // Asks the host to preview this participant, passing the current User.
      if (PreviewUserRequest != null)
        PreviewUserRequest(this, User);
    }

    /// <summary>
    /// The stop participant preview button_ click.
    /// </summary>
    /// <param name="sender">
    /// The sender.
    /// </param>
    /// <param name="e">
    /// The e.
    /// </param>
    private void StopParticipantPreviewButton_Click(object sender, RoutedEventArgs e)
    {
      // Asks the host to stop this participant's presentation, passing the current User.
      if (StopPresentUserRequest != null)
        StopPresentUserRequest(this, this.User);
    }

  }
}
