/*
 * A single toggle button that switches between asking for the desktop and asking for the
 * presentation. ShowingDesktop records which one is shown. A click raises the event for the other
 * view, swaps the button style and tooltip, and then flips the flag. ChangeIcon lets the host set
 * the flag and icon to match a change made elsewhere, without raising events. Height scales with
 * the display height.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Intel.Alrovel.UiControls.Lang;


namespace Intel.Alrovel.UiControls.Hub.Display
{
    /// <summary>
    /// Interaction logic for ToggleAuthContainer.xaml
    /// </summary>
    public partial class ToggleAuthContainer : UserControl
    {
        private int _physicalDisplayHeight;
        private bool ShowingDesktop { get; set; }

        private const double PercentageOfBackgroundHeader = 0.091018;

        public event EventHandler ShowDesktopToggleButton;
        public event EventHandler ShowPresentationToggleButton;

        /// <summary>
        /// Constructor
        /// </summary>
        public ToggleAuthContainer(int displayHeight)
        {
            InitializeComponent();
            ShowingDesktop = false;
            _physicalDisplayHeight = 1;
            _physicalDisplayHeight = displayHeight;
        }

        public void SetDesktopToggleButtonSize(double size, int displayHeight)
        {
            _physicalDisplayHeight = displayHeight;
            // Example: size 100 and displayHeight 1080 give 85 * 0.091018 * 1080 / 100, a height
            // of about 83.6.
            Height = (size * 0.85) * PercentageOfBackgroundHeader * _physicalDisplayHeight / 100;
        }

        public void SetToggleVisibility(Visibility visibility)
        {
            toggleBtn.Visibility = visibility;
        }
        /// <summary>
        /// Sets state and icon without raising either event, so the next click asks for the
        /// opposite of isDesktopvisible.
        /// </summary>
        public void ChangeIcon(bool isDesktopvisible)
        {
            ShowingDesktop = isDesktopvisible;
            if (ShowingDesktop)
            {
                SetToggleIcon("ToggleShowPresentationButtonStyle");
                toggleBtn.ToolTip = StringResources.U4_HubMenuTools_HubShowPresentationTooltip;
            }
            else
            {
                SetToggleIcon("ToggleShowDesktopButtonStyle");
                toggleBtn.ToolTip = StringResources.U4_HubMenuTools_HubShowDesktopTooltip;
            }
        }

        private void ToggleBtn_OnClick(object sender, RoutedEventArgs e)
        {
            if (ShowingDesktop)
            {
                // The sender passed on is the clicked button, not this control.
                ShowPresentationToggleButton?.Invoke(sender, EventArgs.Empty);
                SetToggleIcon("ToggleShowDesktopButtonStyle");
                toggleBtn.ToolTip = StringResources.U4_HubMenuTools_HubShowDesktopTooltip;
            }
            else
            {
                ShowDesktopToggleButton?.Invoke(sender, EventArgs.Empty);
                SetToggleIcon("ToggleShowPresentationButtonStyle");
                toggleBtn.ToolTip = StringResources.U4_HubMenuTools_HubShowPresentationTooltip;
            }
            // Flipped after the event is raised, so handlers still see the old value.
            ShowingDesktop = !ShowingDesktop;
        }

        private void SetToggleIcon(string icon)
        {            
           // The style is looked up as a dynamic resource reference by key, so the button follows
           // the resource if it is later replaced.
           toggleBtn.SetResourceReference(StyleProperty, icon);
        }

    }
}
