/*
 * A WPF user control for entering an address as up to 15 characters, typed, passed in by callers
 * or pasted, and for showing the user's name and avatar. Characters go through ProcessKeyEntry,
 * which filters them, to ProcessKeyChar, which edits the shared _currentIp; ShowIp then copies
 * that into TxtIp4. Button_Click reads the entry as a hexadecimal number and raises IpEntered with
 * its dotted IPv4 form, while a paste raises IpEntered with the raw text once it reaches the
 * length cap. Several members queue their UI work on the dispatcher, so the screen changes after
 * the call returns, not during it.
 */
using System;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Intel.Alrovel.Common.Utils;
using Intel.Alrovel.UiControls.Client.Display;

namespace Intel.Alrovel.UiControls.Client.Connection
{
    /// <summary>
    /// Interaction logic for HexPinPad.xaml
    /// </summary>
    public partial class HexPinPad : UserControl
    {
        /// <summary>
        /// Raised with a dotted IPv4 string from Button_Click, or with the unconverted pasted text
        /// from PasteCommandInvoked.
        /// </summary>
        public event EventHandler<string> IpEntered;

        public event EventHandler ShowSettings;

        public string Ip
        {
            get { return _currentIp; }
            // The field is set at once, but TxtIp4 is updated only when the queued ShowIp runs on
            // the dispatcher.
            set
            {
                _currentIp = value;
                Dispatcher.BeginInvoke(new Action(() => { ShowIp(); }));
            }
        }

        public Visibility ErrorMessageVisibility
        {
            get { return ErrorMessage.Visibility; }
            set {  ErrorMessage.Visibility = value; }
        }

        public string ErrorMessageContent
        {
            set {  ErrorMessage.Content = value; }
        }

        public void SendKeyEntry(string key)
        { 
            Console.WriteLine(key);
            ProcessKeyEntry(key);
        }

        private EasterEgg easterEggWindow = new EasterEgg();
        private string _currentIp = "";

        private int _maxIpChars = 15;

        public HexPinPad(SettingsInfo settingsInfo)
        {
            InitializeComponent();
            IsVisibleChanged += MyControl_IsVisibleChanged;
            DataContext = this;

            UserNameTextBox.Text = settingsInfo.UserName;
            // Uses the stored initials as they are. SettingsUpdated instead falls back to
            // GetNameIcon when the initials are empty.
            ImgAvatar.Source = BytesHelper.BytesToAvatar(settingsInfo.UserAvatar, settingsInfo.Initials);
        }

        public void SettingsUpdated(SettingsInfo settingsInfo)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                UserNameTextBox.Text = settingsInfo.UserName;
                ImgAvatar.Source = BytesHelper.BytesToAvatar(settingsInfo.UserAvatar, GetNameIcon(settingsInfo.UserName, settingsInfo.Initials));
            }));
        }

        /// <summary>
        /// Non-empty initials win. Otherwise the first letters of at most two space-separated words
        /// are used, upper-cased, so "blue river tech" gives "BR". An empty name, or any exception,
        /// gives "?".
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

                var initialsStringBuilder = new StringBuilder("");

                // Split the name into words based on spaces
                var words = participantName.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                foreach (var word in words)
                {
                    // Get the first letter of each word and add it to the initials string
                    initialsStringBuilder.Append(word[0].ToString().ToUpper());

                    if (initialsStringBuilder.Length == 2)
                    {
                        return initialsStringBuilder.ToString();
                    }
                }

                return initialsStringBuilder.ToString();
            }
            catch
            {
                return "?";
            }
        }
        /// <summary>
        /// Each character of the string is checked on its own. Letters, digits, '.', backspace and
        /// Escape pass the filter, and everything else is dropped without notice.
        /// </summary>
        public void ProcessKeyEntry(string key)
        {
            foreach (var keyEntry in key)
            {
                // Allowed Backspace and Escape chars
                if ((char.IsLetterOrDigit(keyEntry) ||
                     keyEntry == '.' ||
                     keyEntry == '\b' ||
                     keyEntry == '\u001B'))
                {
                    ProcessKeyChar(keyEntry);
                }
            }
        }

        public void ClearIp()
        {
            _currentIp = string.Empty;
            ShowIp();
        }

        /// <summary>
        /// Runs on every visibility change, including when the control is hidden, so that key input
        /// goes to this control.
        /// </summary>
        public void MyControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Focusable = true;
            Keyboard.Focus(this);
        }

        public void SetGrdChooseHubIsVisible(bool isVisible)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The flag is inverted: true hides the IP controls. Hidden still reserves their
                // layout space.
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

        public void PasteCommandInvoked(object sender, ExecutedRoutedEventArgs e)
        {
            var clipBoardData = Clipboard.GetText().Trim().ToUpper();
            
            // Keeps at most the first _maxIpChars characters. An empty clipboard leaves the current entry
            // unchanged. Pasted text bypasses the key filter.
            _currentIp = clipBoardData.Length > _maxIpChars ? clipBoardData.Substring(0, _maxIpChars) : (clipBoardData.Length == 0 ? _currentIp : clipBoardData);

            ShowIp();

            // Only a paste that fills all 15 characters raises IpEntered on its own. Shorter
            // entries wait for Button_Click.
            if (_currentIp.Length == _maxIpChars)
            {
                IpEntered?.Invoke(this, _currentIp);
            }
        }

        private void ProcessKeyChar(char key)
        {
            switch (key)
            {
                case '\b':
                    {
                        if (_currentIp.Length > 0)
                        {
                            // Removes the last character. On an empty entry nothing changes.
                            _currentIp = _currentIp.Substring(0, _currentIp.Length - 1);
                        }
                        break;
                    }
                case '\u001B':
                    {
                        _currentIp = string.Empty;
                        break;
                    }
                default:
                {
                    // Characters past the cap are ignored. The whole entry is upper-cased after
                    // each append.
                    if (_currentIp.Length < _maxIpChars)
                    {
                        _currentIp += key.ToString();
                        _currentIp = _currentIp.ToUpper();
                    }
                    break;
                }
            }

            ShowIp();
        }

        private void ShowIp()
        {
            TxtIp4.Text = _currentIp;
        }

        private void SettingsButton_OnClick(object sender, RoutedEventArgs e)
        {
            ShowSettings?.Invoke(this, EventArgs.Empty);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Matched against the upper-cased entry. It opens a new EasterEgg window and clears
            // the entry instead of raising IpEntered.
            if (_currentIp == "CAMPFI")
            {
                easterEggWindow = new EasterEgg();
                easterEggWindow.Show();
                ClearIp();
                return;
            }

            long hexValue;

            try
            {
                // An empty or non-hex entry, such as one holding letters past F, throws here and
                // the click is ignored without any message.
                hexValue = long.Parse(_currentIp, System.Globalization.NumberStyles.HexNumber);
            }
            catch
            {
                return;
            }

            // IPAddress(long) accepts only values from 0 to 0xFFFFFFFF, so larger values are
            // rejected here before the constructor can throw.
            if (hexValue < 0 || hexValue > 0xFFFFFFFFL)
            {
                return;
            }

            var ipHex = new IPAddress(hexValue);
            IpEntered?.Invoke(this, ipHex.ToString());
        }
    }
}
