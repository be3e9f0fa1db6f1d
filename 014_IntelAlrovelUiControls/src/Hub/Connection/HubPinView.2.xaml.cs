/*
 * Shows a PIN as "ddd - ddd" and, while the PIN is loading, swaps the text for a dashed
 * placeholder driven by an animation. Every public setter queues its work on the control's
 * dispatcher, so calls from other threads take effect later, in the order they were made. Font
 * size scales with the physical display height given to the two-argument SetPinSize. The
 * one-argument overload reuses the last stored height.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using static System.Int32;

namespace Intel.Alrovel.UiControls.Hub.Connection
{
    /// <summary>
    /// Interaction logic for HubPinView.xaml
    /// </summary>
    public partial class HubPinView : UserControl
    {
        /// <summary>
        /// Starts at 1, so calling SetPinSize(byte) before any height is known gives a very small
        /// but nonzero font.
        /// </summary>
        private int _physicalDisplayHeight = 1;
        private readonly Storyboard _invalidAni;

        private const double PercentageOfBackgroundHeader = 0.091018;
        private const double FontPercentage = 0.7;

        public HubPinView()
        {
            InitializeComponent();
            _invalidAni = FindResource("InvalidAni") as Storyboard;
        }

        public void SetPinLoading()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                TextBlockPin.Text = string.Empty;
                _invalidAni.Begin();
                TextBlockPin.Visibility = System.Windows.Visibility.Hidden;
                stackDash.Visibility = System.Windows.Visibility.Visible;
            }));
        }

        public void SetPin(string pin)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                TextBlockPin.Text = SetPinFormat(pin);
                _invalidAni.Stop();
                TextBlockPin.Visibility = System.Windows.Visibility.Visible;
                stackDash.Visibility = System.Windows.Visibility.Hidden;
            }));
        }

        public void SetPinColor(string pinColor)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                TextBlockPin.Foreground = new BrushConverter().ConvertFromString(pinColor) as SolidColorBrush;
            }));
        }

        public void SetPinSize(byte pinSize,int displayHeight)
        {
            Dispatcher.BeginInvoke(new Action(() => 
            {
                _physicalDisplayHeight = displayHeight;
                // Example: displayHeight 1080 and pinSize 100 give 1080 * 0.091018 * 70 / 100, a
                // font size of about 68.8.
                TextBlockPin.FontSize = _physicalDisplayHeight * PercentageOfBackgroundHeader * (pinSize * FontPercentage)  / 100;
            }));
        }

        public void SetPinSize(byte pinSize)
        {
            Dispatcher.BeginInvoke(new Action(() => 
            {
                TextBlockPin.FontSize = _physicalDisplayHeight * PercentageOfBackgroundHeader * (pinSize * FontPercentage)  / 100;
            }));
        }
        /// <summary>
        /// Returns "ddd - ddd" input unchanged when it is exactly nine characters long. Exactly six
        /// digits get a separator inserted after the third, so "123456" becomes "123 - 456". Any
        /// other input returns null.
        /// </summary>
        private string SetPinFormat(string pin)
        {
            var result = Regex.IsMatch(pin, @"([0-9]){3}(\s-\s)([0-9]){3}");
            if (result && pin.Length == 9)
            {
                return pin;
            }

            result = Regex.IsMatch(pin, @"([0-9]){6}");
            if (result && pin.Length == 6 && TryParse(pin, out _))
            {
                pin = pin.Insert(3, " - ");
                if (pin.Length == 9)
                {
                    return pin;
                }
            }

            return null;
        }
    }
}
