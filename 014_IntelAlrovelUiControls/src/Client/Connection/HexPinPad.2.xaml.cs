using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using Intel.Alrovel.UiControls.Client.Display;
using Intel.Alrovel.Common.Utils;
using Intel.Alrovel.UiControls.Hub.Display;
using Intel.Alrovel.UiControls.Lang;

namespace Intel.Alrovel.UiControls.Client.Connection
{
    /// <summary>
    /// Interaction logic for HexPinPad.xaml
    /// </summary>
    public partial class HexPinPad : UserControl
    {
        /// <summary>
        /// Occours when the current Ip address is completed
        /// </summary>
        public event EventHandler<string> IpEntered;
        public event EventHandler ShowSettings;

        /// <summary>
        /// Stores the current Ip Address
        /// </summary>
        private string _currentIp = "";

        /// <summary>
        /// Stores the maximum number of Ip chars for validation
        /// </summary>
        private int _maxIpChars = 15; // 000.000.000.000 = 15 max chars

        /// <summary>
        /// Setter and getter for the Ip Address
        /// </summary>
        public string Ip
        {
            // The setter stores the value at once but renders later on the UI thread, so Ip reads
            // back the new value before the text block shows it.
            get { return _currentIp; }
            set
            {
                _currentIp = value;
                Dispatcher.BeginInvoke(new Action(() =>
                                                  {
                                                      ShowIp();
                                                  }));
            }
        }

        /// <summary>
        /// Contructor for the HexPinPad class
        /// </summary>
        public HexPinPad(SettingsInfo settingsInfo)
        {
            InitializeComponent();
            IsVisibleChanged += MyControl_IsVisibleChanged;

            DataContext = this;
            UserNameTextBox.Text = settingsInfo.UserName;
            ImgAvatar.Source = settingsInfo.UserAvatar.BytesToAvatar(settingsInfo.Initials);
        }

        public Visibility ErrorMessageVisibility
        {
            get { return ErrorMessage.Visibility; }
            set { ErrorMessage.Visibility = value; }
        }

        public string ErrorMessageContent
        {
            set { ErrorMessage.Content = value; }
        }

        /// <summary>
        /// Processes key entered externally, such as via a keyboard
        /// </summary>
        /// <param name="key"> The entered key </param>
        public void SendKeyEntry(string key)
        {
            System.Console.WriteLine(key);
            ProcessKeyEntry(key);
        }

        /// <summary>
        /// Updates the user name and avatar from the given settings
        /// </summary>
        /// <param name="settingsInfo"> The updated settings </param>
        public void SettingsUpdated(SettingsInfo settingsInfo)
        {

            Dispatcher.BeginInvoke(new Action(() =>
            {
                UserNameTextBox.Text = settingsInfo.UserName;
                ImgAvatar.Source = settingsInfo.UserAvatar.BytesToAvatar(GetNameIcon(settingsInfo.UserName,
                    settingsInfo.Initials));
            }));
        }

        /// <summary>
        /// Initials win when present; an empty name gives "?", otherwise the first letters of up to
        /// two words, e.g. "ada  love lace" gives "AL".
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

            var logoText = new StringBuilder("");
            var nameParts = participantName.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string namePart in nameParts)
            {
                logoText.Append(namePart[0].ToString().ToUpper());
                if (logoText.Length == 2)
                {
                    return logoText.ToString();
                }
            }
            return logoText.ToString();
        }

        /// <summary>
        /// Processes a group of keys entered externally
        /// </summary>
        /// <param name="key"> A group of keys </param>
        public void ProcessKeyEntry(string key)
        {
            foreach (var c in key)
            {
                // Only letters, digits, '.', backspace and Escape (27) pass; any other character
                // in the group is dropped without effect.
                if ((char.IsLetterOrDigit(c) == true) || (c == '.') || (c == '\b') || (c == (char)27))
                {
                    ProcessKeyChar(c);
                }
            }
        }

        /// <summary>
        /// Clears all the entered numbers in the IpAddress
        /// </summary>
        public void ClearIp()
        {
            _currentIp = string.Empty;
            ShowIp();
        }

        public void MyControl_IsVisibleChanged(object sender,
                                               System.Windows.DependencyPropertyChangedEventArgs e)
        {
            Focusable = true;
            Keyboard.Focus(this);
        }

        public void SetGrdChooseHubIsVisible(bool isVisible)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Hides the entry controls while the hub chooser is shown, so the flag works the
                // reverse way to its name.
                GrdIpControls.Visibility = isVisible ? Visibility.Hidden : Visibility.Visible;
            }));
        }

        public void SetBttV4HubText(string hubName)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
            }));
        }

        public void ShowPeerToPeerOption()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
            }));
        }

        public void HidePeerToPeerOption()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
            }));
        }

        public void PasteCommandInvoked(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            string clipboardData = Clipboard.GetText().Trim().ToUpper();
            // Pasted text is trimmed, upper-cased and cut to 15 characters; an empty clipboard
            // keeps the current entry instead of clearing it.
            _currentIp = ((clipboardData.Length > _maxIpChars)
                              ? clipboardData.Substring(0, _maxIpChars)
                              : ((clipboardData.Length == 0) ? _currentIp : clipboardData));

            ShowIp();

            // Only a paste that fills all 15 characters raises IpEntered, and then with the raw
            // text, not a converted address.
            if (_currentIp.Length == _maxIpChars)
            {
                IpEntered?.Invoke(this, _currentIp);
            }
        }

        /// <summary>
        /// Processes keys and operations internally for real use cases
        /// </summary>
        /// <param name="key"></param>
        private void ProcessKeyChar(char key)
        {
            switch(key)
            {
                // Backspace operation
                case '\b':
                    if(_currentIp.Length > 0)
                    {
                        _currentIp = _currentIp.Substring(0, _currentIp.Length - 1);
                    }
                    break;

                // Clear operation
                case (char) 27:
                    _currentIp = string.Empty;
                    break;

                // Number
                default :
                    // Characters past 15 are ignored rather than restarting the entry, unlike the
                    // six-character PIN pad.
                    if (_currentIp.Length < _maxIpChars)
                    {
                        _currentIp=_currentIp + key;
                        _currentIp=_currentIp.ToUpper();
                    }
                    break;
            }

            ShowIp();
        }

        /// <summary>
        /// Renders the ip address in the UI
        /// </summary>
        private void ShowIp()
        {
            TxtIp4.Text = _currentIp;
        }    

        /// <summary>
        /// Called when the settings button is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SettingsButton_OnClick(object sender, RoutedEventArgs e)
        {
            ShowSettings?.Invoke(this, EventArgs.Empty);
        }

        private EasterEgg _easterEggWindow = new EasterEgg();

        /// <summary>
        /// Converts the entered hex value into an Ip address and reports it
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // This exact six-character entry opens a window instead of being parsed as an address.
            if (_currentIp == "CAMPFI")
            {
                _easterEggWindow = new EasterEgg();
                _easterEggWindow.Show();
                ClearIp();
            } 
            else
            {
                // The entry is read as hex into a 64-bit value; anything that does not parse or
                // exceeds 32 bits, including an empty entry, leaves the pad unchanged.
                if (!Int64.TryParse(_currentIp, NumberStyles.HexNumber, null, out long nonConvertedIp)
                    || nonConvertedIp < 0 || nonConvertedIp > 0xFFFFFFFF)
                {
                    // if it is not an ip, ignore 
                    return;
                }

                var ip = new IPAddress(nonConvertedIp);
                IpEntered?.Invoke(this, ip.ToString());
            }
        }
    }
}
