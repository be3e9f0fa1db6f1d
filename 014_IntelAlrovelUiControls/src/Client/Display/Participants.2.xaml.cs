/*
 * Maintains the participants panel: one ParticipantControl row per user in grdParticipantsTable,
 * with the local user first and everyone else in SortedSet order. The mode stored by
 * UpdateModerationMode and the local role taken from the user list decide which role radio
 * buttons, disconnect buttons, the become-moderator button and the lock and end-session buttons
 * are shown or enabled. UpdateModerationMode should therefore run before the list is built,
 * because the rows read the stored mode and _selfId rather than the arguments passed later. Clicks
 * on the rows, the lock button and the email form are passed on as this control's own events, and
 * SetCommands adds Ctrl+L and Ctrl+1..8 hotkeys that act on the same buttons and rows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Intel.Alrovel.Common.Commands;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.HotKeys.Client;
using System.Windows;
using System.Windows.Input;
using Intel.Alrovel.Common.Sessions;
using Intel.Alrovel.Common.HotKeys;
using System.Windows.Controls;
using Intel.Alrovel.UiControls.Lang;

namespace Intel.Alrovel.UiControls.Client.Display
{
    public partial class Participants
    {
        /// <summary>
        /// Held while the lock button's handler is detached, its check state set and the handler
        /// reattached, so the lock and unlock updates queued on the dispatcher do not interleave.
        /// </summary>
        private readonly object _sync = new object();

        /// <summary>
        /// Id of the local user, set by UpdateModerationMode and UserConnected; used to leave the
        /// own row out of ordering and out of role-button enabling.
        /// </summary>
        private Guid _selfId;

        public PairingMode PairingMode { get; set; }

        /// <summary>
        /// True when constructed without a moderator token; SetAskEmailVisibility shows the email
        /// form only while this stays true.
        /// </summary>
        public bool AskEmailModeratorLegacy { get; set; }

        /// <summary>
        /// Changed only by UpdateModerationMode; until then it holds the enum's default value.
        /// </summary>
        private ModerationMode _moderationMode;
        /// <summary>
        /// Role of the local user, refreshed from their own entry in UpdateParticipantList and
        /// UserChanged; it decides whether other rows' role and disconnect buttons are usable and
        /// whether lock and end-session show.
        /// </summary>
        private ModerationRole _myRole;


        /// <summary>
        /// Appended to each row's radio GroupName; WPF makes radio buttons sharing a GroupName
        /// mutually exclusive, so a fresh number per row keeps checking one row from unchecking the
        /// others. It is never reset, even when the table is cleared.
        /// </summary>
        private int _groupId;

        /// <summary>
        /// Set by DisableRequestModeratorButton outside code pairing; nothing here clears it, and
        /// in AskMeetingOwner mode it turns the become-moderator button off.
        /// </summary>
        private bool _becomeModeratorDisabled;

        public event EventHandler<Guid> ParticipantSelected;
        public event EventHandler ParticipantsClosed;
        public event EventHandler<string> RequestBecomeModerator;
        public event EventHandler<UserRoleEventArgs> RequestAssignRoleToUser;
        public event EventHandler<UserInfo> DisconnectUserEvent;
        public event EventHandler<bool> LockStatusUpdate;
        public event EventHandler RequestEndSession;

        public ModerationMode ModerationMode
        {
            get { return _moderationMode; }
        }

        /// <summary>
        /// Set to "Become" or "Submit" just before RequestBecomeModerator is raised, so handlers
        /// can tell whether the request came from the button or from the email form.
        /// </summary>
        public string SenderDiscriminator { get; set; }

        public Participants(bool alreadyHaveModeratorToken)
        {
            // The email form is offered only to a user who does not already hold a moderator
            // token.
            AskEmailModeratorLegacy = !alreadyHaveModeratorToken;

            InitializeComponent();

            // Queues an uncheck of the lock button with its handler detached, so LockStatusUpdate
            // is not raised during construction.
            CleanLockUi();

            SizeChanged += MyUserControl_SizeChanged;

            // Stays hidden until the first UpdateParticipantList makes the panel visible.
            Visibility = Visibility.Hidden;

            //Subscribe to events
            moderatorAskEmail.RequestAccepted += ModerationLegacyUiRequestAccepted;
            moderatorAskEmail.RequestCancel += ModerationLegacyUiRequestCancel;
        }

        /// <summary>
        /// Work is queued on the UI thread, so this returns before the rows exist. The local user's
        /// row is added first and the rest follow in the order of UserInfo's comparer; an entry the
        /// comparer rates equal to one already in the set is dropped by SortedSet.
        /// </summary>
        public void UpdateParticipantList(Collection<UserInfo> participants, Guid userId, ModerationMode moderationMode, bool thereIsAModerator)
        {
            // get ui thread
            Dispatcher.BeginInvoke((Action)(() =>
            {
                //add myself at beginning

                SortedSet<UserInfo> ordered = new SortedSet<UserInfo>();

                // Rows are rebuilt from scratch each time, while _groupId keeps counting so group
                // names stay distinct.
                grdParticipantsTable.Children.Clear();
                foreach (UserInfo p in participants)
                    if (userId.Equals(p.Id))
                    {
                        AddParticipant(p, moderationMode, thereIsAModerator);
                        // The own row was built just above with the previous role, but every other
                        // row below is built after _myRole has been refreshed here, which is why
                        // the own entry is handled first.
                        _myRole = p.ModeratorRole;
                    }
                    else
                    {
                        ordered.Add(p);
                    }

                foreach (UserInfo participant in ordered)
                {
                    AddParticipant(participant, moderationMode, thereIsAModerator);
                }

                // Runs after all rows exist so that visibility follows the local role just read.
                UpdateLockAndEndSessionButton(_myRole, thereIsAModerator);

                Visibility = Visibility.Visible;

                UpdateBecomeModeratorButton(_moderationMode, thereIsAModerator);

            }));
            // return to calling thread
        }

        public void CleanLockUi()
        {
            OnSessionUnlock(this, EventArgs.Empty);
        }

        /// <summary>
        /// AskModerator shows an enabled button only while nobody moderates. AskMeetingOwner hides
        /// it from a moderator; for anyone else it is shown and enabled unless
        /// _becomeModeratorDisabled is set, in which case only IsEnabled is cleared and visibility
        /// is left as it was. Any other mode collapses it.
        /// </summary>
        private void UpdateBecomeModeratorButton(ModerationMode moderationMode, bool thereIsAModerator)
        {
            switch (moderationMode)
            {
                case ModerationMode.AskModerator:
                    CmdBecomeModerator.Content = StringResources.U4_Participants_BecomeModerator;
                    CmdBecomeModerator.IsEnabled = true;
                    CmdBecomeModerator.Visibility = thereIsAModerator
                        ? Visibility.Collapsed
                        : Visibility.Visible;
                    return;
                case ModerationMode.AskMeetingOwner:
                    {
                        switch (_myRole)
                        {
                            case ModerationRole.Moderator:
                                CmdBecomeModerator.Visibility = Visibility.Collapsed;
                                break;
                            default:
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

                        }
                        break;
                    }
                default:
                    CmdBecomeModerator.Visibility = Visibility.Collapsed;
                    return;
            }
        }

        /// <summary>
        /// Appends a row. Its role buttons start disabled, and UpdateParticipantsControls then
        /// enables them on other users' rows when the local user is a moderator; the own row keeps
        /// them disabled.
        /// </summary>
        private void AddParticipant(UserInfo participant, ModerationMode moderationMode, bool thereIsAModerator)
        {
            ParticipantControl btnParticipant = new ParticipantControl(participant, _myRole);

            // Resource text plus the counter, e.g. a counter of 3 gives that text followed by "3",
            // shared by this row's three radio buttons only.
            btnParticipant.RadGuest.GroupName = string.Concat(StringResources.U4_Participants_Group, _groupId);
            btnParticipant.RadModerator.GroupName = string.Concat(StringResources.U4_Participants_Group, _groupId);
            btnParticipant.RadPresenter.GroupName = string.Concat(StringResources.U4_Participants_Group, _groupId);
            _groupId++;

            btnParticipant.RoleRequestedForUser += OnRoleRequestedForUser;

            btnParticipant.DisconnectUserEvent += BtnParticipantOnDisconnectUserEvent;

            grdParticipantsTable.Children.Add(btnParticipant);

            //disable these buttons by default
            btnParticipant.RadGuest.IsEnabled = false;
            btnParticipant.RadModerator.IsEnabled = false;
            btnParticipant.RadPresenter.IsEnabled = false;

            UpdateParticipantsControls(btnParticipant, _moderationMode, thereIsAModerator);
        }

        /// <summary>
        /// Same setup as AddParticipant, but the row is placed at the given child index instead of
        /// at the end.
        /// </summary>
        private void InsertParticipant(UserInfo participant, ModerationMode moderationMode, bool thereIsAModerator, int index)
        {
            ParticipantControl btnParticipant = new ParticipantControl(participant, _myRole);

            btnParticipant.RadGuest.GroupName = string.Concat(StringResources.U4_Participants_Group, _groupId);
            btnParticipant.RadModerator.GroupName = string.Concat(StringResources.U4_Participants_Group, _groupId);
            btnParticipant.RadPresenter.GroupName = string.Concat(StringResources.U4_Participants_Group, _groupId);
            _groupId++;

            btnParticipant.RoleRequestedForUser += OnRoleRequestedForUser;
            btnParticipant.DisconnectUserEvent += BtnParticipantOnDisconnectUserEvent;

            grdParticipantsTable.Children.Insert(index, btnParticipant);

            //disable these buttons by default
            btnParticipant.RadGuest.IsEnabled = false;
            btnParticipant.RadModerator.IsEnabled = false;
            btnParticipant.RadPresenter.IsEnabled = false;


            UpdateParticipantsControls(btnParticipant, _moderationMode, thereIsAModerator);
        }

        /// <summary>
        /// The position is computed before _selfId is replaced, so the existing rows are filtered
        /// with the previously stored id. A result of -1 means append at the end.
        /// </summary>
        public void UserConnected(UserInfo userInfo, bool thereIsAModerator, Guid myGuid)
        {
            int index = GetIndexOfNewUser(userInfo);
            _selfId = myGuid;
            index = (index == -1) ? grdParticipantsTable.Children.Count : index;

            InsertParticipant(userInfo, _moderationMode, thereIsAModerator, index);
        }

        /// <summary>
        /// Collects every row except the local user's into a sorted set, adds the newcomer and
        /// returns its rank plus one, because the own row sits at index 0. Example: rows self, A, C
        /// and a newcomer B that sorts between them gives the set {A, B, C}; B is found at i=1, so
        /// it is inserted at 2, right after A. With no other rows it returns -1 so the caller
        /// appends.
        /// </summary>
        private int GetIndexOfNewUser(UserInfo userInfo)
        {
            SortedSet<UserInfo> ordered = new SortedSet<UserInfo>();

            foreach (var child in grdParticipantsTable.Children)
            {
                var p = child as ParticipantControl;
                if (p != null && !p.User.Id.Equals(_selfId))
                    ordered.Add(p.User);
            }

            if (ordered.Count == 0)
                return -1;
            ordered.Add(userInfo);

            int i = 0;
            foreach (UserInfo participant in ordered)
            {
                // Matches by Id rather than by the comparer, so the newcomer is found even if its
                // sort key equals another user's.
                if(participant.Id == userInfo.Id)
                    return i+1;
                i++;
            }
            return -1;
        }

        /// <summary>
        /// Updates the matching row's checked role and details. If that row is the local user,
        /// _myRole changes too, so afterwards the lock, end-session and become-moderator buttons
        /// and every row's controls are re-evaluated.
        /// </summary>
        public void UserChanged(UserInfo userInfo, bool thereIsAModerator)
        {
            foreach (var child in grdParticipantsTable.Children)
            {
                var participantControl = child as ParticipantControl;
                if (participantControl != null && participantControl.User.Id == userInfo.Id)
                {
                    if (_selfId == userInfo.Id)
                        _myRole = userInfo.ModeratorRole;

                    switch (userInfo.ModeratorRole)
                    {
                        case ModerationRole.Audience:
                            participantControl.RadGuest.IsChecked = true;
                            break;
                        case ModerationRole.Moderator:
                            participantControl.RadModerator.IsChecked = true;
                            break;
                        case ModerationRole.Presenter:
                            participantControl.RadPresenter.IsChecked = true;
                            break;
                    }

                    participantControl.SetUpParticipant(userInfo);
                }
            }

            UpdateLockAndEndSessionButton(_myRole, thereIsAModerator);

            UpdateBecomeModeratorButton(_moderationMode, thereIsAModerator);

            // Every child is cast straight to ParticipantControl here, so any other child type in
            // the grid would throw InvalidCastException.
            foreach (ParticipantControl btnParticipant in grdParticipantsTable.Children)
            {
                UpdateParticipantsControls(btnParticipant, _moderationMode, thereIsAModerator);
            }
        }

        /// <summary>
        /// Mode decides whether the three role buttons show: AskModerator only once a moderator
        /// exists, AskMeetingOwner always, other modes never. The local role then decides enabling
        /// on others' rows, and the user's own role decides which button is checked.
        /// </summary>
        private void UpdateParticipantsControls(ParticipantControl btnParticipant, ModerationMode moderationMode,
            bool thereIsAModerator)
        {
            switch (moderationMode)
            {
                case ModerationMode.AskModerator:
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
                case ModerationMode.AskMeetingOwner:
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

            //disable guest button for guest and presenter
            if (!btnParticipant.User.Id.Equals(_selfId))
            {
                btnParticipant.RadGuest.IsEnabled = _myRole == ModerationRole.Moderator;
                btnParticipant.RadModerator.IsEnabled = _myRole == ModerationRole.Moderator;
                btnParticipant.RadPresenter.IsEnabled = _myRole == ModerationRole.Moderator;
                btnParticipant.btnDiconnect.Visibility = thereIsAModerator ?
                    _myRole == ModerationRole.Moderator ? Visibility.Visible : Visibility.Collapsed
                        : Visibility.Visible;
            }

            //overwrite whatever was set before
            switch (btnParticipant.User.ModeratorRole)
            {
                case ModerationRole.Audience:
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
        /// Only stores the mode and id and sets the button's visibility; existing rows are not
        /// redrawn until the next list update, connect or change.
        /// </summary>
        public void UpdateModerationMode(ModerationMode moderationMode, Guid selfId)
        {
            switch (moderationMode)
            {
                case ModerationMode.AskModerator:
                case ModerationMode.AskMeetingOwner:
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
        /// Under code pairing the flag is left alone, yet the button is still refreshed with the
        /// current mode.
        /// </summary>
        public void DisableRequestModeratorButton(bool thereIsAModerator)
        {
            if (PairingMode != PairingMode.Code)
                _becomeModeratorDisabled = true;

            UpdateBecomeModeratorButton(_moderationMode, thereIsAModerator);
        }

        /// <summary>
        /// Finds the first row with the user's Id and removes it after the loop ends, since
        /// removing during enumeration of Children would throw. An unknown user leaves the table
        /// unchanged.
        /// </summary>
        public void UserDisconnected(UserInfo userInfo)
        {
            ParticipantControl control = null;
            foreach (var child in grdParticipantsTable.Children)
            {
                var p = child as ParticipantControl;
                if (p != null && p.User.Id == userInfo.Id)
                {
                    control = p;
                    break;
                }
            }

            if (control != null)
            {
                grdParticipantsTable.Children.Remove(control);
            }
        }

        /// <summary>
        /// Removes every row but leaves _groupId and _myRole as they are.
        /// </summary>
        public void RemoveUsers()
        {
            grdParticipantsTable.Children.Clear();
        }

        /// <summary>
        /// Shows a lock that was reported from elsewhere: the Checked handler is detached while
        /// IsChecked is set, so LockStatusUpdate is not raised back and the button is not disabled.
        /// </summary>
        public void OnSessionLock(object sender, EventArgs e)
        {
            // get ui thread
            Dispatcher.BeginInvoke((Action)(() =>
            {
                lock (_sync)
                {
                    LockStatusButton.Checked -= LockStatusButton_OnChecked;
                    LockStatusButton.IsChecked = true;
                    LockStatusButton.Checked += LockStatusButton_OnChecked;

                    LockStatusButton.Focus();
                }

            }));
            // return to calling thread
        }

        /// <summary>
        /// Same pattern for unlock, detaching LockStatusButton_OnChecked from Unchecked. Focus is
        /// skipped when the sender is a Participants, which is the case for CleanLockUi.
        /// </summary>
        public void OnSessionUnlock(object sender, EventArgs e)
        {
            // get ui thread
            Dispatcher.BeginInvoke((Action)(() =>
            {
                lock (_sync)
                {
                    LockStatusButton.Unchecked -= LockStatusButton_OnChecked;
                    LockStatusButton.IsChecked = false;
                    LockStatusButton.Unchecked += LockStatusButton_OnChecked;

                    //Cleanup on UI only, not calling Checked/Unchecked handlers, assumes sender set the flag for Controlling Device
                    if (!(sender is Participants))
                    {
                        LockStatusButton.Focus();
                    }
                }
            }));
            // return to calling thread
        }

        /// <summary>
        /// Registers Ctrl+L to toggle the lock button and eight view hotkeys, each with both a
        /// top-row digit and a numpad digit.
        /// </summary>
        public void SetCommands(IClientHotKeysManager clientHotKeysManager, Guid displayViewId)
        {
            HotKeyRegisterStatus status = clientHotKeysManager.RegisterHotKey("Lock Session", "Lock Session", this.GetType(),
                (sender, args) =>
                {
                    // With the handlers attached, toggling IsChecked goes through
                    // LockStatusButton_OnChecked just like a click.
                    LockStatusButton.IsChecked = !LockStatusButton.IsChecked;
                },
                (sender, args) =>
                {
                    args.CanExecute = true;
                },
                new KeyModifierKeysPair(System.Windows.Input.Key.L, ModifierKeys.Control)).Status;

            // Relies on D1..D8 and NumPad1..NumPad8 being consecutive in WPF's Key enum: number 0
            // gives D1 and NumPad1, number 7 gives D8 and NumPad8.
            for (int number = 0; number < 8; number++)
            {
                status = clientHotKeysManager.RegisterHotKey(String.Format("View participant {0}", number + 1), String.Format("View participant {0}", number + 1), this.GetType(),
                    SeeParticipant,
                    CanSeeParticipant,
                    new KeyModifierKeysPair(Key.D1 + number, ModifierKeys.Control), new KeyModifierKeysPair(Key.NumPad1 + number, ModifierKeys.Control)).Status;
            }
        }

        /// <summary>
        /// Re-enables the lock button that LockStatusButton_OnChecked disables while it waits for
        /// the new state.
        /// </summary>
        public void EnableLockSessionControl()
        {
            Dispatcher.BeginInvoke((Action)(() => LockStatusButton.IsEnabled = true));
        }

        /// <summary>
        /// Acts only for code pairing in AskMeetingOwner mode when no moderator token was held. If
        /// the form was just submitted, the flag is reset and the form hidden; otherwise the form
        /// is shown. A call after a submit therefore closes it, and the next call opens it again.
        /// </summary>
        public void SetAskEmailVisibility()
        {
            if (PairingMode == PairingMode.Code && ModerationMode == ModerationMode.AskMeetingOwner && AskEmailModeratorLegacy)
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    if (moderatorAskEmail.SubmitWasClicked)
                    {
                        moderatorAskEmail.SubmitWasClicked = false;
                        moderatorAskEmail.Visibility = Visibility.Hidden;
                        return;
                    }
                    moderatorAskEmail.Visibility = Visibility.Visible;
                }));
        }

        /// <summary>
        /// Requires the hosting window to contain a Grid named ParticipantsLayer; if none is found,
        /// the null from the as-cast is dereferenced.
        /// </summary>
        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Collapsed;
            (Window.GetWindow(this).FindName("ParticipantsLayer") as Grid).Visibility = Visibility.Collapsed;
            ParticipantsClosed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The IsEnabled check keeps a disabled button from raising the request. An empty string
        /// marks a request that carries no email, and the email form is then considered.
        /// </summary>
        private void CmdBecomeModerator_OnClick(object sender, RoutedEventArgs e)
        {
            if (!CmdBecomeModerator.IsEnabled)
                return;
            SenderDiscriminator = "Become";
            RequestBecomeModerator?.Invoke(this, string.Empty);
            SetAskEmailVisibility();
        }

        private void OnRoleRequestedForUser(object sender, UserRoleEventArgs args)
        {
            RequestAssignRoleToUser?.Invoke(this, args);
        }

        /// <summary>
        /// Disables the button until EnableLockSessionControl is called; an indeterminate check
        /// state is reported as false.
        /// </summary>
        private void LockStatusButton_OnChecked(object sender, RoutedEventArgs e)
        {
            // Temporarily prevent state update until PPT send new state or before the connection lost
            LockStatusButton.IsEnabled = false;
            LockStatusUpdate?.Invoke(this, LockStatusButton.IsChecked ?? false);
        }

        /// <summary>
        /// Raises the request first, then queues an uncheck of the lock button without raising
        /// LockStatusUpdate.
        /// </summary>
        private void EndSessionButton_OnClick(object sender, RoutedEventArgs e)
        {
            RequestEndSession?.Invoke(this, EventArgs.Empty);
            CleanLockUi();
        }

        private void BtnParticipantOnDisconnectUserEvent(object sender, UserInfo userInfo)
        {
            DisconnectUserEvent?.Invoke(this, userInfo);
        }

        /// <summary>
        /// The null check lets the handler do nothing while the table field is unset. Empty search
        /// text shows every row; otherwise a row shows when the name contains the text
        /// case-insensitively under the current culture, e.g. "an" matches "Ann" and "Dan".
        /// Non-participant children are skipped.
        /// </summary>
        private void TextBoxBase_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (grdParticipantsTable != null)
                foreach (var x in grdParticipantsTable.Children)
                {
                    var participant = x as ParticipantControl;

                    if (participant != null)
                        if (TxtSearch.Text.Equals(""))
                        {
                            participant.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            participant.Visibility =
                                participant.User.Name.CaseInsensitiveContains(TxtSearch.Text,
                                    StringComparison.CurrentCultureIgnoreCase)
                                    ? Visibility.Visible
                                    : Visibility.Collapsed;
                        }
                }
        }

        /// <summary>
        /// The command is always allowed.
        /// </summary>
        private void CanLockStatusCommandOccurInvoked(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// AskModerator with a moderator present, or AskMeetingOwner in any case, shows lock and
        /// end-session only when the local role is neither Audience nor Presenter. AskModerator
        /// with no moderator, and every other mode, always show them.
        /// </summary>
        private void UpdateLockAndEndSessionButton(ModerationRole moderatedRole, bool thereIsAModerator)
        {
            switch (_moderationMode)
            {
                case ModerationMode.AskModerator:
                    if (thereIsAModerator)
                    {
                        switch (moderatedRole)
                        {
                            case ModerationRole.Audience:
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
                case ModerationMode.AskMeetingOwner:
                    switch (moderatedRole)
                    {
                        case ModerationRole.Audience:
                        case ModerationRole.Presenter:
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

        /// <summary>
        /// Lock and end-session are always shown or hidden together.
        /// </summary>
        private void SetLockAndSessionControlsVisibility(Visibility visibility)
        {
            LockStatusButton.Visibility = visibility;
            EndSessionButton.Visibility = visibility;
        }

        private void MyUserControl_SizeChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Reads the key from the first input gesture of the invoked command, so e.Command must be
        /// a RoutedUICommand whose first gesture is a KeyGesture. The digit picks a row by child
        /// index, so Ctrl+1 is the local user's row, and rows hidden by the search still count.
        /// </summary>
        private void SeeParticipant(object sender, ExecutedRoutedEventArgs e)
        {
            //Logic for ctrl+1..8
            int num = 0;
            switch (((KeyGesture) (((RoutedUICommand) e.Command).InputGestures[0])).Key)
            {
                case Key.D1:
                case Key.NumPad1:
                    num = 1;
                    break;
                case Key.D2:
                case Key.NumPad2:
                    num = 2;
                    break;
                case Key.D3:
                case Key.NumPad3:
                    num = 3;
                    break;
                case Key.D4:
                case Key.NumPad4:
                    num = 4;
                    break;
                case Key.D5:
                case Key.NumPad5:
                    num = 5;
                    break;
                case Key.D6:
                case Key.NumPad6:
                    num = 6;
                    break;
                case Key.D7:
                case Key.NumPad7:
                    num = 7;
                    break;
                case Key.D8:
                case Key.NumPad8:
                    num = 8;
                    break;
            }
            // Index num-1 maps the one-based digit onto the zero-based children, e.g. Ctrl+3 opens
            // Children[2].
            if (num > 0 && grdParticipantsTable.Children.Count >= num)
            {
                var participant = ((ParticipantControl)grdParticipantsTable.Children[num - 1]);
                participant.BtnMenu_OnClick(null, null);
            }
        }

        /// <summary>
        /// Same key mapping as SeeParticipant; the command is allowed only when that many rows
        /// exist, e.g. with 3 rows Ctrl+4 gives 4 &gt; 3 and is disabled.
        /// </summary>
        private void CanSeeParticipant(object sender, CanExecuteRoutedEventArgs e)
        {
            //Logic for ctrl+1..8
            int num = 0;
            switch (((KeyGesture)(((RoutedUICommand)e.Command).InputGestures[0])).Key)
            {
                case Key.D1:
                case Key.NumPad1:
                    num = 1;
                    break;
                case Key.D2:
                case Key.NumPad2:
                    num = 2;
                    break;
                case Key.D3:
                case Key.NumPad3:
                    num = 3;
                    break;
                case Key.D4:
                case Key.NumPad4:
                    num = 4;
                    break;
                case Key.D5:
                case Key.NumPad5:
                    num = 5;
                    break;
                case Key.D6:
                case Key.NumPad6:
                    num = 6;
                    break;
                case Key.D7:
                case Key.NumPad7:
                    num = 7;
                    break;
                case Key.D8:
                case Key.NumPad8:
                    num = 8;
                    break;
            }
            e.CanExecute = (num > 0) && (grdParticipantsTable.Children.Count >= num);


        }

        /// <summary>
        /// Raised with the email typed into the form, marked "Submit" so handlers can tell it apart
        /// from the button path.
        /// </summary>
        private void ModerationLegacyUiRequestAccepted(object sender, string email)
        {
            SenderDiscriminator = "Submit";
            RequestBecomeModerator?.Invoke(this, email);
        }

        /// <summary>
        /// Only hides the form; SubmitWasClicked is not touched, so the next SetAskEmailVisibility
        /// shows it again.
        /// </summary>
        private void ModerationLegacyUiRequestCancel(object sender, EventArgs eventArgs)
        {
            moderatorAskEmail.Visibility = Visibility.Hidden;
        }
    }

    /// <summary>
    /// Holds the substring test used by the search box filter.
    /// </summary>
    public static class Extensions
    {
        public static bool CaseInsensitiveContains(this string text, string value,
            StringComparison stringComparison = StringComparison.CurrentCultureIgnoreCase)
        {
            // IndexOf returns 0 for an empty value, so an empty search term counts as a match.
            return text.IndexOf(value, stringComparison) >= 0;
        }
    }
}
