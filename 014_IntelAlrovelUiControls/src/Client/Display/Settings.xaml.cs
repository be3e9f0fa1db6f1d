/*
 * A settings panel that shows a SettingsInfo in text boxes, checkboxes and an organization list,
 * and reports what the user does through events instead of saving anything itself. LoadSettings
 * fills the controls through the CurrentSettingsInfo setter and shows the panel. Reading that
 * property copies the control values back into the same object, so saving, changing the photo and
 * closing all work on one shared instance. Edits enable the Save button, and Save hands the object
 * to SettingsUpdated. A second pane lists organizations with their ids stored in item Tags.
 * Removing one or all of them goes through a yes/no popup, raises RemoveOrganization for each id,
 * and raises CloseClient once the list is empty.
 */
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Utils;
using Intel.Alrovel.UiControls.Common;
using Intel.Alrovel.UiControls.Common.Presenters;
using Intel.Alrovel.UiControls.Common.PopUps;
using Intel.Alrovel.UiControls.Lang;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Intel.Alrovel.UiControls.Client.Display
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings
    {
        public event EventHandler<SettingsEventArgs> SettingsUpdated;
        /// <summary>
        /// The payload is an organization id taken from a list item's Tag.
        /// </summary>
        public event EventHandler<string> RemoveOrganization;
        /// <summary>
        /// Raised with null arguments once no organizations remain.
        /// </summary>
        public event EventHandler CloseClient;
        public event EventHandler SettingsClosed;
        public event EventHandler SettingsRestored;

        #region Properties, Members and constants

        /// <summary>
        /// Replaced by a new popup on each confirmation request, so the close handler only hides
        /// the most recent one.
        /// </summary>
        private MessagePopUpTwoActions _confirmationUnpairPopUp;

        /// <summary>
        /// The getter is not read-only: it writes the current control values into the stored object
        /// and returns that same instance. A checkbox whose IsChecked is null counts as false.
        /// </summary>
        private SettingsInfo CurrentSettingsInfo
        {
            get
            {
                _currentSettingsInfo.UserName = UserNameTextBox.Text;
                _currentSettingsInfo.Initials = InitialsTextBox.Text;
                _currentSettingsInfo.ShowPresentationBorder = cbShowPresentationBorder.IsChecked != null && (bool)cbShowPresentationBorder.IsChecked;
                _currentSettingsInfo.SeparateViewingWindow = cbSeparateViewingWindow.IsChecked != null && (bool)cbSeparateViewingWindow.IsChecked;
                _currentSettingsInfo.P2PAllowConnections = cbP2PAllowConnections.IsChecked != null && (bool)cbP2PAllowConnections.IsChecked;
                _currentSettingsInfo.EnableDebugLog = cbEnableDebugLog.IsChecked != null && (bool)cbEnableDebugLog.IsChecked;
                _currentSettingsInfo.CollectAndSendAnonymousData = cbCollectData.IsChecked != null && (bool)cbCollectData.IsChecked;
                return _currentSettingsInfo;
            }
            set
            {
                _currentSettingsInfo = value;
                UserNameTextBox.Text = _currentSettingsInfo.UserName;
                // A null list leaves the existing items in place. Names that are empty are
                // skipped, and each item's Tag keeps the id that the unpair handlers read back
                // later.
                if (_currentSettingsInfo.OrganizationList != null)
                {
                    OrgsListBox.Items.Clear();
                    foreach (Organization org in _currentSettingsInfo.OrganizationList)
                    {
                        if(!string.IsNullOrEmpty(org.OrganizationName))
                        {
                            OrgsListBox.Items.Add(new ListBoxItem() { Content = org.OrganizationName, Tag = org.OrganizationId});
                        }
                    }
                }

                // Shows derived initials when none are stored, so the text box is never empty for
                // a named user.
                InitialsTextBox.Text = GetNameIcon(_currentSettingsInfo.UserName, _currentSettingsInfo.Initials);
                ImgAvatar.Source = BytesHelper.BytesToAvatar(_currentSettingsInfo.UserAvatar, GetNameIcon(_currentSettingsInfo.UserName, _currentSettingsInfo.Initials));
                LblServer.Text = _currentSettingsInfo.ServerUrl;
                lblOrgId.Text = _currentSettingsInfo.EnterpriseId;
                cbCollectData.IsChecked = _currentSettingsInfo.CollectAndSendAnonymousData;
                lblOrgName.Text = _currentSettingsInfo.OrgName;
                _aboutWindowPopUp.Version = _currentSettingsInfo.AboutVersion.ToString();
                cbShowPresentationBorder.IsChecked = _currentSettingsInfo.ShowPresentationBorder;
                cbSeparateViewingWindow.IsChecked = _currentSettingsInfo.SeparateViewingWindow;
                cbP2PAllowConnections.IsChecked = _currentSettingsInfo.P2PAllowConnections;
                cbEnableDebugLog.IsChecked = _currentSettingsInfo.EnableDebugLog;
                // The support button is hidden unless the link parses as an absolute https URI.
                if (string.IsNullOrEmpty(_currentSettingsInfo.SupportLink)||!ValidateHttpsUri(_currentSettingsInfo.SupportLink))
                {
                    btnSupportLink.Visibility = Visibility.Hidden;
                }
            }
        }


        private SettingsInfo _currentSettingsInfo;
        private readonly PrivacyMode _mode;
        private readonly Common.PopUps.AboutWindowPopUp _aboutWindowPopUp = new Common.PopUps.AboutWindowPopUp();
        private readonly string _privacyUrl = "https://www.vendor.example/privacy";

        /// <summary>
        /// Set by ConfirmUnPairPopUp and read and cleared by UnPairOrgButton_Click once the user
        /// confirms.
        /// </summary>
        private string _orgToRemove;
        #endregion

        #region Public Methods
        public Settings(PrivacyMode mode)
        {
            InitializeComponent();
            _mode = mode;
        }

        public void LoadSettings(SettingsInfo settingsInfo)
        {
            CurrentSettingsInfo = settingsInfo;
            // This is set after the controls are filled, so the state chosen here wins over any
            // change handler that filling them may have triggered.
            SaveSettingsButton.IsEnabled = false;
            Visibility = Visibility.Visible;
            ChangePrivacyCheckbox();
        }
        /// <summary>
        /// Same as the overload above, except the caller chooses whether Save starts enabled.
        /// </summary>
        public void LoadSettings(SettingsInfo settingsInfo, bool saveEnabled)
        {
            CurrentSettingsInfo = settingsInfo;
            SaveSettingsButton.IsEnabled = saveEnabled;
            Visibility = Visibility.Visible;
            ChangePrivacyCheckbox();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Stored initials win over the name. Otherwise the first letter of up to two non-empty
        /// words is uppercased, so "red  green blue" splits into "red", "", "green", "blue", the
        /// empty word is skipped, and the result is "RG". A one-word name gives a single letter,
        /// and a missing name gives "?".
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

            var result = new System.Text.StringBuilder("");
            string[] words = participantName.Split(' ');
            foreach (var word in words)
            {
                if (string.IsNullOrEmpty(word))
                {
                    continue;
                }
                result.Append(word[0].ToString().ToUpper());
                if (result.Length == 2)
                {
                    return result.ToString();
                }
            }
            return result.ToString();
        }
        /// <summary>
        /// In any other mode the checkbox is collapsed, but the getter still reads its value.
        /// </summary>
        private void ChangePrivacyCheckbox()
        {
            cbCollectData.Visibility = _mode == PrivacyMode.Everything ? Visibility.Visible : Visibility.Collapsed;
        }
        #endregion

        #region Events

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            SaveSettingsButton.IsEnabled = true;
        }

        private void OnChecked(object sender, RoutedEventArgs e)
        {
            SaveSettingsButton.IsEnabled = true;
        }

        /// <summary>
        /// Reading CurrentSettingsInfo here pulls the latest control values into the object before
        /// it is sent out.
        /// </summary>
        private void SaveSettingsButton_OnClick(object sender, RoutedEventArgs e)
        {
            var settingsEventArgs = new SettingsEventArgs
            {
                SettingsInformation = CurrentSettingsInfo
            };
            SaveSettingsButton.IsEnabled = false;
            SettingsUpdated?.Invoke(this, settingsEventArgs);
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Collapsed;
            CloseSettingsLayer();
            // This clears the same object that LoadSettings received and that SettingsUpdated
            // handed out, after the getter has first copied the control values into it.
            CurrentSettingsInfo.ClearProperties();
            SaveSettingsButton.IsEnabled = false;
            // Resets to the main settings pane so the next opening does not start on the
            // organizations pane.
            SettingsView.Visibility = Visibility.Visible;
            OrgsView.Visibility = Visibility.Hidden;
            CloseSettingsView.Visibility = Visibility.Visible;
            CloseOrgView.Visibility = Visibility.Hidden;
            SettingsClosed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Looks for an element named "SettingsLayer" in the host window. If there is no window or
        /// no such Grid, nothing changes, and any exception is swallowed.
        /// </summary>
        private void CloseSettingsLayer()
        {
            try
            {
                var settingsLayerGrid = Window.GetWindow(this)?.FindName("SettingsLayer") as Grid;
                if (settingsLayerGrid != null)
                {
                    settingsLayerGrid.Visibility = Visibility.Collapsed;
                }
            }
            catch
            {
                // ignored
            }
        }

        private void UpdatePhotoButton_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new OpenFileDialog
            {
                Filter = "Image Files (*.png, *.jpg)|*.png;*.jpg"
            };
            if (openFileDialog.ShowDialog() == true)
            {
                try
                {
                    // If loading the file fails, the message goes to the console and the avatar
                    // and settings stay as they were.
                    var binImage = BytesHelper.FileToImageBytesScaled(openFileDialog.FileName);
                    ImgAvatar.Source = BytesHelper.BytesToAvatar(binImage, "");
                    CurrentSettingsInfo.UserAvatar = binImage;
                    SaveSettingsButton.IsEnabled = true;
                }
                catch(Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }

        }

        /// <summary>
        /// Only enables Save and notifies listeners; this control does not reset any values itself.
        /// </summary>
        private void RestoreValues_Click(object sender, RoutedEventArgs e)
        {
            SaveSettingsButton.IsEnabled = true;
            SettingsRestored?.Invoke(this, EventArgs.Empty);
        }
        private void GoToAbout(object sender, RoutedEventArgs e)
        {
            // A single popup instance is reused, so repeated clicks do not open extra windows.
            if (!_aboutWindowPopUp.IsVisible)
            {
                _aboutWindowPopUp.Show();
            }
        }
        private void GoToIntelPrivacyNotice(object sender, RoutedEventArgs e)
        {
            try
            {
                // The URL is looked up for the current thread's culture in the assembly's string
                // resources. If no entry exists, the built-in default is used.
                var cultureInfo = Thread.CurrentThread.CurrentCulture;
                var assembly = typeof(Client.Connection.RangerConnection).Assembly;
                var resourceMan = new ResourceManager("Intel.Alrovel.UiControls.Lang.StringResources", assembly);
                var result = resourceMan.GetString("U4_PrivacyStatement_Url", cultureInfo);
                if (string.IsNullOrEmpty(result))
                {
                    result = _privacyUrl;
                }
                if (!result.Contains("https://"))
                {
                    result = "https://" + result;
                }
                if (!string.IsNullOrEmpty(result))
                {
                    if (!ValidateHttpsUri(result))
                    {
                        return;
                    }
                    Process.Start(result);
                }
            }
            catch
            {
                // ignored
            }

        }

        private void GoToSupportLink(object sender, RoutedEventArgs e)
        {
            Process.Start(CurrentSettingsInfo.SupportLink);
        }

        /// <summary>
        /// Relative URIs and any scheme other than https return false.
        /// </summary>
        private bool ValidateHttpsUri(string uri)
        {
            Uri outUri;
            if (Uri.TryCreate(uri, UriKind.Absolute, out outUri) && outUri.Scheme == Uri.UriSchemeHttps)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Switches to the organizations pane and its matching close button; CancelButton_Click
        /// reverses this.
        /// </summary>
        private void UnPair(object sender, RoutedEventArgs e)
        {
            SettingsView.Visibility = Visibility.Hidden;
            OrgsView.Visibility = Visibility.Visible;
            CloseSettingsView.Visibility = Visibility.Hidden;
            CloseOrgView.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The Tag strings mark which of the two tabs is selected.
        /// </summary>
        private void btnProfile_Click(object sender, RoutedEventArgs e)
        {
            UiProfile.Visibility = Visibility.Visible;
            grdAdvance.Visibility = Visibility.Hidden;
            btnProfile.Tag = "True";
            btnAdvance.Tag = "False";
        }

        private void btnAdvance_Click(object sender, RoutedEventArgs e)
        {
            UiProfile.Visibility = Visibility.Hidden;
            grdAdvance.Visibility = Visibility.Visible;
            btnProfile.Tag = "False";
            btnAdvance.Tag = "True";
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            SettingsView.Visibility = Visibility.Visible;
            OrgsView.Visibility = Visibility.Hidden;
            CloseSettingsView.Visibility = Visibility.Visible;
            CloseOrgView.Visibility = Visibility.Hidden;
        }
        private void ConfirmUnPairPopUp(object sender, RoutedEventArgs e)
        {
            _confirmationUnpairPopUp = new MessagePopUpTwoActions(StringResources.U4_MultiOrg_MultiOrgRemoveSingleOrg, MessagePupUpTwoActionsType.YesNo);

            // The organization id comes from the clicked button's Tag, so this handler is only
            // meant for buttons that carry one.
            Button button = (Button)sender;
            _orgToRemove = button.Tag as string;
            _confirmationUnpairPopUp.Positive += UnPairOrgButton_Click;
            _confirmationUnpairPopUp.Negative += CloseConfirmationUnPairPopUp;
            _confirmationUnpairPopUp.Show();
        }
        private void ConfirmUnPairAllPopUp(object sender, RoutedEventArgs e)
        {
            _confirmationUnpairPopUp = new MessagePopUpTwoActions(StringResources.U4_MultiOrg_MultiOrgRemoveAllOrgs, MessagePupUpTwoActionsType.YesNo);
            _confirmationUnpairPopUp.Positive += UnPairAllOrgsButton_Click;
            _confirmationUnpairPopUp.Negative += CloseConfirmationUnPairPopUp;
            _confirmationUnpairPopUp.Show();
        }
        private void CloseConfirmationUnPairPopUp(object sender, EventArgs e)
        {
            _confirmationUnpairPopUp?.Hide();
        }
        /// <summary>
        /// Raises RemoveOrganization once per listed id before the list is cleared, then asks for
        /// the client to close.
        /// </summary>
        private void UnPairAllOrgsButton_Click(object sender, EventArgs e)
        {
            foreach(ListBoxItem item in OrgsListBox.Items)
            {
                RemoveOrganization?.Invoke(this, (string)item.Tag);
            }
            OrgsListBox.Items.Clear();
            CloseClient?.Invoke(this, null);
        }
        private void UnPairOrgButton_Click(object sender, EventArgs e)
        {
            try
            {
                var orgToRemove = _orgToRemove;
                // Only the first matching item is removed. Breaking out right away keeps the
                // foreach from continuing over a collection it has just changed.
                foreach (ListBoxItem item in OrgsListBox.Items)
                {
                    if (((string)item.Tag) == orgToRemove)
                    {
                        OrgsListBox.Items.Remove(item);
                        break;
                    }
                }
                // The event is raised even when no listed item matched the id.
                RemoveOrganization?.Invoke(this, orgToRemove);
                if (OrgsListBox.Items.Count == 0)
                {
                    CloseClient?.Invoke(this, null);
                }
                _orgToRemove = null;
            }
            catch { }
        }

        #endregion
    }
}
