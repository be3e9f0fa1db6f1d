using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Utils;
using Intel.Alrovel.UiControls.Client.Controls;
using Intel.Alrovel.UiControls.Common.PopUps;
using Intel.Alrovel.UiControls.Common.Presenters;
using Intel.Alrovel.UiControls.Lang;
using Intel.Alrovel.Utilities.Extension;
using Microsoft.Win32;

namespace Intel.Alrovel.UiControls.Client.Display;

public class Settings : UserControl, IComponentConnector
{
	private readonly string _privacyFaqsUrl = "https://www.vendor.example/alrovel-privacyFAQ";

	private readonly string _privacyUrl = "https://www.vendor.example/privacy";

	private readonly AboutWindowPopUp _aboutWindowPopUp = new AboutWindowPopUp();

	private MessagePopUpTwoActions _confirmationUnpairPopUp;

	private SettingsInfo _currentSettingsInfo;

	private readonly SettingsPresenter _settingsPresenter;

	private readonly PrivacyMode _mode;

	private string _orgToRemove;

	private readonly bool _disableAutoDiscoverySetInLocalMachine;

	internal Viewbox CloseSettingsView;

	internal Button CloseButton;

	internal Viewbox CloseOrgView;

	internal Button CloseOrgButton;

	internal Grid OrgsView;

	internal ListBox OrgsListBox;

	internal Button CancelButton;

	internal Button UnPairAllOrgsButton;

	internal Grid SettingsView;

	internal TextBox Title;

	internal Grid TabContainer;

	internal Button btnProfile;

	internal Button btnAdvance;

	internal ScrollViewer UiProfile;

	internal Border Mask;

	internal Image ImgAvatar;

	internal Button UpdatePhotoButton;

	internal TextBox lblUserName;

	internal TextBox UserNameTextBox;

	internal TextBox lblInitials;

	internal TextBox InitialsTextBox;

	internal CheckBox cbShowPresentationBorder;

	internal CheckBox cbSeparateViewingWindow;

	internal CheckBox cbP2PAllowConnections;

	internal Button btnSupportLink;

	internal Grid grdAdvance;

	internal CheckBox cbAutomatic;

	internal TextBox LblServer;

	internal TextBox lblOrgId;

	internal TextBox lblOrgName;

	internal CheckBox cbCollectData;

	internal CheckBox cbEnableDebugLog;

	internal Button UnPairButton;

	internal Button RestoreValues;

	internal Button SaveSettingsButton;

	private bool _contentLoaded;

