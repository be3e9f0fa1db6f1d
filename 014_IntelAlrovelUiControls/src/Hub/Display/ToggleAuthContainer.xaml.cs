namespace Intel.Alrovel.UiControls.Hub.Display
{
    using System;
    using System.Windows.Controls;
    using System.Windows;
    using Intel.Alrovel.Common.Logging;
    using Intel.Alrovel.Common.Display;
    using Lang;

    /// <summary>
    /// Interaction logic for ToggleAuthContainer.xaml
    /// </summary>
    public partial class ToggleAuthContainer : UserControl
    {
        /// <summary>
        /// Local bool variable that stores the current value of ShowingDesktop
        /// </summary>
        public bool ShowingDesktop { get; private set; }

        /// <summary>
        /// Local event that fires when the desktop toggle button has been pressed
        /// </summary>
        public event EventHandler ShowDesktopToggleButton;

        /// <summary>
        /// Local event that fires when to presentation toggle button has been pressed
        /// </summary>
        public event EventHandler ShowPresentationToggleButton;

        /// <summary>
        /// Fraction of the display height used to cap this container's height. For example, a
        /// 1080-pixel display gives a MaxHeight of about 98.3.
        /// </summary>
        private const Double PercentageOfBackgroundHeader = .091018;
        /// <summary>
        /// ToggleAuthContainer class constructor
        /// </summary>
        /// <param name="displayHeight">Captures the physical height of the display</param>
        public ToggleAuthContainer(Int32 displayHeight)
        {
            InitializeComponent();

            ShowingDesktop = false;

            // A height of 0 would give a MaxHeight of 0 and hide the control, so a fixed cap of
            // 100 is used instead.
            if (displayHeight != 0)
            {
                MaxHeight = displayHeight * PercentageOfBackgroundHeader;
            }
            else
            {   
                MaxHeight = 100;
            }
        }
      
        /// <summary>
        /// OnPinContainerSizeChanged handles resizing the pin container within the background container
        /// </summary>
        /// <param name="sender"> Calling object </param>
        /// <param name="size">parameter which stores the new size of the containers </param>
        public void OnPinContainerSizeChanged(object sender, Size size)
        {
            // Setting an invalid height, such as a negative one, throws. The exception is ignored
            // and the previous height is kept.
            try
            {
                Height = size.Height;               
            }
            catch
            {
                // Ignore
            }
        }

        /// <summary>
        /// OnPinDefaultSizeSet handles setting the pin container's height
        /// </summary>
        /// <param name="defaultSizeHeight"> Pin's container default height</param>
        public void OnPinDefaultSizeSet(Double defaultSizeHeight)
        {
            try
            {
                Height = defaultSizeHeight;
            }
            catch
            {
                // Ignore
            }
        }

        /// <summary>
        /// Method that handles setting the visibility for the toggle button
        /// </summary>
        /// <param name="visibility">Visibility Value</param>
        public void SetToggleVisibility(Visibility visibility)
        {
            ToggleButton.Visibility = visibility;
        }

        /// <summary>
        /// ChangeIcon method is responsible for changing the toggle button state (image, tooltip)
        /// </summary>
        /// <param name="isDesktopVisible">Is desktop visible. If desktop is not visible then hub's presentation is visible</param>
        public void ChangeIcon(Boolean isDesktopVisible)
        {
            // This flag is what ToggleBtn_OnClick reads to decide which event to raise, so it must
            // be stored before the UI is updated.
            ShowingDesktop = isDesktopVisible;
            // While the desktop is showing, the button offers the way back to the presentation, so
            // its tooltip, label and icon describe that return.
            if (ShowingDesktop)
            {
                ToggleButton.ToolTip = (string)StringResources.U4_HubMenuTools_HubShowPresentationTooltip;
                ToggleStatus.Content = (string)HubManifestStringResources.U4_Core_Manifest_HubApplicationsButtonReturn;
                PresentationToggle.Visibility = Visibility.Visible;
                DesktopToggle.Visibility = Visibility.Collapsed;
            }
            else
            {
                ToggleButton.ToolTip = (string)StringResources.U4_HubMenuTools_HubShowDesktopTooltip;
                ToggleStatus.Content = (string)HubManifestStringResources.U4_Core_Manifest_HubApplicationsButtonDesktop;
                DesktopToggle.Visibility = Visibility.Visible;
                PresentationToggle.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// ToggleBtn_OnClick Method that handles what action will take place when the user presses the toggle button (shows desktop or presentation).
        /// </summary>
        /// <param name="sender">Calling object</param>
        /// <param name="e">Event args parameter</param>
        private void ToggleBtn_OnClick(Object sender, RoutedEventArgs e)
        {
            // Exceptions thrown by subscribers are swallowed so that a failing handler does not
            // escape the click.
            try
            {
                // Toggle Button is in desktop mode showing presentation
                if (ShowingDesktop)
                {
                    // This only raises the event. ShowingDesktop changes only when ChangeIcon is
                    // called.
                    ShowPresentationToggleButton?.Invoke(sender, EventArgs.Empty);
                }                
                else
                {
                    // Toggle Button in hub mode showing desktop
                    ShowDesktopToggleButton?.Invoke(sender, EventArgs.Empty);
                }
            }
            catch
            {
                // Ignore
            }
        }
    }
}
