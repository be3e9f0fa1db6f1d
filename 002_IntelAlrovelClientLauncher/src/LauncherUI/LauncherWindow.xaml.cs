using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Intel.Alrovel.ClientLauncher.Core;
using Intel.Alrovel.UiControls.Client.Controls;
using Intel.Alrovel.UiControls.Client.Display;
using Intel.Alrovel.UiControls.Lang;
using Intel.Alrovel.Windows.Core.Context.Client;

namespace Intel.Alrovel.ClientLauncher.LauncherUI
{
    /// <summary>
    /// The launcher's window: one view per ClientLauncherUiState, the organization list and 014's
    /// Settings. Screen changes are queued on the dispatcher, so any thread may ask for them and they
    /// show in the order asked.
    /// </summary>
    public partial class LauncherWindow : Window, ILauncherUi, ILauncherUiProvider
    {
        private readonly SettingsPresenter _settingsPresenter = new SettingsPresenter();
        private readonly OrgSelectorPresenter _orgSelectorPresenter = new OrgSelectorPresenter();
        private Settings _settings;

        /// <summary>
        /// The last screen other than Settings, shown again when Settings closes.
        /// </summary>
        private ClientLauncherUiState _state;

        public event EventHandler<string> SettingsUpdated;
        public event EventHandler ShowSettings;
        public event EventHandler<bool> SilentVersionSelected;
        public event EventHandler<string> ConnectToOrganization;
        public event EventHandler<string> RemoveOrganization;

        public LauncherWindow()
        {
            InitializeComponent();
        }

        public ILauncherUi LauncherUi => this;

        public string Email
        {
            get => EmailTextBox.Text;
            set => EmailTextBox.Text = value;
        }

        /// <summary>
        /// Requests the pairing token for the e-mail in the field.
        /// </summary>
        public void SubmitInformation()
        {
            LauncherRunningContext.Instance.ManageGetAuthorizationTokenAnswer(Email);
        }

        public void UpdateUi(ClientLauncherUiState state, string title = null, string message = null)
        {
            Dispatcher.BeginInvoke((Action)(() =>
            {
                UIElement view;
                switch (state)
                {
                    case ClientLauncherUiState.Loading:
                        loadingText.Text = title ?? message ?? StringResources.U4_ClientInitialState_Loading;
                        view = loadingView;
                        break;
                    case ClientLauncherUiState.Email:
                        view = emailView;
                        break;
                    case ClientLauncherUiState.EmailPairingSucceeded:
                        view = emailPairingSucceededView;
                        break;
                    case ClientLauncherUiState.EmailPairingFailed:
                        view = emailPairingFailedView;
                        break;
                    case ClientLauncherUiState.ContactIt:
                        contactItTitle.Text = title;
                        contactItMessage.Text = message;
                        view = contactItView;
                        break;
                    case ClientLauncherUiState.DownloadingManifest:
                        if (message != null) downloadingText.Text = message;
                        view = downloadingManifestView;
                        break;
                    case ClientLauncherUiState.Settings:
                        view = SettingsLayer;
                        break;
                    default:
                        view = silentVersionRequestView;
                        break;
                }

                if (state != ClientLauncherUiState.Settings) _state = state;
                ShowView(view);
            }));
        }

        public void UpdateUiWithMultipleOrgs(List<Organization> organizations)
        {
            Dispatcher.BeginInvoke((Action)(() =>
            {
                OrganizationsListBox.Items.Clear();
                organizations?.ForEach(org => OrganizationsListBox.Items.Add(org));
                RemoveAllOrgsButton.Visibility = _settingsPresenter.GetRemoveAllOrgsButtonVisibility(organizations);
                ShowView(organizationsView);
            }));
        }

        public void UpdateDownloadBar(int progress)
        {
            Dispatcher.BeginInvoke((Action)(() => { DownloadProgressBar.Value = progress; }));
        }

        public void ResetDownloadBar()
        {
            Dispatcher.BeginInvoke((Action)(() => { DownloadProgressBar.Value = 0; }));
        }

        public void OnLauncherDone(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke((Action)Close);
        }

