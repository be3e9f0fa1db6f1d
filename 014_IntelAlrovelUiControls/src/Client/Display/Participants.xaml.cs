/*
 * Maintains a WPF panel listing a session's participants, the role controls for each row, the lock
 * and end-session buttons, the become-moderator flow and a single-participant preview screen.
 * Callers replace the whole list with UpdateParticipantList and then apply incremental changes
 * through UserConnected, UserChanged and UserDisconnected, all of which build or refresh
 * ParticipantControl rows in grdParticipantsTable. Shared state (_selfId, _myRole, _moderationMode
 * and the lock and become-moderator flags) decides which buttons each row and the panel show. User
 * clicks are not acted on here: they are re-raised as events for the owner to handle, and the
 * owner reports results back through the public methods. Some public methods marshal onto the
 * Dispatcher while others touch controls directly, so those must be called on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.HotKeys;
using Intel.Alrovel.Common.HotKeys.Client;
using Intel.Alrovel.UiControls.Lang;
using Intel.Alrovel.Utilities;

namespace Intel.Alrovel.UiControls.Client.Display
{
  /// <summary>
  /// Interaction logic for Participants.xaml
  /// </summary>
  public partial class Participants : UserControl
  {
    /// <summary>
    /// Created once and set as DataContext so the XAML bindings read from it.
    /// </summary>
    private readonly ParticipantsViewModel _viewModel;
    /// <summary>
    /// Identifies which row belongs to this client: that row gets no disconnect or preview buttons
    /// and is left out of the sort in GetIndexOfNewUser.
    /// </summary>
    private Guid _selfId;
    /// <summary>
    /// Only taken inside Dispatcher actions, around the detach, set and reattach of the lock button
    /// handlers.
    /// </summary>
    private readonly object _sync = new object();
    private ModerationMode _moderationMode;
    /// <summary>
    /// This client's own role, read from the self entry; it decides whether role radios on other
    /// rows are enabled and which lock and preview buttons appear.
    /// </summary>
    private ModerationRole _myRole;
    /// <summary>
    /// Appended to each row's radio GroupName so every row forms its own radio group; it only
    /// grows, so names stay unique across rebuilds.
    /// </summary>
    private int _groupId;

    /// <summary>
    /// When true, become-moderator requests from a check-in kiosk in HandsDown mode also open the
    /// moderatorAskEmail form.
    /// </summary>
    public bool AskEmailModeratorLegacy { get; set; }

    public PairingMode PairingMode { get; set; }
    /// <summary>
    /// Set by DisableRequestModeratorButton; within this class it is only ever set to true, after
    /// which HandsDown keeps the button disabled.
    /// </summary>
    private bool _becomeModeratorDisabled;
    /// <summary>
    /// Maximum number of presenters on the main display before the preview buttons are disabled and
    /// the full-presenters notice is shown.
    /// </summary>
    private const int LimitOfPresenterOnMainDisplay = 4;

    public event EventHandler<Guid> ParticipantSelected;
    public event EventHandler ParticipantsClosed;

    public event EventHandler<string> RequestBecomeModerator;
    public event EventHandler<UserRoleEventArgs> RequestAssignRoleToUser;
    public event EventHandler<UserInfo> DisconnectUserEvent;
    public event EventHandler<bool> LockStatusUpdate;
    public event EventHandler RequestEndSession;
    public event EventHandler<UserInfo> StartPreviewingTargetRequest;
    public event EventHandler<UserInfo> StopPreviewingTargetRequest;
    public event EventHandler<UserInfo> StartShareInRoomTargetRequest;
    public event EventHandler<UserInfo> StopPresentTargetRequest;

    public ModerationMode ModerationMode { get { return _moderationMode; } }

    public string SenderDiscriminator { get; set; }

    public SessionPreviewStatus SessionPreviewStatus { get; set; }

    public Participants(bool alreadyHaveModeratorToken)
    {
      // The email form is wanted only when the client does not already hold a moderator token.
      AskEmailModeratorLegacy = !alreadyHaveModeratorToken;
      InitializeComponent();
      _viewModel = new ParticipantsViewModel();
      DataContext = _viewModel;
      // Puts the lock button into its unchecked state without raising LockStatusUpdate; this
      // control is passed as the sender, so focus is not taken.
      CleanLockUi();
      SizeChanged += MyUserControl_SizeChanged;
      // Stays hidden until the first UpdateParticipantList makes it visible.
      Visibility = Visibility.Collapsed;

      moderatorAskEmail.RequestAccepted += ModerationLegacyUiRequestAccepted;
      moderatorAskEmail.RequestCancel += ModerationLegacyUiRequestCancel;
      PreviewScreenCtl.CancelPreview += CancelPreview;
      PreviewScreenCtl.ShareInRoomEvent += ShareInRoom;
    }

    public void UpdateParticipantList(Collection<UserInfo> participants, ModerationMode moderationMode, 
      bool thereIsAModerator, int presentersOnMainDisplay, UserInfo myUserInfo)
    {
      // Stored at once on the caller's thread, before the queued rebuild runs, so later calls
      // already see the new mode.
      _moderationMode = moderationMode;
      Dispatcher?.BeginInvoke((Action)(() =>
      {
        // Other participants are ordered by UserInfo's own comparison; a SortedSet keeps only one
        // of any entries that compare equal.
        var sortedUsers = new SortedSet<UserInfo>();
        grdParticipantsTable.Children.Clear();
        foreach (var participant in participants)
        {
          // The self entry is added first, so it always sits at child index 0; GetIndexOfNewUser
          // and the Ctrl+number hotkeys rely on that position.
          if (myUserInfo.Id.Equals(participant.Id))
          {
            AddParticipant(participant, moderationMode, thereIsAModerator);
            // _myRole is updated only after the self row is built, so the self row is configured
            // with the previous role and every row after it with the new one.
            _myRole = participant.ModeratorRole;
          }
          else
          {
            sortedUsers.Add(participant);
          }
        }
        foreach (var participant in sortedUsers)
        {
          AddParticipant(participant, moderationMode, thereIsAModerator);
        }

        UpdateLockAndEndSessionButton(_myRole, thereIsAModerator);

        Visibility = Visibility.Visible;
        // Runs after _myRole has been refreshed from the self entry, so the HandsDown branch sees
        // the current role.
        UpdateBecomeModeratorButton(_moderationMode, thereIsAModerator);
        UpdateStatusPreviewButtons(presentersOnMainDisplay, myUserInfo);
      }));
    }

    public void CleanLockUi()
    {
      OnSessionUnlock(this, EventArgs.Empty);
    }

    /// <summary>
    /// Manual shows an enabled button only while nobody is moderator. HandsDown hides it for a
    /// moderator, shows it enabled until _becomeModeratorDisabled is set, and after that only
    /// disables it, leaving its visibility as it was. Any other mode hides it.
    /// </summary>
    private void UpdateBecomeModeratorButton(ModerationMode moderationMode, bool thereIsAModerator)
    {
      switch (moderationMode)
      {
        case ModerationMode.Manual:
          CmdBecomeModerator.Content = StringResources.U4_Participants_BecomeModerator;
          CmdBecomeModerator.IsEnabled = true;
          CmdBecomeModerator.Visibility = thereIsAModerator ? Visibility.Collapsed : Visibility.Visible;
          break;

        case ModerationMode.HandsDown:
          if (_myRole == ModerationRole.Moderator)
          {
            CmdBecomeModerator.Visibility = Visibility.Collapsed;
            break;
          }

          // Once the request has been disabled, HandsDown disables the button instead of
          // enabling it again.
          if (!_becomeModeratorDisabled)
          {
            CmdBecomeModerator.Visibility = Visibility.Visible;
            CmdBecomeModerator.Content = StringResources.U4_Participants_BecomeModerator;
            CmdBecomeModerator.IsEnabled = true;
          }
          else
          {
            CmdBecomeModerator.IsEnabled = false;
          }

          break;
        default:
          CmdBecomeModerator.Visibility = Visibility.Collapsed;
          break;
      }
    }

    /// <summary>
    /// Builds a row, appends it to the table, wires its requests to this control's forwarders and
    /// applies the current mode and role; InsertParticipant does the same at a given index.
    /// </summary>
    private void AddParticipant(UserInfo participant, ModerationMode moderationMode, bool thereIsAModerator)
    {
      var newParticipant = new ParticipantControl(participant, moderationMode);
      // A distinct GroupName per row stops checking a radio in one row from unchecking the radios
      // in another row.
      newParticipant.RadGuest.GroupName = StringResources.U4_Participants_Group + _groupId;
      newParticipant.RadModerator.GroupName = StringResources.U4_Participants_Group + _groupId;
      newParticipant.RadPresenter.GroupName = StringResources.U4_Participants_Group + _groupId;
      _groupId++;
      newParticipant.RoleRequestedForUser += OnRoleRequestedForUser;
      newParticipant.DisconnectUserEvent += BtnParticipantOnDisconnectUserEvent;
      newParticipant.PreviewUserRequest += BtnParticipantOnPreviewUserRequest;
      newParticipant.StopPresentUserRequest += BtnParticipantOnStopPresentUserRequest;
      grdParticipantsTable.Children.Add(newParticipant);

      // The radios start disabled; UpdateParticipantControl enables them only when this client is
      // the moderator and the row is not its own.
      newParticipant.RadGuest.IsEnabled = false;
      newParticipant.RadModerator.IsEnabled = false;
      newParticipant.RadPresenter.IsEnabled = false;
      UpdateParticipantControl(newParticipant, _moderationMode, thereIsAModerator, participant);
    }

    private void InsertParticipant(UserInfo participant, ModerationMode moderationMode, bool thereIsAModerator, int index)
    {
      var newParticipant = new ParticipantControl(participant, moderationMode);
      newParticipant.RadGuest.GroupName = StringResources.U4_Participants_Group + _groupId;
      newParticipant.RadModerator.GroupName = StringResources.U4_Participants_Group + _groupId;
      newParticipant.RadPresenter.GroupName = StringResources.U4_Participants_Group + _groupId;
      _groupId++;
      newParticipant.RoleRequestedForUser += OnRoleRequestedForUser;
      newParticipant.DisconnectUserEvent += BtnParticipantOnDisconnectUserEvent;
      newParticipant.PreviewUserRequest += BtnParticipantOnPreviewUserRequest;
      newParticipant.StopPresentUserRequest += BtnParticipantOnStopPresentUserRequest;
      grdParticipantsTable.Children.Insert(index, newParticipant);

      newParticipant.RadGuest.IsEnabled = false;
      newParticipant.RadModerator.IsEnabled = false;
      newParticipant.RadPresenter.IsEnabled = false;
      UpdateParticipantControl(newParticipant, _moderationMode, thereIsAModerator, participant);
    }

    public void UpdateSelfId(Guid myGuid)
    {
      _selfId = myGuid;
    }

    /// <summary>
    /// Places a new participant in sorted position among the others; when the index is -1 the row
    /// goes to the end of the list.
    /// </summary>
    public void UserConnected(UserInfo userInfo, bool thereIsAModerator, Guid myGuid)
    {
      // Runs before myGuid is stored, so the rows are sorted against the _selfId held before this
      // call.
      var index = GetIndexOfNewUser(userInfo);
      _selfId = myGuid;
      index = index == -1 ? grdParticipantsTable.Children.Count : index; // Appear at the end of the list
      InsertParticipant(userInfo, _moderationMode, thereIsAModerator, index);
    }

    /// <summary>
    /// Returns the child index that keeps the non-self rows sorted, or -1 when there are no other
    /// rows. Example: the table holds self, A and C; adding B sorts to A, B, C, so B is at position
    /// 1 and the method returns 2, placing B after self and A.
    /// </summary>
    private int GetIndexOfNewUser(UserInfo userInfo)
    {
      var sortedUsers = new SortedSet<UserInfo>();
      foreach (UIElement admin in grdParticipantsTable.Children)
      {
        if (!(admin is ParticipantControl participant)) continue;
        if (!participant.User.Id.Equals(_selfId))
        {
          sortedUsers.Add(participant.User);
        }
      }

      // With only the self row, or no rows at all, -1 makes the caller append the new row.
      if (sortedUsers.Count == 0) //No index no need
      {
        return -1;
      }

      // The user will be added just in case.
      sortedUsers.Add(userInfo);

      var index = 0;
      foreach (var user in sortedUsers)
      {
        if (user.Id == userInfo.Id)
        {
          // The +1 skips the self row that UpdateParticipantList places at index 0.
          return index + 1; // Take this pc in mind
        }
        index++;
      }

      return -1; //Should never reach here.
    }


    /// <summary>
    /// Updates the matching row's radio and details, tracks this client's own role change,
    /// refreshes the panel buttons, then reapplies visibility and enabling to every row.
    /// </summary>
    public void UserChanged(UserInfo userInfo, bool thereIsAModerator)
    {
      foreach (UIElement admin in grdParticipantsTable.Children)
      {
        if (!(admin is ParticipantControl)) continue;
        if (((ParticipantControl)admin).User.Id == userInfo.Id)
        {
          if (_selfId == userInfo.Id)
          {
            _myRole = userInfo.ModeratorRole;
          }

          switch (userInfo.ModeratorRole)
          {
            case ModerationRole.Guest:
              ((ParticipantControl)admin).RadGuest.IsChecked = true;
              break;
            case ModerationRole.Moderator:
              ((ParticipantControl)admin).RadModerator.IsChecked = true;
              break;
            case ModerationRole.Presenter:

              ((ParticipantControl)admin).RadPresenter.IsChecked = true;
              break;
          }

          ((ParticipantControl)admin).SetUpParticipant(userInfo);
        }
      }

      UpdateLockAndEndSessionButton(_myRole, thereIsAModerator);
      UpdateBecomeModeratorButton(_moderationMode, thereIsAModerator);

      foreach (UIElement control in grdParticipantsTable.Children)
      {
        // The changed user's info is passed for every row, but UpdatePreviewAreaButtons ignores
        // rows whose id differs, so only that row's preview buttons change.
        UpdateParticipantControl(control as ParticipantControl, _moderationMode, thereIsAModerator, userInfo);
      }
    }

    /// <summary>
    /// Role radios are shown in HandsDown always, in Manual only once a moderator exists, and
    /// otherwise hidden. On other users' rows they are enabled only when this client is Moderator;
    /// on the self row the disconnect and preview buttons are hidden. The last step checks the
    /// radio that matches the row's stored role.
    /// </summary>
    private void UpdateParticipantControl(ParticipantControl btnParticipant, ModerationMode moderationMode,
      bool thereIsAModerator, UserInfo userInfo)
    {
      switch (moderationMode)
      {
        case ModerationMode.Manual:
          if (thereIsAModerator)
          {
            btnParticipant.RadGuest.Visibility = Visibility.Visible;
            btnParticipant.RadModerator.Visibility = Visibility.Visible;
            btnParticipant.RadPresenter.Visibility = Visibility.Visible;
          }
          else
          {
            btnParticipant.RadGuest.Visibility = Visibility.Collapsed;
            btnParticipant.RadModerator.Visibility = Visibility.Collapsed;
            btnParticipant.RadPresenter.Visibility = Visibility.Collapsed;
          }

          break;
        case ModerationMode.HandsDown:
          btnParticipant.RadGuest.Visibility = Visibility.Visible;
          btnParticipant.RadModerator.Visibility = Visibility.Visible;
          btnParticipant.RadPresenter.Visibility = Visibility.Visible;
          break;
        default:
          btnParticipant.RadGuest.Visibility = Visibility.Collapsed;
          btnParticipant.RadModerator.Visibility = Visibility.Collapsed;
          btnParticipant.RadPresenter.Visibility = Visibility.Collapsed;
          break;
      }

      if (!btnParticipant.User.Id.Equals(_selfId))
      {
        btnParticipant.RadGuest.IsEnabled = (_myRole == ModerationRole.Moderator);
        btnParticipant.RadModerator.IsEnabled = (_myRole == ModerationRole.Moderator);
        btnParticipant.RadPresenter.IsEnabled = (_myRole == ModerationRole.Moderator);
        // While _myRole still holds the enum's default value, only btnDisconnect is shown and the
        // preview buttons are left untouched; otherwise the preview buttons are refreshed and
        // btnDiconnect is shown.
        if (_myRole == default(ModerationRole))
        {
          btnParticipant.btnDisconnect.Visibility = Visibility.Visible;
        }
        else
        {
          UpdatePreviewAreaButtons(userInfo, btnParticipant);
          btnParticipant.btnDiconnect.Visibility = Visibility.Visible;
        }
      }
      else
      {
        btnParticipant.btnDisconnect.Visibility = Visibility.Hidden;
        btnParticipant.btnDiconnect.Visibility = Visibility.Hidden;
        btnParticipant.PreviewAreaButtons.Visibility = Visibility.Collapsed;
      }

      switch (btnParticipant.User.ModeratorRole)
      {
        case ModerationRole.Guest:
          btnParticipant.RadGuest.IsChecked = true;
          break;
        case ModerationRole.Moderator:
          btnParticipant.RadModerator.IsChecked = true;
          break;
        case ModerationRole.Presenter:
          btnParticipant.RadPresenter.IsChecked = true;
          break;
      }
    }


    /// <summary>
    /// Only changes the become-moderator button's visibility and stores the mode and self id;
    /// existing rows keep their settings until the next list update or user change.
    /// </summary>
    public void UpdateModerationMode(ModerationMode moderationMode,Guid selfId)
    {
      switch (moderationMode)
      {
        case ModerationMode.Manual:
          CmdBecomeModerator.Visibility = Visibility.Visible;
          break;
        case ModerationMode.HandsDown:
          CmdBecomeModerator.Visibility = Visibility.Visible;
          break;
        default:
          CmdBecomeModerator.Visibility = Visibility.Collapsed;
          break;
      }
      _selfId = selfId;
      _moderationMode = moderationMode;
    }

    /// <summary>
    /// For a check-in kiosk pairing the flag stays clear, so the refresh below leaves the HandsDown
    /// button enabled.
    /// </summary>
    public void DisableRequestModeratorButton(bool thereIsAModerator)
    {
      // Only Kiosk is disabled in the case a Kiosk is denied as moderator
      if (PairingMode != PairingMode.CheckinKiosk)
      {
        _becomeModeratorDisabled = true;
      }

      UpdateBecomeModeratorButton(_moderationMode, thereIsAModerator);
    }

    /// <summary>
    /// Removes the first row whose user id matches; an unknown id leaves the table unchanged.
    /// </summary>
    public void UserDisconnected(UserInfo userInfo)
    {
      ParticipantControl participant = null;
      foreach (UIElement control in grdParticipantsTable.Children)
      {
        if (!(control is ParticipantControl p)) continue;
        if (p.User.Id == userInfo.Id)
        {
          participant = p;
          break;
        }
      }

      if (null != participant)
      {
        grdParticipantsTable.Children.Remove(participant);
      }
    }

    public void RemoveUsers()
    {
      grdParticipantsTable.Children.Clear();
    }

    /// <summary>
    /// The Checked handler is detached while IsChecked is set, so a lock reported from outside does
    /// not raise LockStatusUpdate again.
    /// </summary>
    public void OnSessionLock(object sender, EventArgs e)
    {
      Dispatcher?.BeginInvoke((Action)(() =>
      {
        lock (_sync)
        {
          LockStatusButton.Checked -= LockStatusButton_OnChecked;
          LockStatusButton.IsChecked = true;
          LockStatusButton.Checked += LockStatusButton_OnChecked;
          LockStatusButton.Focus();
        }
      }));
    }

    /// <summary>
    /// Same pattern as OnSessionLock, for Unchecked; the handler is reattached before the early
    /// return, so that path still leaves it wired.
    /// </summary>
    public void OnSessionUnlock(object sender, EventArgs e)
    {
      Dispatcher?.BeginInvoke((Action)(() =>
      {
        lock (_sync)
        {
          LockStatusButton.Unchecked -= LockStatusButton_OnChecked;
          LockStatusButton.IsChecked = false;
          LockStatusButton.Unchecked += LockStatusButton_OnChecked;
          if (sender is Participants) return; //internal unlock, do not take the focus
          LockStatusButton.Focus();
        }
      }));
    }

    /// <summary>
    /// Ctrl+L toggles the lock button, which goes through the normal Checked or Unchecked handling.
    /// Ctrl+1 to Ctrl+8 on the main or numeric keypad open a row's menu.
    /// </summary>
    public void SetCommands(IClientHotKeysManager clientHotKeysManager, Guid displayViewId)
    {
      var status = clientHotKeysManager.RegisterHotKey("Lock Session", "Lock Session", GetType(),
        (sender, args) => { LockStatusButton.IsChecked = !LockStatusButton.IsChecked; },
        (sender, args) => { args.CanExecute = true; },
        new KeyModifierKeysPair(Key.L, ModifierKeys.Control)).Status;

      // Key.D1 + i and Key.NumPad1 + i rely on the digit keys being consecutive in the Key enum,
      // so i from 0 to 7 covers 1 to 8.
      for (var i = 0; i < 8; i++)
      {
        status = clientHotKeysManager.RegisterHotKey($"View participant {i + 1}", $"View participant {i + 1}",
          GetType(), SeeParticipant, CanSeeParticipant,
          new KeyModifierKeysPair(Key.D1 + i, ModifierKeys.Control),
          new KeyModifierKeysPair(Key.NumPad1 + i, ModifierKeys.Control)).Status;
      }
    }

    private void CloseButton_OnClick(object sender, RoutedEventArgs e)
    {
      try
      {
        Visibility = Visibility.Collapsed;
        // Also hides the window's ParticipantsLayer grid when the window defines one.
        var mainGrid = (Grid)Window.GetWindow(this)?.FindName("ParticipantsLayer");
        if (mainGrid != null)
        {
          mainGrid.Visibility = Visibility.Collapsed;
        }
        ParticipantsClosed?.Invoke(this, EventArgs.Empty);
      }
      catch
      {    
      }
    }

    private void CmdBecomeModerator_OnClick(object sender, RoutedEventArgs e)
    {
      if (!CmdBecomeModerator.IsEnabled)
      {
        return;
      }
      // SenderDiscriminator lets subscribers tell this button press, which sends an empty string,
      // apart from a submitted email, which is marked "Submit".
      SenderDiscriminator = "Become";
      RequestBecomeModerator?.Invoke(this, string.Empty);
      // With a kiosk in HandsDown mode this shows the email form, unless a submit was just made.
      SetAskEmailVisibility();
    }

    /// <summary>
    /// Counterpart to LockStatusButton_OnChecked, which disables the button until the owner calls
    /// this.
    /// </summary>
    public void EnableLockSessionControl()
    {
      // reenable lock session control
      Dispatcher?.BeginInvoke((Action)(() =>
      {
        LockStatusButton.IsEnabled = true;
      }));
    }

    public void SetAskEmailVisibility()
    {
      if (PairingMode == PairingMode.CheckinKiosk &&
          ModerationMode == ModerationMode.HandsDown &&
          AskEmailModeratorLegacy)
      {
        Dispatcher?.BeginInvoke((Action)(() =>
        {
          // After a submit, the flag is cleared and the form hidden, so the next request opens the
          // form again.
          if (moderatorAskEmail.SubmitWasClicked)
          {
            moderatorAskEmail.SubmitWasClicked = false;
            moderatorAskEmail.Visibility = Visibility.Hidden;
          }
          else
          {
            moderatorAskEmail.Visibility = Visibility.Visible;
          }
        }));
      }
    }

    /// <summary>
    /// Touches controls directly, so it must be called on the UI thread; the spinner stays up until
    /// SetPreviewFrame delivers a frame.
    /// </summary>
    public void ShowPreviewParticipantUi(UserInfo userInfo)
    {
      PreviewScreenCtl.SetUpPreviewUserUi(userInfo);
      PreviewScreenCtl.ShowSpinner();
      PreviewScreenView.Visibility = Visibility.Visible;
      ParticipantsView.Visibility = Visibility.Collapsed;
    }

    public void HidePreviewParticipantUi()
    {
      PreviewScreenView.Visibility = Visibility.Collapsed;
      ParticipantsView.Visibility = Visibility.Visible;
      // Drops stored frames so a later preview does not start with the previous user's image.
      PreviewScreenCtl.ClearPreviewFrames();
    }

    public void SetPreviewFrame(ImageSource bitmapImage)
    {
      Dispatcher?.BeginInvoke((Action)(() =>
      {
        PreviewScreenCtl.SetFrame(bitmapImage);
        PreviewScreenCtl.HideSpinner();
      }));
    }

    public void SetPreviewMessage(string previewMessage)
    {
      Dispatcher?.BeginInvoke((Action)(() =>
      {
        PreviewScreenCtl.SetPreviewMessage(previewMessage);
      }));
    }

    public void ShowPreviewSpinner()
    {
      Dispatcher?.BeginInvoke((Action)(() =>
      {
        PreviewScreenCtl.ShowSpinner();
      }));
    }

    public void HidePreviewSpinner()
    {
      Dispatcher?.BeginInvoke((Action)(() =>
      {
        PreviewScreenCtl.HideSpinner();
      }));
    }

    /// <summary>
    /// Example: with 3 presenters, 3 &lt; 4 leaves every preview button enabled and hides the
    /// notice; with 4 the buttons are disabled and a moderator sees
    /// RoomPreviewFullPresentersViewBox.
    /// </summary>
    public void UpdateStatusPreviewButtons(int actualPresentersOnMainDisplay, UserInfo myUserInfo)
    {
      foreach (UIElement control in grdParticipantsTable.Children)
      {
        if (!(control is ParticipantControl participant)) continue;
        participant.ParticipantPreviewBorder.IsEnabled =
          actualPresentersOnMainDisplay < LimitOfPresenterOnMainDisplay ? true : false;
      }

      if (myUserInfo.ModeratorRole == ModerationRole.Moderator)
      {
        RoomPreviewFullPresentersViewBox.Visibility =
          actualPresentersOnMainDisplay < LimitOfPresenterOnMainDisplay ? Visibility.Hidden : Visibility.Visible;
      }
      else
      {
        RoomPreviewFullPresentersViewBox.Visibility = Visibility.Hidden;
      }
    }

    /// <summary>
    /// Only acts on the row of the user being updated. Preview controls appear only when this
    /// client is moderator, the user supports preview, the mode is HandsDown and the session
    /// preview is Ready; a presenting user gets the stop border, any other user gets the preview
    /// border.
    /// </summary>
    private void UpdatePreviewAreaButtons(UserInfo userInfo, ParticipantControl participant)
    {
      if (userInfo.Id != participant.User.Id) return;
      if (_myRole == ModerationRole.Moderator)
      {
        if (userInfo.SupportsPreview && _moderationMode == ModerationMode.HandsDown &&
            SessionPreviewStatus == SessionPreviewStatus.Ready)
        {
          participant.PreviewAreaButtons.Visibility = Visibility.Visible;
          if (userInfo.IsPresenting)
          {
            participant.StopParticipantPreviewBorder.Visibility = Visibility.Visible;
            participant.ParticipantPreviewBorder.Visibility = Visibility.Collapsed;
          }
          else
          {
            participant.ParticipantPreviewBorder.Visibility = Visibility.Visible;
            participant.StopParticipantPreviewBorder.Visibility = Visibility.Collapsed;
          }
        }
        else
        {
          participant.PreviewAreaButtons.Visibility = Visibility.Collapsed;
        }
      }
      else
      {
        participant.PreviewAreaButtons.Visibility = Visibility.Collapsed;
      }
    }

    /// <summary>
    /// Role requests are re-raised with this control as the sender.
    /// </summary>
    private void OnRoleRequestedForUser(object sender, UserRoleEventArgs args)
    {
      RequestAssignRoleToUser?.Invoke(this, args);
    }

    private void LockStatusButton_OnChecked(object sender, RoutedEventArgs e)
    {
      //Disable the control and then reenable it when the xPC responds (in main window cs)
      LockStatusButton.IsEnabled = false;
      // A null IsChecked is reported as false (unlocked).
      LockStatusUpdate?.Invoke(this, LockStatusButton.IsChecked.GetValueOrDefault());
    }

    private void EndSessionButton_OnClick(object sender, RoutedEventArgs e)
    {
      RequestEndSession?.Invoke(this, EventArgs.Empty);             
      // Resets the lock button without raising LockStatusUpdate or taking focus.
      CleanLockUi();
    }

    private void BtnParticipantOnDisconnectUserEvent(object sender, UserInfo userInfo)
    {
      DisconnectUserEvent?.Invoke(this, userInfo);
    }

    /// <summary>
    /// Unlike the disconnect and role forwarders, the preview and presenting forwarders pass on the
    /// originating row or preview control as the sender.
    /// </summary>
    private void BtnParticipantOnPreviewUserRequest(object sender, UserInfo userInfo)
    {
      StartPreviewingTargetRequest?.Invoke(sender, userInfo);
    }

    private void BtnParticipantOnStopPresentUserRequest(object sender, UserInfo userInfo)
    {
      StopPresentTargetRequest?.Invoke(sender, userInfo);
    }

    private void ShareInRoom(object sender, UserInfo userInfo)
    {
      StartShareInRoomTargetRequest?.Invoke(sender, userInfo);
    }

    /// <summary>
    /// Raises the stop request with this control as sender, then returns to the list without
    /// clearing the preview frames.
    /// </summary>
    private void CancelPreview(object sender, UserInfo userInfo)
    {
      StopPreviewingTargetRequest?.Invoke(this, userInfo);
      PreviewScreenView.Visibility = Visibility.Collapsed;
      ParticipantsView.Visibility = Visibility.Visible;
    }

    private void TextBoxBase_OnTextChanged(object sender, TextChangedEventArgs e)
    {
      // Guards against the handler running before grdParticipantsTable has been assigned.
      if (null == grdParticipantsTable) return;
      foreach (UIElement control in grdParticipantsTable.Children)
      {
        if (!(control is ParticipantControl participant)) continue;
        // An empty search shows every row; otherwise rows whose name does not contain the text are
        // collapsed. Collapsed rows stay in Children, so the Ctrl+number hotkeys still count them.
        if (TxtSearch.Text.Equals(""))
        {
          participant.Visibility = Visibility.Visible;
        }
        else
        {
          participant.Visibility = participant.User.Name.CaseInsensitiveContains
            (TxtSearch.Text, StringComparison.CurrentCultureIgnoreCase)
            ? Visibility.Visible
            : Visibility.Collapsed;
        }
      }
    }

    private void CanLockStatusCommandOccurInvoked(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = true;
    }

    /// <summary>
    /// Manual mode hides lock and end-session from guests and presenters only while a moderator
    /// exists; HandsDown always hides them from guests and presenters; every other role and mode
    /// shows them.
    /// </summary>
    private void UpdateLockAndEndSessionButton(ModerationRole moderatedRole, bool thereIsAModerator)
    {
      switch (_moderationMode)
      {
        case ModerationMode.Manual:
          if (thereIsAModerator)
          {
            switch (moderatedRole)
            {
              case ModerationRole.Guest:
              case ModerationRole.Presenter:
                SetLockAndSessionControlsVisibility(Visibility.Collapsed);
                break;
              default:
                SetLockAndSessionControlsVisibility(Visibility.Visible);
                break;
            }
          }
          else
          {
            SetLockAndSessionControlsVisibility(Visibility.Visible);
          }
          break;

        case ModerationMode.HandsDown:
          switch (moderatedRole)
            {
              case ModerationRole.Presenter:
              case ModerationRole.Guest:
                SetLockAndSessionControlsVisibility(Visibility.Collapsed);
                break;
              default:
                SetLockAndSessionControlsVisibility(Visibility.Visible);
                break;
            }
          break;
        
        default:
          SetLockAndSessionControlsVisibility(Visibility.Visible);
          break;
      }
    }

    private void SetLockAndSessionControlsVisibility(Visibility visibility)
    {
      LockStatusButton.Visibility = visibility;
      EndSessionButton.Visibility = visibility;
    }

    private void MyUserControl_SizeChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// The participant number comes from the key of the command's first gesture; Ctrl+1 opens the
    /// menu of child 0, which is the self row after a full list update.
    /// </summary>
    private void SeeParticipant(object sender, ExecutedRoutedEventArgs e)
    {
      // Find participant number.
      var participantNumber = 0;
      switch (((KeyGesture) ((RoutedUICommand) e.Command).InputGestures[0]).Key)
      {
        case Key.D1:
        case Key.NumPad1:
          participantNumber = 1;
          break;
        case Key.D2:
        case Key.NumPad2:
          participantNumber = 2;
          break;
        case Key.D3:
        case Key.NumPad3:
          participantNumber = 3;
          break;
        case Key.D4:
        case Key.NumPad4:
          participantNumber = 4;
          break;
        case Key.D5:
        case Key.NumPad5:
          participantNumber = 5;
          break;
        case Key.D6:
        case Key.NumPad6:
          participantNumber = 6;
          break;
        case Key.D7:
        case Key.NumPad7:
          participantNumber = 7;
          break;
        case Key.D8:
        case Key.NumPad8:
          participantNumber = 8;
          break;
      }

      // Raise the menu.
      if (participantNumber > 0 && grdParticipantsTable.Children.Count >= participantNumber)
      {
        ((ParticipantControl) grdParticipantsTable.Children[participantNumber - 1]).BtnMenu_OnClick(null, null);
      }
    }

    /// <summary>
    /// Uses the same key-to-number mapping as SeeParticipant and allows the command only when that
    /// many rows exist.
    /// </summary>
    private void CanSeeParticipant(object sender, CanExecuteRoutedEventArgs e)
    {
      // Find participant number.
      var participantNumber = 0;

      switch (((KeyGesture)((RoutedUICommand)e.Command).InputGestures[0]).Key)
      {
        case Key.D1:
        case Key.NumPad1:
          participantNumber = 1;
          break;
        case Key.D2:
        case Key.NumPad2:
          participantNumber = 2;
          break;
        case Key.D3:
        case Key.NumPad3:
          participantNumber = 3;
          break;
        case Key.D4:
        case Key.NumPad4:
          participantNumber = 4;
          break;
        case Key.D5:
        case Key.NumPad5:
          participantNumber = 5;
          break;
        case Key.D6:
        case Key.NumPad6:
          participantNumber = 6;
          break;
        case Key.D7:
        case Key.NumPad7:
          participantNumber = 7;
          break;
        case Key.D8:
        case Key.NumPad8:
          participantNumber = 8;
          break;
      }
      e.CanExecute = (participantNumber >0 && grdParticipantsTable.Children.Count >= participantNumber);
    }

    /// <summary>
    /// Runs when the email form is submitted and sends the entered email with the "Submit"
    /// discriminator.
    /// </summary>
    private void ModerationLegacyUiRequestAccepted(object sender, string email)
    {
      SenderDiscriminator = "Submit";
      RequestBecomeModerator?.Invoke(this, email);
    }

    private void ModerationLegacyUiRequestCancel(object sender, EventArgs eventArgs)
    {
      // Hides the form without raising any request.
      moderatorAskEmail.Visibility = Visibility.Hidden;
    }
  }
}
