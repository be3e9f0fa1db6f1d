using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.Common.Logging;

namespace Intel.Alrovel.UiControls.Hub.Display.Background
{
    /// <summary>
    /// Interaction logic for Background.xaml
    /// </summary>
    public partial class Background : UserControl, IBackgroundView
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="physicalDisplay">The physical display information for this display</param>
        public Background(PhysicalDisplay physicalDisplay, ILoggingManager logManager)
        {
            InitializeComponent();
            PhysicalDisplayInfo = physicalDisplay;
            LogManager = logManager ?? throw new ArgumentNullException("logManager");
        }

        public ILoggingManager LogManager { get; }
        public PhysicalDisplay PhysicalDisplayInfo { get; }
        private System.Timers.Timer _clockTimer;
        /// <summary>
        /// Function to set the background for CFS
        /// </summary>
        public void SetBackgroundUi(string title, string instructions, Brush instructionsColor, string font, Brush color, string imageUrl,
                                    bool isBackgroundImageStretched, bool isBackgroundClockVisible, Brush pinColor, string pin)
        {
            // Callers may be on any thread, so all UI work is queued to the application
            // dispatcher; without an Application nothing runs. Exceptions are logged, not
            // rethrown, and a failure in one step skips the steps after it.
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    SetInstructions(title, instructions, instructionsColor, font, pinColor, pin);
                    SetColor(color);
                    SetImage(imageUrl, isBackgroundImageStretched);
                    SetClockVisibility(isBackgroundClockVisible);
                }
                catch (Exception e)
                {
                    LogManager.LogException(GetType().Name, "At SetBackgroundUi.", e);
                }
            }));
        }

        /// <summary>
        /// Function to set the visibility of the background
        /// </summary>
        public void SetVisibility(bool isVisible)
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(() => { this.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed; }));
        }

        /// <summary>
        /// Function to move the instructions section to the center of the background
        /// </summary>
        public void MoveInstructionsSectionToTheCenter()
        {
            // A zero star width collapses the left column so the text column fills the whole
            // width.
            Application.Current?.Dispatcher.BeginInvoke(new Action(() => { LeftHalfColumn.Width = new GridLength(0, GridUnitType.Star); }));
        }

        /// <summary>
        /// Function to move the instructions section to the right part of the background
        /// </summary>
        public void MoveInstructionsSectionToTheRight()
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(() => { LeftHalfColumn.Width = new GridLength(0.5, GridUnitType.Star); }));
        }

        /// <summary>
        /// Update clock on background
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClockTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Timers.Timer fires on a pool thread, so the label update is marshalled to the UI
            // thread. The null check drops ticks already queued when the clock was switched off.
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (_clockTimer != null)
                    Clock.Content = DateTime.Now.ToShortTimeString();
            }));
        }

        /// <summary>
        /// Set clock visibility on background
        /// </summary>
        /// <param name="isBackgroundClockVisible"></param>
        private void SetClockVisibility(bool isBackgroundClockVisible)
        {
            // Stops any earlier timer before creating a new one, so repeated calls never leave two
            // timers ticking; the old one is not disposed or unsubscribed.
            if (isBackgroundClockVisible)
            {
                _clockTimer?.Stop();
                _clockTimer = new System.Timers.Timer(1000);
                _clockTimer.Elapsed += ClockTimer_Elapsed;
                _clockTimer.Start();
            }
            else
            {
                _clockTimer?.Stop();
                _clockTimer = null;
                Clock.Content = string.Empty;
            }
        }

        /// <summary>
        /// Returns the characters from start up to but not including end; end equal to start yields
        /// an empty string.
        /// </summary>
        private string GetSubstring(string substring, int start, int end)
        {
            string textUntilMatch = "";
            for (int i = start; i <= end - 1; i++)
            {
                textUntilMatch += substring[i];
            }
            return textUntilMatch;
        }

        /// <summary>
        /// Function to set the instructions in the text boxes
        /// </summary>
        private void SetInstructions(string title, string instructions, Brush color, string fontValue, Brush pinColor, string pin)
        {
            List<string> phrases = new List<string>();
            Instructions.Inlines.Clear();
            // Token matching ignores case, so {PIN} and {Pin} are both found.
            var tokensMatched = Regex.Matches(instructions, @"{[Pp][Ii][Nn]}");
            FontFamily font = new FontFamily(new Uri("pack://application:,,,/Intel.Alrovel.Theme;component/Styles/HubBackground.xaml"), "#Intel Clear");
            // Only a font name found among installed System.Drawing families is used; an unknown
            // or blank name keeps the theme font.
            if (!string.IsNullOrEmpty(fontValue) || !string.IsNullOrWhiteSpace(fontValue))
            {
                var fontObj = System.Drawing.FontFamily.Families.FirstOrDefault(f => f.Name.ToLower().Equals(fontValue.ToLower().Trim()));
                font = fontObj == null ? new FontFamily(new Uri("pack://application:,,,/Intel.Alrovel.Theme;component/Styles/HubBackground.xaml"), "#Intel Clear") : new FontFamily(fontValue.Trim());
            }
            if (tokensMatched.Count >= 1)
            {
                int startingPoint = 0;
                foreach (Match match in tokensMatched)
                {
                    var desiredIndex = match.Index;
                    phrases.Add(GetSubstring(instructions, startingPoint, desiredIndex));
                    phrases.Add(GetSubstring(instructions, desiredIndex, desiredIndex + match.Length));
                    startingPoint = desiredIndex + match.Length;
                    // NextMatch returns an unsuccessful match with index 0 after the last one, so
                    // the trailing text is added only once, after the last token.
                    if (match.NextMatch().Index == 0)
                    {
                        phrases.Add(GetSubstring(instructions, desiredIndex + match.Length, instructions.Length));
                    }
                }
                foreach (var s in phrases)
                {
                    // This check ignores case, like the token matching, so a {PIN} segment also
                    // gets the PIN colour and the PIN.
                    if (Regex.IsMatch(s, @"{[Pp][Ii][Nn]}"))
                    {
                        var pinsent = "";
                        if (pin != null)
                        {
                            // Splits the PIN into two halves. Example: "123456" becomes
                            // "123-456"; for an odd length the second half takes the extra character,
                            // "12345" giving "12-345". A null PIN leaves the run empty.
                            int len2 = pin.Length / 2;
                            string pinformat = $"{pin.Substring(0, len2)}" + "-" + $"{pin.Substring(len2)}";
                            pinsent = Regex.Replace(s, @"{[Pp][Ii][Nn]}", $"{pinformat}");
                        }
                        Instructions.Inlines.Add(new Run(pinsent) { Foreground = pinColor, FontFamily = font });
                    }
                    else
                        Instructions.Inlines.Add(new Run(s) { Foreground = color, FontFamily = font });
                }
            }
            else
            {
                // With no token the whole text goes into one block with the normal colour.
                Instructions.Text = instructions;
                Instructions.Foreground = color;
                Instructions.FontFamily = font;
            }

            Title.Text = title;
            Title.Foreground = color;
            Title.FontFamily = font;

            // Text size
            if (PhysicalDisplayInfo?.Size?.Height != null)
            {
                var displayHeightInPixels = PhysicalDisplayInfo.Size.Height;

                // Font sizes scale with display height. Example: 1080 px gives a title of about 36
                // px and instructions of about 26 px.
                const double titlePercentageOfSectionHeight = 0.03333;
                const double instructionsPercentageOfSectionHeight = 0.02407;

                Title.FontSize = displayHeightInPixels * titlePercentageOfSectionHeight;

                Instructions.FontSize = displayHeightInPixels * instructionsPercentageOfSectionHeight;
            }
        }

        /// <summary>
        /// Function to set the background image of the device
        /// </summary>
        /// <param name="imageUrl">The URI of the image; it can be an HTTP URL or a file URL</param>
        /// <param name="isBackgroundImageStretched">A boolean value to determine if the background image should be stretched (cover the whole background) or kept with original aspect ratio</param>
        private void SetImage(string imageUrl, bool isBackgroundImageStretched)
        {
            // An empty URL returns early and keeps the current image; an unparsable or non-file,
            // non-http(s) URL clears it below.
            if (string.IsNullOrEmpty(imageUrl))
            {
                return;
            }
            Uri convertedUri;
            var result = Uri.TryCreate(imageUrl, UriKind.Absolute, out convertedUri);
            if (convertedUri != null)
            {
                var schemeFile = convertedUri.Scheme == Uri.UriSchemeFile;
                var schemeHttp = convertedUri.Scheme == Uri.UriSchemeHttp || convertedUri.Scheme == Uri.UriSchemeHttps;
                if ((!string.IsNullOrEmpty(imageUrl) && !string.IsNullOrWhiteSpace(imageUrl.Trim())) && result == true)
                {
                    if (schemeFile)
                    {
                        BackgroundImage.ImageSource = new BitmapImage(new Uri(imageUrl, UriKind.RelativeOrAbsolute));
                        // Stretched fills the area and may distort; otherwise the aspect ratio is
                        // kept and the image cropped to cover.
                        BackgroundImage.Stretch = (isBackgroundImageStretched) ? Stretch.Fill : Stretch.UniformToFill;
                        return;
                    }
                    else if (schemeHttp)
                    {
                        BackgroundImage.ImageSource = new BitmapImage(new Uri(imageUrl, UriKind.RelativeOrAbsolute));
                        BackgroundImage.Stretch = (isBackgroundImageStretched) ? Stretch.Fill : Stretch.UniformToFill;
                        return;
                    }
                    
                }
            }
            BackgroundImage.ImageSource = null;
        }

        /// <summary>
        /// Function to set the color of the background of the device
        /// </summary>
        private void SetColor(Brush color)
        {
            BackgroundGrid.Background = color;
        }
    }
}