        /// <summary>
        /// Fills 014's Settings (made on first use, with the organization's privacy mode); its list
        /// holds the organizations this user may remove.
        /// </summary>
        public void LoadSettings(string rangerUrl, string version, string orgId, string orgName, string supportLink)
        {
            if (_settings == null)
            {
                _settings = new Settings(ClientCoreRuntimeContext.Instance.PrivacyMode);
                _settings.SettingsUpdated += (sender, e) => SettingsUpdated?.Invoke(this, e.SettingsInformation.ServerUrl);
                _settings.SettingsRestored += (sender, e) => SettingsUpdated?.Invoke(this, null);
                _settings.RemoveOrganization += (sender, id) => RemoveOrganization?.Invoke(this, id);
                _settings.SettingsClosed += (sender, e) => UpdateUi(_state);
                _settings.CloseClient += (sender, e) => Close();
                SettingsLayer.Children.Add(_settings);
            }

            var organizations = ClientCoreRuntimeContext.Instance.DeviceInfo.OrgConnectionsInRegistry
                .Where(org => org.IsDeleteAllowed)
                .Select(org => new Organization { OrganizationId = org.OrgId.ToString(), OrganizationName = org.OrgName, IsDeleteAllowed = true });
            _settings.LoadSettings(new SettingsInfo
            {
                ServerUrl = rangerUrl,
                AboutVersion = Version.Parse(version),
                EnterpriseId = orgId,
                OrgName = orgName,
                SupportLink = supportLink,
                OrganizationList = new Collection<Organization>(organizations.ToList())
            });
        }

        /// <summary>
        /// True when the e-mail field holds an address.
        /// </summary>
        public bool GetCurrentUiSettings()
        {
            return !string.IsNullOrWhiteSpace(Email);
        }

        private void ShowView(UIElement view)
        {
            foreach (UIElement child in grdContent.Children)
            {
                child.Visibility = child == view ? Visibility.Visible : Visibility.Hidden;
            }

            // Settings show the chosen organization: there is none on the configuration-needed and organization-list screens.
            settingsIcon.Visibility = ClientCoreRuntimeContext.Instance.DeviceInfo?.OrgConnectionInfo == null ? Visibility.Collapsed : Visibility.Visible;
        }

        private void SettingsIcon_OnShowSettings(object sender, EventArgs e)
        {
            ShowSettings?.Invoke(this, EventArgs.Empty);
        }

        private void SubmitButton_OnClick(object sender, RoutedEventArgs e)
        {
            UpdateUi(ClientLauncherUiState.Loading);
            SubmitInformation();
        }

        private void SilentVersionButton_OnClick(object sender, RoutedEventArgs e)
        {
            SilentVersionSelected?.Invoke(this, (string)((Button)sender).Tag == "True");
        }

        private void OrganizationsListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var organization = OrganizationsListBox.SelectedItem as Organization;
            RemoveOrgButton.Visibility = _orgSelectorPresenter.GetRemoveOrgButtonVisibility(organization);
            ConnectButton.IsEnabled = organization != null;
        }

        private void ConnectButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (OrganizationsListBox.SelectedItem is Organization organization)
            {
                UpdateUi(ClientLauncherUiState.Loading);
                ConnectToOrganization?.Invoke(this, organization.OrganizationId);
            }
        }

        private void RemoveOrgButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (OrganizationsListBox.SelectedItem is Organization organization)
            {
                RemoveOrganizations(new[] { organization });
            }
        }

        private void RemoveAllOrgsButton_OnClick(object sender, RoutedEventArgs e)
        {
            RemoveOrganizations(OrganizationsListBox.Items.OfType<Organization>().Where(org => org.IsDeleteAllowed).ToList());
        }

        /// <summary>
        /// As in 014's Settings, the launcher closes once no organization is left.
        /// </summary>
        private void RemoveOrganizations(IEnumerable<Organization> organizations)
        {
            foreach (var organization in organizations)
            {
                RemoveOrganization?.Invoke(this, organization.OrganizationId);
                OrganizationsListBox.Items.Remove(organization);
            }

            RemoveAllOrgsButton.Visibility = _settingsPresenter.GetRemoveAllOrgsButtonVisibility(OrganizationsListBox.Items.OfType<Organization>().ToList());
            if (OrganizationsListBox.Items.Count == 0)
            {
                Close();
            }
        }
    }
}
