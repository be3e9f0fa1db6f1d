/*
 * Shows a pairing PIN for a physical display, formatted as "123 - 456", or a row of dashes with
 * the "InvalidAni" storyboard running while the PIN is loading. The text, state and colour setters
 * queue their work on the UI thread with Dispatcher.BeginInvoke, so they can be called from other
 * threads. The font-size setters write to controls directly and therefore must run on the UI
 * thread. Font size scales with a stored display height, and changes in height are reported
 * through PinViewSizeChanged.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Intel.Alrovel.Common.Display;

namespace Intel.Alrovel.UiControls.Hub.Connection
{
    /// <summary>
    /// Interaction logic for HubPinView.xaml
    /// </summary>
    public partial class HubPinView : IHubPinView
    {
        private readonly Storyboard _invalidAni;
        private int _physicalDisplayHeight;
        private const double PercentageOfBackgroundHeader = 0.091018;
        private const double FontPercentage = .7;

        public event EventHandler<Size> PinViewSizeChanged;

        public PhysicalDisplay PhysicalDisplay { get; }
        public bool IsRangerPinSizeSet { get; private set; }

        public HubPinView(PhysicalDisplay physicalDisplay)
        {
            InitializeComponent();
            PhysicalDisplay = physicalDisplay;
            // A zero display height is replaced with 1 so the font size computed from it is not
            // zero.
            _physicalDisplayHeight = physicalDisplay.Size.Height == 0 ? 1 : physicalDisplay.Size.Height;
            // The as-cast yields null if the resource is not a Storyboard.
            _invalidAni = FindResource("InvalidAni") as Storyboard;
            SizeChanged += OnSizeChanged;
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            try
            {
                // Width-only changes are ignored, and any exception thrown by subscribers is
                // swallowed.
                if (!sizeChangedEventArgs.HeightChanged)
                {
                    return;
                }
                PinViewSizeChanged?.Invoke(this, sizeChangedEventArgs.NewSize);
            }
            catch (Exception)
            {
            }
        }

        public void SetPinLoading()
        {
            Dispatcher.BeginInvoke((Action)(() =>
            {
                TextBlockPin.Text = string.Empty;
                // Loading state: the text is cleared and hidden, the dashes are shown, and the
                // animation runs until SetPin stops it.
                _invalidAni.Begin();

                TextBlockPin.Visibility = Visibility.Collapsed;
                stackDash.Visibility = Visibility.Visible;
            }));
        }

        public void SetPin(string pin)
        {
            Dispatcher.BeginInvoke((Action)(() =>
            {
                TextBlockPin.Text = SetPinFormat(pin);
                _invalidAni.Stop();

                TextBlockPin.Visibility = Visibility.Visible;
                stackDash.Visibility = Visibility.Collapsed;
            }));
        }

        public void SetPinColor(string pinColor)
        {
            Dispatcher.BeginInvoke((Action)(() =>
            {
                // Parses strings such as "Red" or "#FF0000"; the result is null if the conversion
                // does not give a SolidColorBrush.
                TextBlockPin.Foreground = new BrushConverter().ConvertFromString(pinColor) as SolidColorBrush;
            }));
        }

        public void SetDefaultPinSize(byte pinSize)
        {
            // For example, with height 1080 and pinSize 100: 1080 × 0.091018 × 70 / 100 ≈ 68.8.
            TextBlockPin.FontSize = _physicalDisplayHeight * PercentageOfBackgroundHeader * (pinSize * FontPercentage) / 100;
        }

        public void SetPinSize(byte pinSize, int displayHeight)
        {
            // Both SetPinSize overloads set this flag, but SetDefaultPinSize does not; this
            // overload also replaces the stored height for later calls.
            IsRangerPinSizeSet = true;
            _physicalDisplayHeight = displayHeight;
            TextBlockPin.FontSize = _physicalDisplayHeight * PercentageOfBackgroundHeader * (pinSize * FontPercentage) / 100;
        }

        public void SetPinSize(byte pinSize)
        {
            IsRangerPinSizeSet = true;
            TextBlockPin.FontSize = _physicalDisplayHeight * PercentageOfBackgroundHeader * (pinSize * FontPercentage) / 100;
            // ActualHeight comes from the last layout pass, so it may not yet reflect the font
            // size just set.
            stackDash.Height = TextBlockPin.ActualHeight;
        }

        private string SetPinFormat(string pin)
        {
            // Only exactly six digits pass, and the length check makes the unanchored pattern
            // cover the whole string; anything else returns null and leaves the text empty.
            if (pin.Length != 6 || !Regex.IsMatch(pin, "([0-9]){6}"))
            {
                return null;
            }
            if (!int.TryParse(pin, out _))
            {
                return null;
            }
            // For example, "123456" becomes "123 - 456", which is nine characters.
            pin = pin.Insert(3, " - ");
            return pin.Length != 9 ? null : pin;
        }

    }
}
