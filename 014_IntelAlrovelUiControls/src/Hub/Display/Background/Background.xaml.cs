// ReSharper disable once CheckNamespace

namespace Intel.Alrovel.UiControls.Hub.Display.Background
{
    using Intel.Alrovel.Common.Display;
    using Intel.Alrovel.Common.Logging;
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public partial class Background : UserControl, IBackgroundView, IDisposable
    {
        public ILoggingManager LogManager { get; }
        public PhysicalDisplay PhysicalDisplayInfo { get; }
        private Timer _clockTimer;

        /// <summary>
        /// Keeps the display description, which is used later to scale text sizes; a null logging
        /// manager is rejected straight away because every UI update logs its failures through it.
        /// </summary>
        public Background(PhysicalDisplay physicalDisplay, ILoggingManager logManager)
        {
            InitializeComponent();
            PhysicalDisplayInfo = physicalDisplay;
            LogManager = logManager ?? throw new ArgumentNullException(nameof(logManager));
        }     

        public void SetBackgroundUi(BackgroundUiProperties backgroundProperties, string pin)
        {
            // Queues the whole update on the application dispatcher, so it can be called from any
            // thread; if there is no current Application, nothing happens. Any exception thrown
            // while applying the properties is logged under the class name instead of escaping the
            // dispatcher callback.
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    SetInstructions(
                        backgroundProperties.Title, 
                        backgroundProperties.Instructions, 
                        backgroundProperties.InstructionsColor, 
                        backgroundProperties.Font,
                        backgroundProperties.PinColor,
                        pin);
                    SetColor(backgroundProperties.Color);
                    SetImage(backgroundProperties.ImageUrl, backgroundProperties.IsBackgroundImageStretched);
                    SetClockVisibility(backgroundProperties.IsBackgroundClockVisible);
                }
                catch (Exception ex)
                {
                    LogManager.LogException(this.GetType().Name, "At SetBackgroundUi.", ex);
                } 
            }));
        }

        public void SetVisibility(Boolean isVisible)
        {
            // Collapsed is used instead of Hidden, so the control stops taking layout space while
            // it is not shown.
            Application.Current?.Dispatcher.BeginInvoke(
                new Action(() => { this.Visibility = isVisible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed; }));
        }
        public void MoveInstructionsSectionToTheCenter()
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                // A star width of zero gives the left column no share of the grid's remaining
                // space.
                LeftHalfColumn.Width = new System.Windows.GridLength(0, System.Windows.GridUnitType.Star);
            }));
        }

        public void MoveInstructionsSectionToTheRight()
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                // A star weight of .5 gives the left column a half-weight share of the remaining
                // space relative to the other star-sized columns.
                LeftHalfColumn.Width = new System.Windows.GridLength(.5, System.Windows.GridUnitType.Star);
            }));
        }

        private void ClockTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The timer raises Elapsed on a thread-pool thread, so the label update is queued to
            // the dispatcher. The null check skips a tick that was already queued when the clock
            // was switched off, so the cleared label is not filled in again.
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (_clockTimer != null)
                {
                    Clock.Content = DateTime.Now.ToShortTimeString();
                }
            }));
        }

        private void SetClockVisibility(bool isBackgroundClockVisible)
        {
            if (isBackgroundClockVisible)
            {
                // Ticks every 1000 ms, which refreshes the short-time clock text about once a
                // second.
                _clockTimer = new Timer(1000);
                _clockTimer.Elapsed += ClockTimer_Elapsed;
                _clockTimer.Start();
            }
            else
            {
                _clockTimer?.Stop();
                _clockTimer = null;
                // Clears the label at once, because no further ticks will update it.
                Clock.Content = string.Empty;
            }
        }

        /// <summary>
        /// Returns the characters from start up to end, not including end, like Substring(start,
        /// end - start). It returns an empty string when end is not greater than start; for
        /// example, (0, 0) gives "".
        /// </summary>
        private string GetSubstring(string substring, int start, int end)
        {
            var str = string.Empty;
            for(int i = start; i <= (end - 1); i++)
                str += substring[i];

            return str;
        }

        private void SetInstructions(
            string title, 
            string instructions, 
            Brush color,
            string fontValue,
            Brush pinColor,
            string pin)
        {
            var insructionsList = new List<string>();
            Instructions.Inlines.Clear();
            // Finds every {pin} placeholder in any letter case, such as {PIN} or {Pin}.
            var matchCollection = Regex.Matches(instructions, @"{[Pp][Ii][Nn]}");

            // The default font is the Intel Clear family, loaded from the theme assembly's
            // resources.
            var font = new FontFamily(new Uri("pack://application:,,,/Intel.Alrovel.Theme;component/Styles/HubBackground.xaml"),
                "#Intel Clear");

            if (!string.IsNullOrEmpty(fontValue)||!string.IsNullOrWhiteSpace(fontValue))
            {
                // The requested name is checked against the installed System.Drawing font
                // families, trimmed and compared case-insensitively. An unknown name falls back to
                // the theme's default font instead of a font that WPF would substitute.
                font = System.Drawing.FontFamily.Families.FirstOrDefault(f => f.Name.ToLower().Equals(fontValue.ToLower().Trim()))==null?
                new FontFamily(new Uri("pack://application:,,,/Intel.Alrovel.Theme;component/Styles/HubBackground.xaml"),
                    "#Intel Clear")       :              /*default fallback font family */
                new FontFamily(fontValue.Trim());
            }
           
            if (matchCollection.Count >= 1)
            {
                // Splits the text into alternating plain and placeholder pieces. For example,
                // "Enter {PIN} now" becomes "Enter ", "{PIN}" and " now".
                var startIndex = 0;
                foreach (Match matchVal in matchCollection)
                {
                    var index = matchVal.Index;
                    insructionsList.Add(GetSubstring(instructions, startIndex, index));
                    insructionsList.Add(GetSubstring(instructions, index, index + matchVal.Length));
                    startIndex = index + matchVal.Length;

                    // A failed Match has Index 0, and a real following match always lies after
                    // this one, so Index 0 marks the last placeholder. Only then is the trailing
                    // text after it added.
                    if (matchVal.NextMatch().Index == 0)
                    {
                        insructionsList.Add(GetSubstring(instructions, (index + matchVal.Length), instructions.Length));
                    }

                }

                foreach (var item in insructionsList)
                {
                    // Each piece is tested again so that placeholder pieces get the PIN colour and
                    // all other pieces get the instruction colour.
                    if (Regex.IsMatch(item, @"{[Pp][Ii][Nn]}"))
                    {
                        // If no PIN is given, the placeholder run is empty, so the token itself is
                        // never shown.
                        var pinText = "";
                        if (!string.IsNullOrEmpty(pin))
                        {
                            // The PIN is split in half: "123456" shows as "123-456". For an odd
                            // length the second part gets the extra character: "12345" shows as "12-345".
                            var pinNum = pin.Length / 2;
                            var firstPin = pin.Substring(0, pinNum);
                            var secondPin = pin.Substring(pinNum);
                            var showPin = firstPin + "-" + secondPin;
                            pinText = Regex.Replace(item, @"{[Pp][Ii][Nn]}", showPin ?? "");
                        }

                        Instructions.Inlines.Add(new System.Windows.Documents.Run(pinText)
                        {
                            Foreground = pinColor,
                            FontFamily = font
                        });
                    }
                    else
                    {
                        Instructions.Inlines.Add(new System.Windows.Documents.Run(item)
                        {
                            Foreground = color,
                            FontFamily = font
                        });
                    }
                }
            }
            else
            {
                // With no placeholder, the text is set as a single block, and pinColor goes
                // unused.
                Instructions.Text = instructions;
                Instructions.Foreground = color;
                Instructions.FontFamily = font;
            }



            // Title 
            Title.Text = title;
            Title.Foreground = color;
            Title.FontFamily = font;


            // Font sizes scale with the display height. For example, a height of 1080 gives a
            // title size of about 36 and an instruction size of about 26. Without size data, the
            // sizes set in the markup remain.
            if (null != PhysicalDisplayInfo?.Size && null != PhysicalDisplayInfo?.Size.Height)
            {
                var displayHeight = PhysicalDisplayInfo.Size.Height;
                var titleFontSizeScale = 0.03333;
                var contentFontSizeScale = 0.024070;

                Title.FontSize = displayHeight * titleFontSizeScale;
                Instructions.FontSize = displayHeight * contentFontSizeScale;
            }

        }

        /// <summary>
        /// An empty URL returns early and leaves the current image in place, which is unlike an
        /// invalid URL, because that clears the image.
        /// </summary>
        private void SetImage(string imageUrl, bool isBackgroundImageStretched)
        {
            if (string.IsNullOrEmpty(imageUrl))
            {
                return;
            }

            {
                Uri tempUri;
                var isValidAbsoluteUri = Uri.TryCreate(imageUrl, UriKind.Absolute, out tempUri);

                // tempUri is null when TryCreate fails, for example for a relative path, and
                // execution then falls through to the clearing step.
                if (null != tempUri)
                {
                    var isLocalFileScheme = tempUri.Scheme == Uri.UriSchemeFile;
                    var isRemoteSitetScheme = tempUri.Scheme == Uri.UriSchemeHttp || tempUri.Scheme == Uri.UriSchemeHttps;

                    if (!string.IsNullOrEmpty(imageUrl) &&
                        !string.IsNullOrWhiteSpace(imageUrl.Trim()) &&
                        isValidAbsoluteUri)
                    {
                        // Only file, http and https schemes are loaded; any other absolute scheme
                        // falls through and clears the image. Fill stretches the image to the
                        // exact bounds, while UniformToFill keeps the aspect ratio and crops the
                        // overflow.
                        if (isLocalFileScheme)
                        {
                            BackgroundImage.ImageSource =
                                new System.Windows.Media.Imaging.BitmapImage(new Uri(imageUrl, UriKind.RelativeOrAbsolute));

                            BackgroundImage.Stretch = isBackgroundImageStretched ? Stretch.Fill : Stretch.UniformToFill;

                            return;
                        }
                        else if (isRemoteSitetScheme)
                        {
                            BackgroundImage.ImageSource =
                                new System.Windows.Media.Imaging.BitmapImage(new Uri(imageUrl, UriKind.RelativeOrAbsolute));

                            BackgroundImage.Stretch = isBackgroundImageStretched ? Stretch.Fill : Stretch.UniformToFill;

                            return;
                        }
                    }
                }
            }

            
            // On failure clear the background image.
            BackgroundImage.ImageSource = null;
        }

        private void SetColor(Brush color)
        {
            this.BackgroundGrid.Background = color;
        }
        

        public void Dispose()
        {
            // The timer is the only resource released here, which stops further clock ticks.
            _clockTimer?.Dispose();
        }              
    }
}