	private SettingsInfo CurrentSettingsInfo
	{
		get
		{
			_currentSettingsInfo.UserName = UserNameTextBox.Text;
			_currentSettingsInfo.Initials = InitialsTextBox.Text;
			bool showPresentationBorder;
			bool? num;
			if (cbShowPresentationBorder.IsChecked.HasValue)
			{
				num = cbShowPresentationBorder.IsChecked;
				bool valueOrDefault = num.GetValueOrDefault();
				showPresentationBorder = valueOrDefault == true;
			}
			else
			{
				showPresentationBorder = false;
			}
			_currentSettingsInfo.ShowPresentationBorder = showPresentationBorder;
			bool separateViewingWindow;
			if (cbSeparateViewingWindow.IsChecked.HasValue)
			{
				num = cbSeparateViewingWindow.IsChecked;
				bool valueOrDefault2 = num.GetValueOrDefault();
				separateViewingWindow = valueOrDefault2 == true;
			}
			else
			{
				separateViewingWindow = false;
			}
			_currentSettingsInfo.SeparateViewingWindow = separateViewingWindow;
			bool p2PAllowConnections;
			if (cbP2PAllowConnections.IsChecked.HasValue)
			{
				num = cbP2PAllowConnections.IsChecked;
				bool valueOrDefault3 = num.GetValueOrDefault();
				p2PAllowConnections = valueOrDefault3 == true;
			}
			else
			{
				p2PAllowConnections = false;
			}
			_currentSettingsInfo.P2PAllowConnections = p2PAllowConnections;
			_currentSettingsInfo.DisableAutoDiscovery = !cbAutomatic.IsChecked.HasValue || !cbAutomatic.IsChecked.Value;
			bool enableDebugLog;
			if (cbEnableDebugLog.IsChecked.HasValue)
			{
				num = cbEnableDebugLog.IsChecked;
				bool valueOrDefault4 = num.GetValueOrDefault();
				enableDebugLog = valueOrDefault4 == true;
			}
			else
			{
				enableDebugLog = false;
			}
			_currentSettingsInfo.EnableDebugLog = enableDebugLog;
			bool collectAndSendAnonymousData;
			if (cbCollectData.IsChecked.HasValue)
			{
				num = cbCollectData.IsChecked;
				bool valueOrDefault5 = num.GetValueOrDefault();
				collectAndSendAnonymousData = valueOrDefault5 == true;
			}
			else
			{
				collectAndSendAnonymousData = false;
			}
			_currentSettingsInfo.CollectAndSendAnonymousData = collectAndSendAnonymousData;
			return _currentSettingsInfo;
		}
		set
		{
			_currentSettingsInfo = value;
			UserNameTextBox.Text = _currentSettingsInfo.UserName;
			if (_currentSettingsInfo.OrganizationList != null)
			{
				OrgsListBox.Items.Clear();
				foreach (Organization organization in _currentSettingsInfo.OrganizationList)
				{
					if (!string.IsNullOrEmpty(organization.OrganizationName))
					{
						OrgsListBox.Items.Add(new ListBoxItem
						{
							Content = organization.OrganizationName,
							Tag = organization
						});
					}
				}
				UnPairAllOrgsButton.Visibility = _settingsPresenter.GetRemoveAllOrgsButtonVisibility(_currentSettingsInfo.OrganizationList.ToList());
			}
			InitialsTextBox.Text = GetNameIcon(_currentSettingsInfo.UserName, _currentSettingsInfo.Initials);
			ImgAvatar.Source = _currentSettingsInfo.UserAvatar.BytesToAvatar(GetNameIcon(_currentSettingsInfo.UserName, _currentSettingsInfo.Initials));
			LblServer.Text = _currentSettingsInfo.ServerUrl;
			lblOrgId.Text = _currentSettingsInfo.EnterpriseId;
			cbCollectData.IsChecked = _currentSettingsInfo.CollectAndSendAnonymousData;
			lblOrgName.Text = _currentSettingsInfo.OrgName;
			_aboutWindowPopUp.Version = _currentSettingsInfo.AboutVersion.ToString();
			cbShowPresentationBorder.IsChecked = _currentSettingsInfo.ShowPresentationBorder;
			cbSeparateViewingWindow.IsChecked = _currentSettingsInfo.SeparateViewingWindow;
			cbP2PAllowConnections.IsChecked = _currentSettingsInfo.P2PAllowConnections;
			cbAutomatic.IsChecked = !_currentSettingsInfo.DisableAutoDiscovery;
			cbEnableDebugLog.IsChecked = _currentSettingsInfo.EnableDebugLog;
			if (string.IsNullOrEmpty(_currentSettingsInfo.SupportLink) || !ValidateHttpsUri(_currentSettingsInfo.SupportLink))
			{
				btnSupportLink.Visibility = Visibility.Hidden;
			}
		}
	}

	public event EventHandler<SettingsEventArgs> SettingsUpdated;

	public event EventHandler<string> RemoveOrganization;

	public event EventHandler CloseClient;

	public event EventHandler SettingsClosed;

	public event EventHandler SettingsRestored;

	public Settings(PrivacyMode mode, bool disableAutoDiscoverySetInLocalMachine)
	{
		InitializeComponent();
		_mode = mode;
		_disableAutoDiscoverySetInLocalMachine = disableAutoDiscoverySetInLocalMachine;
		_settingsPresenter = new SettingsPresenter();
	}

