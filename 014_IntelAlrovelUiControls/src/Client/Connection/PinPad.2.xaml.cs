/*
 * Collects a six-character PIN from keyboard text input, the on-screen number buttons or the
 * clipboard, draws it one character per box, and reports a complete PIN through PinEntered. All
 * input paths either go through ProcessKeyChar or write _currentPin directly, and then call
 * ShowPin. So _currentPin is the only PIN state, and the six text boxes just mirror it. The
 * control also switches the hub-choice, peer-to-peer and guest-access panels and forwards button
 * clicks as events. Most of these setters post their work to the dispatcher, so callers on other
 * threads can use them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Intel.Alrovel.UiControls.Client.Display;
using Brushes = System.Windows.Media.Brushes;
using Intel.Alrovel.UiControls.Lang;
using Intel.Alrovel.Common.Display.Client;

namespace Intel.Alrovel.UiControls.Client.Connection
{
    /// <summary>
    /// This is the interface for the PinPad
    /// </summary>
    public interface IPinPadView
    {
        /// <summary>
        /// The allocated view for a selected display
        /// </summary>
        ClientDisplayView AllocatedView { get; set; }

        /// <summary>
        /// The PIN as currently typed; setting it replaces the entry and redraws the boxes later on
        /// the UI thread.
        /// </summary>
        string Pin { get; set; }

        Visibility ErrorMessageVisibility { get; set; }

        /// <summary>
        /// Write-only; PinPad puts the text into its error message element.
        /// </summary>
        string ErrorMessageContent { set; }

        void SendKeyEntry(string key);
        void SettingsUpdated(SettingsInfo settingsInfo);
        void ProcessKeyEntry(string key);
        void ClearPin();
        void SetGrdChooseHubIsVisible(bool isVisible);
        /// <summary>
        /// A null or blank hub name makes PinPad fall back to a localized default label.
        /// </summary>
        void SetBttV3HubText(string hubName);
        void SetBttV4HubText(string hubName);
        void ShowPeerToPeerOption();
        void HidePeerToPeerOption();
        void PasteCommandInvoked(object sender, ExecutedRoutedEventArgs e);
        void HostSessionCommandInvoked(object sender, ExecutedRoutedEventArgs e);
        void ShowGuestAccessMessages(bool isGuestAccess);

        event EventHandler<string> PinEntered;
        event EventHandler ShowSettings;
        event EventHandler ContinueOnV4;
        event EventHandler ChangeToV3Client;
        event EventHandler PeerToPeerSelected;
        
    }

    /// <summary>
    /// Interaction logic for PinPad.xaml
    /// </summary>
    public partial class PinPad : UserControl, IPinPadView
    {
        /// <summary>
        /// Occours when the current PIN is completed
        /// </summary>
        public event EventHandler<string> PinEntered;
        /// <summary>
        /// Raised when the header control's settings request is forwarded.
        /// </summary>
        public event EventHandler ShowSettings;
        public event EventHandler ContinueOnV4;
        public event EventHandler ChangeToV3Client;
        public event EventHandler PeerToPeerSelected;
        /// <summary>
        /// Not part of IPinPadView, so only holders of the concrete PinPad can subscribe.
        /// </summary>
        public event EventHandler UpdateAvatar;

        public ClientDisplayView AllocatedView { get; set; }

        /// <summary>
        /// Stores the current PIN
        /// </summary>
        private string _currentPin = "";

        /// <summary>
        /// Stores the maximum number of PIN chars for validation
        /// </summary>
        private int _maxPinChars = 6;

        /// <summary>
        /// Created once with the control, then replaced by a fresh window each time the special PIN
        /// opens it.
        /// </summary>
        private EasterEgg _easterEggWindow = new EasterEgg();

        /// <summary>
        /// Setter and getter for the PIN
        /// </summary>
        public string Pin
        {
            // Returns the stored value at once, even while a redraw from the setter is still
            // queued.
            get { return _currentPin; }
            set
            {
                // The value is neither filtered nor cut to six characters here; ShowPin shows only
                // its first six.
                _currentPin = value;
                // BeginInvoke lets a non-UI thread set the PIN; the text boxes update once the
                // dispatcher runs the queued call.
                Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ShowPin();
                    }));
            }
        }

        public Visibility ErrorMessageVisibility
        {
            get { return ErrorMessage.Visibility; }
            set { ErrorMessage.Visibility = value; }
        }

        public string ErrorMessageContent
        {
            // Unlike the getter-backed visibility, this writes the element's Text directly.
            set { ErrorMessage.Text = value; }
        }
        /// <summary>
        /// Constructor for the PinPad class
        /// </summary>
        public PinPad(SettingsInfo settingsInfo)
        {
            InitializeComponent();
            IsVisibleChanged += MyControl_IsVisibleChanged;

            // Pointing DataContext at the control lets the XAML bind to its own properties.
            DataContext = this;
            headerControl.SetUserInformation(settingsInfo);
            // The header's settings request comes back out as this control's ShowSettings event.
            headerControl.ShowSettings += SettingsButton_OnClick;
            // Typed text goes through SendKeyEntry, so the hardware keyboard and the buttons share
            // one path.
            this.TextInput += OnTextInput;
        }

        /// <summary>
        /// Processes key entered externally, such as via a keyboard
        /// </summary>
        /// <param name="key"> The entered key </param>
        public void SendKeyEntry(string key)
        {
            Console.WriteLine(key);
            ProcessKeyEntry(key);
        }



        /// <summary>
        /// Updates the user information in the header from the given settings
        /// </summary>
        /// <param name="settingsInfo"> The updated settings </param>
        public void SettingsUpdated(SettingsInfo settingsInfo)
        {

            Dispatcher.BeginInvoke(new Action(() =>
            {
                headerControl.SetUserInformation(settingsInfo);
            }));
        }

        /// <summary>
        /// Processes a group of keys entered externally or via the number buttons
        /// </summary>
        /// <param name="key"> A group of keys </param>
        public void ProcessKeyEntry(string key)
        {
            foreach (var c in key)
            {
                // Keeps letters, digits, backspace and char 27, which clears the PIN; everything
                // else is dropped. For example, "12-3\b" adds 1 and 2, skips '-', adds 3 and then
                // removes it, leaving "12".
                if ((char.IsLetterOrDigit(c) == true) || (c == '\b') || (c == (char)27))
                {
                    ProcessKeyChar(c);
                }
            }
        }

        /// <summary>
        /// Clears all the entered numbers in the PIN
        /// </summary>
        public void ClearPin()
        {
            _currentPin = string.Empty;
            ShowPin();
        }

        public void MyControl_IsVisibleChanged(object sender,
                                               System.Windows.DependencyPropertyChangedEventArgs e)
        {
            Focusable = true;
            Keyboard.Focus(this);
            // Fires on every visibility change, including hiding, but UpdateAvatar is raised only
            // while the Visibility property is Visible.
            if (Visibility == Visibility.Visible)
            {
                UpdateAvatar?.Invoke(this, null);
            }
        }

        public void SetGrdChooseHubIsVisible(bool isVisible)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // true shows the hub choice and hides both the PIN controls and the peer-to-peer
                // panel; false does the reverse.
                GrdChooseHub.Visibility = isVisible ? Visibility.Visible : Visibility.Hidden;
                GrdPinControls.Visibility = isVisible ? Visibility.Hidden : Visibility.Visible;
                PeerToPeerUi.Visibility = isVisible ? Visibility.Hidden : Visibility.Visible;
            }));
        }

        public void SetBttV3HubText(string hubName)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                BttV3Hub.Content = string.IsNullOrWhiteSpace(hubName) ? StringResources.U4_MainWindow_IntelAlrovelVersion3x : hubName;
            }));
        }

        public void SetBttV4HubText(string hubName)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                BttV4Hub.Content = string.IsNullOrWhiteSpace(hubName) ? StringResources.U4_MainWindow_IntelAlrovelVersion4x : hubName;
            }));
        }

        public void ShowPeerToPeerOption()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Hidden rather than Collapsed, so the panel keeps its layout space in both
                // states.
                PeerToPeerUi.Visibility =  Visibility.Visible;
            }));
        }

        public void HidePeerToPeerOption()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                PeerToPeerUi.Visibility = Visibility.Hidden;
            }));
        }

        public void PasteCommandInvoked(object sender, ExecutedRoutedEventArgs e)
        {
            string clipboardData = Clipboard.GetText().Trim().ToUpper(); 
            // The trimmed, upper-cased clipboard text replaces the PIN, cut to its first six
            // characters, and empty text keeps the current PIN. For example, pasting " abc1234 "
            // gives "ABC123" and raises PinEntered.
            _currentPin = ((clipboardData.Length > 6)
                            ? clipboardData.Substring(0, 6)
                            : ((clipboardData.Length == 0) ? _currentPin : clipboardData));


            ShowPin();

            if (_currentPin.Length == _maxPinChars)
            {
                PinEntered?.Invoke(this, _currentPin);
            }
        }

        public void HostSessionCommandInvoked(object sender, ExecutedRoutedEventArgs e)
        {
            // Subscribers to PeerToPeerSelected receive a null sender and null args on this path.
            PeerToPeerSelected_Click(null,null);
        }

        public void ShowGuestAccessMessages(bool isGuestAccess)
        {
            // This setter does not use the dispatcher, so it must be called on the UI thread.
            GrdGuestAccessMessage.Visibility = isGuestAccess ? Visibility.Visible : Visibility.Hidden;

        }

        private void OnTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                this.SendKeyEntry(e.Text);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Proccesses keys from the numbers buttons
        /// </summary>
        private void Number_Click(object sender, RoutedEventArgs e)
        {
            // Each button's Content text is the key it types.
            ProcessKeyEntry((sender as Button)?.Content as string);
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
                    if(_currentPin.Length > 0)
                    {
                        _currentPin = _currentPin.Substring(0, _currentPin.Length - 1);
                    }
                    break;

                // Clear operation
                case (char) 27:
                    _currentPin = string.Empty;
                    break;

                // Number
                default :
                    // Typing onto a full PIN starts a new one: "123456" followed by '7' becomes
                    // "7". After this reset the next check always passes, so every accepted
                    // character is appended.
                    if (_currentPin.Length >= _maxPinChars)
                    {
                        _currentPin = string.Empty;
                    }
                    if (_currentPin.Length < _maxPinChars)
                    {
                        _currentPin=_currentPin + key;
                        // Letters are stored upper case, so typing "ab" gives "AB".
                        _currentPin=_currentPin.ToUpper();
                    }
                    break;
            }

            ShowPin();

            // Completion is checked after every key, including backspace. The complete PIN stays
            // in place after PinEntered, and only the next typed character restarts it.
            if (_currentPin.Length == _maxPinChars)
            {
                // This one PIN opens the EasterEgg window and clears the entry instead of being
                // reported.
                if (_currentPin == "CAMPFI")
                {
                    _easterEggWindow = new EasterEgg();
                    _easterEggWindow.Show();
                    ClearPin();
                } 
                else
                {
                    PinEntered?.Invoke(this, _currentPin);
                }
            }
        }

        /// <summary>
        /// Processes the backspace button
        /// </summary>
        private void Back_Click(object sender, RoutedEventArgs e)
        {
            // Backspace from the button only shortens the PIN and never raises PinEntered.
            if (_currentPin.Length > 0)
            {
                _currentPin = _currentPin.Substring(0, _currentPin.Length - 1);
            }
            ShowPin();
        }

        /// <summary>
        /// Processses the clear button
        /// </summary>
        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            ClearPin();
        }

        /// <summary>
        /// Renders the PIN in the UI
        /// </summary>
        private void ShowPin()
        {
            // Padding with six spaces keeps each Substring in range: an empty PIN shows six
            // blanks, and "12" shows 1, 2 and four blanks.
            string fillPin = _currentPin + "      ";
            TxtPin1.Text = fillPin.Substring(0, 1);
            TxtPin2.Text = fillPin.Substring(1, 1);
            TxtPin3.Text = fillPin.Substring(2, 1);
            TxtPin4.Text = fillPin.Substring(3, 1);
            TxtPin5.Text = fillPin.Substring(4, 1);
            TxtPin6.Text = fillPin.Substring(5, 1);
        }

        private void SettingsButton_OnClick(object sender, EventArgs e)
        {
            ShowSettings?.Invoke(this, EventArgs.Empty);
        }

        private void BttV4Hub_Click(object sender, RoutedEventArgs e)
        {
            ContinueOnV4?.Invoke(this, EventArgs.Empty);
        }

        private void BttV3Hub_Click(object sender, RoutedEventArgs e)
        {
            ChangeToV3Client?.Invoke(this, EventArgs.Empty);
        }

        private void PeerToPeerSelected_Click(object sender, RoutedEventArgs e)
        {
            // Passes the original sender and args on, rather than this control.
            PeerToPeerSelected?.Invoke(sender, e);
        }
    }
}
