/*
 * Shows a PIN entry screen of six character boxes, along with hub selection buttons, a
 * peer-to-peer option and a settings header. Keyboard text input, on-screen number buttons and
 * SendKeyEntry all pass through ProcessKeyEntry and ProcessKeyChar. Clipboard paste sets the PIN
 * directly instead. Each path edits the single _currentPin string and redraws it through ShowPin.
 * When the PIN reaches _maxPinChars characters, PinEntered is raised with it, except for one fixed
 * value that opens an EasterEgg window and clears the PIN. Several outside setters queue their UI
 * work on the dispatcher and swallow its exceptions, while ShowGuestAccessMessages and the
 * error-message properties touch controls directly and so need the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Intel.Alrovel.Common.Display.Client;
using Intel.Alrovel.UiControls.Client.Display;
using Intel.Alrovel.UiControls.Lang;
using System.Windows.Input;
using System.Diagnostics;

namespace Intel.Alrovel.UiControls.Client.Connection
{
    /// <summary>
    /// Interaction logic for PinPad.xaml
    /// </summary>
    public partial class PinPad : UserControl, IPinPadView
    {
        #region Private Members

        /// <summary>
        /// The current PIN
        /// </summary>
        private string _currentPin = "";

        /// <summary>
        /// The number of characters in the PIN
        /// </summary>
        private int _maxPinChars = 6;

        /// <summary>
        /// easteregg window
        /// </summary>
        private EasterEgg _easterEggWindow = new EasterEgg();

        #endregion
        #region Events

        /// <summary>
        /// Triggered when the number pad has been entered
        /// </summary>
        public event EventHandler<string> PinEntered;

        /// <summary>
        /// Show settings event
        /// </summary>
        public event EventHandler ShowSettings;

        /// <summary>
        /// Triggered when the use on V4 has been selected
        /// </summary>
        public event EventHandler ContinueOnV4;

        /// <summary>
        /// Triggered when the use on V3 has been selected
        /// </summary>
        public event EventHandler ChangeToV3Client;

        /// <summary>
        /// Triggered when the P2P option has selected
        /// </summary>
        public event EventHandler PeerToPeerSelected;

        /// <summary>
        /// Triggered when the new avatar needs to be updated to the server
        /// </summary>
        public event EventHandler UpdateAvatar;

        public ClientDisplayView AllocatedView { get; set; }
        #endregion

        #region Public Methods

        /// <summary>
        /// Reading returns the buffer at once. Setting stores the value right away but redraws the
        /// boxes later on the dispatcher, and any exception from that redraw is swallowed.
        /// </summary>
        public string Pin
        {
            get
            {
                return _currentPin;
            }
            set
            {
                _currentPin = value;
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        ShowPin();
                    }
                    catch 
                    { }
                }));
            }
        }
        public Visibility ErrorMessageVisibility
        {
            get { return ErrorMessage.Visibility; }
            // This writes the control directly, so it must be called on the UI thread.
            set
            {
                ErrorMessage.Visibility = value;
            }
        }

        public string ErrorMessageContent
        {
            set
            {
                ErrorMessage.Text = value;
            }
        }

        /// <summary>
        /// Sends string of characters to the pin pad instead of a single character.
        /// </summary>
        /// <param name="key">string of characters for pin</param>
        public void SendKeyEntry(string key)
        {
            //Show text for debug purposes
            Console.WriteLine(key);
            // Characters that are not letters, digits, backspace or escape are dropped there, so a
            // pasted string such as "12-34" enters only "1234".
            ProcessKeyEntry(key);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public PinPad(SettingsInfo settingsInfo)
        {
            // DataContext is set to the control itself so that the XAML can bind to its own
            // properties. TextInput is hooked so typed keys reach SendKeyEntry once the control
            // has keyboard focus.
            InitializeComponent();
            IsVisibleChanged += MyControl_IsVisibleChanged;
            DataContext = this;
            headerControl.SetUserInformation(settingsInfo);
            // The header's settings click is passed on to subscribers as this control's
            // ShowSettings event.
            headerControl.ShowSettings += SettingsButton_OnClick;
            TextInput += OnTextInput;
        }

        public void SettingsUpdated(SettingsInfo settingsInfo)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    headerControl.SetUserInformation(settingsInfo);
                }
                catch
                { }
            }));
        }

        public void ProcessKeyEntry(string key)
        {
            //Process characters typed from keyboard
            foreach (var c in key)
            {
                if (!(char.IsLetterOrDigit(c) || c == '\b' || c == '\u001B'))
                    continue;
                ProcessKeyChar(c);
            }

        }

        public void ClearPin()
        {
            _currentPin = string.Empty;
            ShowPin();
        }

        /// <summary>
        /// On every visibility change the control makes itself focusable and takes keyboard focus,
        /// so typing feeds the PIN without a click. UpdateAvatar is raised only while Visibility is
        /// Visible, and any failure here is swallowed.
        /// </summary>
        public void MyControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                Focusable = true;
                Keyboard.Focus(this);
                if (Visibility == Visibility.Visible)
                {
                    UpdateAvatar?.Invoke(this, null);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// The hub chooser is shown on its own or hidden: when isVisible is true the PIN controls
        /// and the peer-to-peer panel are hidden, and when it is false they are shown.
        /// </summary>
        public void SetGrdChooseHubIsVisible(bool isVisible)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    GrdChooseHub.Visibility = isVisible ? Visibility.Visible : Visibility.Hidden;
                    GrdPinControls.Visibility = isVisible ? Visibility.Hidden : Visibility.Visible;
                    PeerToPeerUi.Visibility = isVisible ? Visibility.Hidden : Visibility.Visible;
                }
                catch 
                { }
            }));
        }
        public void SetBttV3HubText(string hubName)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // A null, empty or whitespace hub name falls back to the localized version-3
                    // label.
                    BttV3Hub.Content = string.IsNullOrWhiteSpace(hubName) ? StringResources.U4_MainWindow_IntelAlrovelVersion3x : hubName;
                }
                catch { }
            }));
        }

        public void SetBttV4HubText(string hubName)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // A null, empty or whitespace hub name falls back to the localized version-4
                    // label.
                    BttV4Hub.Content = string.IsNullOrWhiteSpace(hubName) ? StringResources.U4_MainWindow_IntelAlrovelVersion4x : hubName;
                }
                catch
                { }
            }));
        }

        public void ShowPeerToPeerOption()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    PeerToPeerUi.Visibility = Visibility.Visible;
                }
                catch 
                { }
            }));
        }
        public void HidePeerToPeerOption()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    PeerToPeerUi.Visibility = Visibility.Hidden;
                }
                catch
                { }
            }));
        }

        /// <summary>
        /// Clipboard text is trimmed and upper-cased, then cut to _maxPinChars. For example, "
        /// abc1234 " becomes "ABC123" and raises PinEntered. Empty text keeps the current PIN. A
        /// shorter text such as "ab" replaces the PIN with "AB" without raising the event. Pasted
        /// characters are not filtered the way typed ones are.
        /// </summary>
        public void PasteCommandInvoked(object sender, ExecutedRoutedEventArgs e)
        {
            var pinFromClipboard = Clipboard.GetText().Trim().ToUpper();
            _currentPin = pinFromClipboard.Length > _maxPinChars ? pinFromClipboard.Substring(0, _maxPinChars) : pinFromClipboard.Length == 0 ? _currentPin : pinFromClipboard;
            ShowPin();
            if (_currentPin.Length == _maxPinChars)
            {
                PinEntered?.Invoke(this, _currentPin);
            }
        }

        public void HostSessionCommandInvoked(object sender, ExecutedRoutedEventArgs e)
        {
            // The host-session command reuses the click handler with null arguments, so
            // PeerToPeerSelected is raised with a null sender and null event args.
            PeerToPeerSelected_Click(null,null);
        }

        public void ShowGuestAccessMessages(bool isGuestAccess)
        {
            // This writes the control without the dispatcher, so it needs the UI thread.
            GrdGuestAccessMessage.Visibility = isGuestAccess ? Visibility.Visible : Visibility.Hidden;
        }
        #endregion


        #region Events

        /// <summary>
        /// When a key is pressed, the type and content is processed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                SendKeyEntry(e.Text);
            }
            catch
            { }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// When a number button is clicked, its content is entered to the PIN
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Number_Click(object sender, RoutedEventArgs e)
        {
            ProcessKeyEntry((sender as Button)?.Content as string);
        }

        /// <summary>
        /// Processes a character entered to the pin
        /// </summary>
        /// <param name="key"></param>
        private void ProcessKeyChar(char key)
        {
            // Backspace removes the last character if there is one, and escape clears the whole
            // PIN.
            switch (key)
            {
                case '\b':
                    if (_currentPin.Length > 0)
                        _currentPin = _currentPin.Substring(0, _currentPin.Length - 1);
                    break;
                case '\u001B':
                    _currentPin = string.Empty;
                    break;
                default:
                    // Typing when the PIN is already full starts a new PIN rather than being
                    // ignored. For example, "ABC123" followed by '4' becomes "4".
                    if (_currentPin.Length >= _maxPinChars)
                    {
                        _currentPin = string.Empty;
                    }

                    if (_currentPin.Length < _maxPinChars)
                    {
                        _currentPin = _currentPin + key;
                        // The PIN is kept upper-case, so 'a' is stored and shown as "A".
                        _currentPin = _currentPin.ToUpper();
                    }
                    break;
            }

            ShowPin();

            // This completion check runs after every character, including backspace and escape.
            // Those can only shorten the PIN, so they never raise PinEntered.
            if (_currentPin.Length == _maxPinChars)
            {
                if (_currentPin == "CAMPFI")
                {
                    // A fresh EasterEgg window is created each time, and the PIN is cleared
                    // without raising PinEntered.
                    _easterEggWindow = new EasterEgg();
                        _easterEggWindow.Show();
                        ClearPin();
                        return;
                }
                PinEntered?.Invoke(this, _currentPin);
            }
        }

        /// <summary>
        /// When back button is marked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Back_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_currentPin.Length > 0)
                    _currentPin = _currentPin.Substring(0, _currentPin.Length - 1);
                ShowPin();
            }
            catch
            { }
        }

        /// <summary>
        /// Clears the pin
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event</param>
        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            ClearPin();
        }

        /// <summary>
        /// Shows the current pin
        /// </summary>
        private void ShowPin()
        {
            // Six trailing spaces pad the PIN so that each box can take one character even when
            // the PIN is short. For example, "AB" fills the first two boxes and leaves four blank.
            string pin = _currentPin + "      ";
            TxtPin1.Text = pin.Substring(0, 1);
            TxtPin2.Text = pin.Substring(1, 1);
            TxtPin3.Text = pin.Substring(2, 1);
            TxtPin4.Text = pin.Substring(3, 1);
            TxtPin5.Text = pin.Substring(4, 1);
            TxtPin6.Text = pin.Substring(5, 1);
        }

        /// <summary>
        /// Handles the settings button OnClick event
        /// </summary>
        /// <param name="sender">sender</param>
        private void SettingsButton_OnClick(object sender, EventArgs e)
        {
            try
            {
                ShowSettings?.Invoke(this, EventArgs.Empty);
            }
            catch
            { }
        }
        private void BttV4Hub_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ContinueOnV4?.Invoke(this, EventArgs.Empty);
            }
            catch
            { }
        }

        private void BttV3Hub_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ChangeToV3Client?.Invoke(this, EventArgs.Empty);
            }
            catch
            { }
        }

        private void PeerToPeerSelected_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The original sender and args are forwarded unchanged, so subscribers may receive
                // null for both when the host-session command triggers this.
                PeerToPeerSelected?.Invoke(sender, e);
            }
            catch
            { }
        }

    }
    #endregion
}