	public void LoadSettings(SettingsInfo settingsInfo)
	{
		Application.Current.Dispatcher.BeginInvoke((Action)delegate
		{
			CurrentSettingsInfo = settingsInfo;
			SaveSettingsButton.IsEnabled = false;
			base.Visibility = Visibility.Visible;
			ChangePrivacyCheckbox();
			ChangeAutomaticCheckboxVisibility();
		});
	}

	public void LoadSettings(SettingsInfo settingsInfo, bool saveEnabled)
	{
		Application.Current.Dispatcher.BeginInvoke((Action)delegate
		{
			CurrentSettingsInfo = settingsInfo;
			SaveSettingsButton.IsEnabled = saveEnabled;
			base.Visibility = Visibility.Visible;
			ChangePrivacyCheckbox();
			ChangeAutomaticCheckboxVisibility();
		});
	}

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
			StringBuilder stringBuilder = new StringBuilder("");
			string[] array = participantName.Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < array.Length; i++)
			{
				stringBuilder.Append(array[i][0].ToString().ToUpper());
				if (stringBuilder.Length == 2)
				{
					break;
				}
			}
			return stringBuilder.ToString();
		}
		catch
		{
			return "?";
		}
	}

	private void ChangePrivacyCheckbox()
	{
		cbCollectData.Visibility = ((_mode == PrivacyMode.ThirdPartiesEnabled) ? Visibility.Visible : Visibility.Collapsed);
	}

	private void ChangeAutomaticCheckboxVisibility()
	{
		cbAutomatic.Visibility = (_disableAutoDiscoverySetInLocalMachine ? Visibility.Collapsed : Visibility.Visible);
	}

	private void OnTextChanged(object sender, TextChangedEventArgs e)
	{
		SaveSettingsButton.IsEnabled = true;
	}

	private void OnChecked(object sender, RoutedEventArgs e)
	{
		SaveSettingsButton.IsEnabled = true;
	}

	private void SaveSettingsButton_OnClick(object sender, RoutedEventArgs e)
	{
		SettingsEventArgs args = new SettingsEventArgs
		{
			SettingsInformation = CurrentSettingsInfo
		};
		SaveSettingsButton.IsEnabled = false;
		this.SettingsUpdated?.Invoke(this, args);
	}

	private void CloseButton_OnClick(object sender, RoutedEventArgs e)
	{
		base.Visibility = Visibility.Hidden;
		CloseSettingsLayer();
		CurrentSettingsInfo.ClearProperties();
		SaveSettingsButton.IsEnabled = false;
		SettingsView.Visibility = Visibility.Visible;
		OrgsView.Visibility = Visibility.Collapsed;
		CloseSettingsView.Visibility = Visibility.Visible;
		CloseOrgView.Visibility = Visibility.Collapsed;
		this.SettingsClosed?.Invoke(this, EventArgs.Empty);
	}

	private void CloseSettingsLayer()
	{
		try
		{
			Grid obj = ((Window.GetWindow(this)?.FindName("SettingsLayer")) as Grid);
			if (obj != null)
			{
				obj.Visibility = Visibility.Hidden;
			}
		}
		catch
		{
		}
	}

	private void UpdatePhotoButton_Click(object sender, RoutedEventArgs e)
	{
		OpenFileDialog openFileDialog = new OpenFileDialog();
		openFileDialog.Filter = "Image Files (*.png, *.jpg)|*.png;*.jpg";
		if (openFileDialog.ShowDialog() == true)
		{
			try
			{
				byte[] array = openFileDialog.FileName.FileToImageBytesScaled();
				ImgAvatar.Source = array.BytesToAvatar("");
				CurrentSettingsInfo.UserAvatar = array;
				SaveSettingsButton.IsEnabled = true;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}
	}

	private void RestoreValues_Click(object sender, RoutedEventArgs e)
	{
		SaveSettingsButton.IsEnabled = true;
		this.SettingsRestored?.SafeInvokeAsync(this, EventArgs.Empty);
	}

	private void GoToAbout(object sender, RoutedEventArgs e)
	{
		if (!_aboutWindowPopUp.IsVisible)
		{
			_aboutWindowPopUp.Show();
		}
	}

	private void GoToIntelPrivacyNotice(object sender, RoutedEventArgs e)
	{
		try
		{
			CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
			Assembly assembly = typeof(Connection.RangerConnection).Assembly;
			string privacyUrl = new ResourceManager("Intel.Alrovel.UiControls.Lang.StringResources", assembly).GetString("U4_PrivacyStatement_Url", currentCulture);
			if (string.IsNullOrEmpty(privacyUrl))
			{
				privacyUrl = _privacyUrl;
			}
			if (!privacyUrl.Contains("https://"))
			{
				privacyUrl = "https://" + privacyUrl;
			}
			if (!string.IsNullOrEmpty(privacyUrl) && ValidateHttpsUri(privacyUrl))
			{
				Process.Start(privacyUrl);
			}
		}
		catch
		{
		}
	}

	private void GoToIntelPrivacyFaq(object sender, RoutedEventArgs e)
	{
		try
		{
			CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
			Assembly assembly = typeof(Connection.RangerConnection).Assembly;
			string privacyUrl = new ResourceManager("Intel.Alrovel.UiControls.Lang.StringResources", assembly).GetString("U4_Settings_PrivacyFAQsURL", currentCulture);
			if (string.IsNullOrEmpty(privacyUrl))
			{
				privacyUrl = _privacyFaqsUrl;
			}
			if (!privacyUrl.Contains("https://"))
			{
				privacyUrl = "https://" + privacyUrl;
			}
			if (!string.IsNullOrEmpty(privacyUrl) && ValidateHttpsUri(privacyUrl))
			{
				Process.Start(privacyUrl);
			}
		}
		catch
		{
		}
	}

	private void GoToSupportLink(object sender, RoutedEventArgs e)
	{
		Process.Start(CurrentSettingsInfo.SupportLink);
	}

	private bool ValidateHttpsUri(string uri)
	{
		if (Uri.TryCreate(uri, UriKind.Absolute, out var result) && result.Scheme == Uri.UriSchemeHttps)
		{
			return true;
		}
		return false;
	}

	private void UnPair(object sender, RoutedEventArgs e)
	{
		SettingsView.Visibility = Visibility.Collapsed;
		OrgsView.Visibility = Visibility.Visible;
		CloseSettingsView.Visibility = Visibility.Collapsed;
		CloseOrgView.Visibility = Visibility.Visible;
	}

	private void btnProfile_Click(object sender, RoutedEventArgs e)
	{
		UiProfile.Visibility = Visibility.Visible;
		grdAdvance.Visibility = Visibility.Collapsed;
		btnProfile.Tag = "True";
		btnAdvance.Tag = "False";
	}

	private void btnAdvance_Click(object sender, RoutedEventArgs e)
	{
		UiProfile.Visibility = Visibility.Collapsed;
		grdAdvance.Visibility = Visibility.Visible;
		btnProfile.Tag = "False";
		btnAdvance.Tag = "True";
	}

	private void CancelButton_Click(object sender, RoutedEventArgs e)
	{
		SettingsView.Visibility = Visibility.Visible;
		OrgsView.Visibility = Visibility.Collapsed;
		CloseSettingsView.Visibility = Visibility.Visible;
		CloseOrgView.Visibility = Visibility.Collapsed;
	}

	private void ConfirmUnPairPopUp(object sender, RoutedEventArgs e)
	{
		_confirmationUnpairPopUp = new MessagePopUpTwoActions(Lang.StringResources.U4_MultiOrg_MultiOrgRemoveSingleOrg, MessagePupUpTwoActionsType.YesNo);
		if (sender is OrgSelectionButton orgSelectionButton)
		{
			Organization tag = orgSelectionButton.Tag;
			_orgToRemove = tag.OrganizationId;
			_confirmationUnpairPopUp.Positive += UnPairOrgButton_Click;
			_confirmationUnpairPopUp.Negative += CloseConfirmationUnPairPopUp;
			_confirmationUnpairPopUp.Show();
		}
	}

	private void ConfirmUnPairAllPopUp(object sender, RoutedEventArgs e)
	{
		_confirmationUnpairPopUp = new MessagePopUpTwoActions(Lang.StringResources.U4_MultiOrg_MultiOrgRemoveAllOrgs, MessagePupUpTwoActionsType.YesNo);
		_confirmationUnpairPopUp.Positive += UnPairAllOrgsButton_Click;
		_confirmationUnpairPopUp.Negative += CloseConfirmationUnPairPopUp;
		_confirmationUnpairPopUp.Show();
	}

	private void CloseConfirmationUnPairPopUp(object sender, EventArgs e)
	{
		_confirmationUnpairPopUp?.Hide();
	}

	private List<Organization> GetOrganizations()
	{
		List<Organization> list = new List<Organization>();
		foreach (ListBoxItem item in OrgsListBox.Items)
		{
			Organization item2 = (Organization)item.Tag;
			list.Add(item2);
		}
		return list;
	}

	private void UnPairAllOrgsButton_Click(object sender, EventArgs e)
	{
		foreach (ListBoxItem item in OrgsListBox.Items.Cast<ListBoxItem>().ToList())
		{
			Organization organization = (Organization)item.Tag;
			if (organization.IsDeleteAllowed)
			{
				this.RemoveOrganization?.Invoke(this, organization.OrganizationId);
				OrgsListBox.Items.Remove(item);
			}
		}
		if (OrgsListBox.Items.Count == 0)
		{
			this.CloseClient?.Invoke(this, null);
		}
		List<Organization> organizations = GetOrganizations();
		UnPairAllOrgsButton.Visibility = _settingsPresenter.GetRemoveAllOrgsButtonVisibility(organizations);
	}

	private void UnPairOrgButton_Click(object sender, EventArgs e)
	{
		try
		{
			string organizationId = _orgToRemove;
			foreach (ListBoxItem item in OrgsListBox.Items)
			{
				if (((Organization)item.Tag).OrganizationId == organizationId)
				{
					OrgsListBox.Items.Remove(item);
					break;
				}
			}
			this.RemoveOrganization?.Invoke(this, organizationId);
			if (OrgsListBox.Items.Count == 0)
			{
				this.CloseClient?.Invoke(this, null);
			}
			List<Organization> organizations = GetOrganizations();
			UnPairAllOrgsButton.Visibility = _settingsPresenter.GetRemoveAllOrgsButtonVisibility(organizations);
			_orgToRemove = null;
		}
		catch
		{
		}
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
	public void InitializeComponent()
	{
		if (!_contentLoaded)
		{
			_contentLoaded = true;
			Uri resourceLocator = new Uri("/Intel.Alrovel.UiControls;component/client/display/settings.xaml", UriKind.Relative);
			Application.LoadComponent(this, resourceLocator);
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
	void IComponentConnector.Connect(int connectionId, object target)
	{
		switch (connectionId)
		{
		case 1:
			CloseSettingsView = (Viewbox)target;
			break;
		case 2:
			CloseButton = (Button)target;
			CloseButton.Click += CloseButton_OnClick;
			break;
		case 3:
			CloseOrgView = (Viewbox)target;
			break;
		case 4:
			CloseOrgButton = (Button)target;
			CloseOrgButton.Click += CancelButton_Click;
			break;
		case 5:
			OrgsView = (Grid)target;
			break;
		case 6:
			OrgsListBox = (ListBox)target;
			break;
		case 7:
			CancelButton = (Button)target;
			CancelButton.Click += CancelButton_Click;
			break;
		case 8:
			UnPairAllOrgsButton = (Button)target;
			UnPairAllOrgsButton.Click += ConfirmUnPairAllPopUp;
			break;
		case 9:
			SettingsView = (Grid)target;
			break;
		case 10:
			Title = (TextBox)target;
			break;
		case 11:
			TabContainer = (Grid)target;
			break;
		case 12:
			btnProfile = (Button)target;
			btnProfile.Click += btnProfile_Click;
			btnProfile.GotFocus += btnProfile_Click;
			break;
		case 13:
			btnAdvance = (Button)target;
			btnAdvance.Click += btnAdvance_Click;
			btnAdvance.GotFocus += btnAdvance_Click;
			break;
		case 14:
			UiProfile = (ScrollViewer)target;
			break;
		case 15:
			Mask = (Border)target;
			break;
		case 16:
			ImgAvatar = (Image)target;
			break;
		case 17:
			UpdatePhotoButton = (Button)target;
			UpdatePhotoButton.Click += UpdatePhotoButton_Click;
			break;
		case 18:
			lblUserName = (TextBox)target;
			break;
		case 19:
			UserNameTextBox = (TextBox)target;
			UserNameTextBox.TextChanged += OnTextChanged;
			break;
		case 20:
			lblInitials = (TextBox)target;
			break;
		case 21:
			InitialsTextBox = (TextBox)target;
			InitialsTextBox.TextChanged += OnTextChanged;
			break;
		case 22:
			cbShowPresentationBorder = (CheckBox)target;
			cbShowPresentationBorder.Checked += OnChecked;
			cbShowPresentationBorder.Unchecked += OnChecked;
			break;
		case 23:
			cbSeparateViewingWindow = (CheckBox)target;
			cbSeparateViewingWindow.Checked += OnChecked;
			cbSeparateViewingWindow.Unchecked += OnChecked;
			break;
		case 24:
			cbP2PAllowConnections = (CheckBox)target;
			cbP2PAllowConnections.Checked += OnChecked;
			cbP2PAllowConnections.Unchecked += OnChecked;
			break;
		case 25:
			((Button)target).Click += GoToAbout;
			break;
		case 26:
			btnSupportLink = (Button)target;
			btnSupportLink.Click += GoToSupportLink;
			break;
		case 27:
			((Button)target).Click += GoToIntelPrivacyNotice;
			break;
		case 28:
			((Button)target).Click += GoToIntelPrivacyFaq;
			break;
		case 29:
			grdAdvance = (Grid)target;
			break;
		case 30:
			cbAutomatic = (CheckBox)target;
			cbAutomatic.Checked += OnChecked;
			cbAutomatic.Unchecked += OnChecked;
			break;
		case 31:
			LblServer = (TextBox)target;
			break;
		case 32:
			lblOrgId = (TextBox)target;
			break;
		case 33:
			lblOrgName = (TextBox)target;
			break;
		case 34:
			cbCollectData = (CheckBox)target;
			cbCollectData.Checked += OnChecked;
			cbCollectData.Unchecked += OnChecked;
			break;
		case 35:
			cbEnableDebugLog = (CheckBox)target;
			cbEnableDebugLog.Checked += OnChecked;
			cbEnableDebugLog.Unchecked += OnChecked;
			break;
		case 36:
			UnPairButton = (Button)target;
			UnPairButton.Click += UnPair;
			break;
		case 37:
			RestoreValues = (Button)target;
			RestoreValues.Click += RestoreValues_Click;
			break;
		case 38:
			SaveSettingsButton = (Button)target;
			SaveSettingsButton.Click += SaveSettingsButton_OnClick;
			break;
		default:
			_contentLoaded = true;
			break;
		}
	}
}
