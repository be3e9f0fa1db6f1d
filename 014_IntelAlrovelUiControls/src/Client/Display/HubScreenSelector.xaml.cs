/*
 * A popup dialog that lets the user pick one or more hub displays and share either an image or a
 * UI element onto them. One of the two show methods claims the dialog under a lock, stores the
 * caller's callback and fills the popup on the dispatcher thread from HubDisplays, which must
 * already be populated. Selection changes from the embedded ScreenSelector decide whether the
 * Present and Take Over buttons are enabled. Present calls GenerateCallback, which sends the
 * selected display ids to the callback and frees the dialog. Take Over raises RequestTakeOverToken
 * instead, and the dialog finishes when the host answers through UpdateTakeOverToken. Closing
 * sends a cancelled result to the same callback.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Intel.Alrovel.Common.Display;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Intel.Alrovel.Common.Context.Client;
using Intel.Alrovel.Common.Extensions;

namespace Intel.Alrovel.UiControls.Client.Display
{
    /// <summary>
    /// Interaction logic for HubScreenSelector.xaml
    /// </summary>
    public partial class HubScreenSelector : UserControl, IHubScreenSelector
    {
        #region Private Fields
        /// <summary>
        /// Required; used for logging and to read whether the local user is currently presenting.
        /// </summary>
        private readonly IClientModuleRuntimeContext _clientContext;
        /// <summary>
        /// Ids of the displays chosen on the last GenerateCallback, replaced each time;
        /// SetValueToTakeOverButton compares new selections against it.
        /// </summary>
        private List<Guid> _displaysImPresenting;
        /// <summary>
        /// Claimed under _lockHelper by the two show methods. Cleared by GenerateCallback, the
        /// close button, OnConnectionLost and SetNotInUse.
        /// </summary>
        private bool _isUiInUse;
        /// <summary>
        /// Stored by the show methods and invoked with either the chosen displays or a cancelled
        /// result.
        /// </summary>
        private SharingSelectorEventDelegate _callback;
        private bool _isMultiDisplaySupported;
        /// <summary>
        /// Set only by a successful UpdateTakeOverToken, attached to the next callback result, then
        /// reset to null so a later plain Present carries none.
        /// </summary>
        private TakeOverToken _takeOverToken;
        private readonly object _lockHelper = new object();
        #endregion Private Variables

        #region Public Events
        /// <summary>
        /// UI closed event
        /// </summary>
        public event EventHandler UiClosed;

        /// <summary>
        /// Request take over token
        /// </summary>
        public event EventHandler RequestTakeOverToken;

        /// <summary>
        /// update the take over token and activates the callback
        /// </summary>
        public void UpdateTakeOverToken(bool success, TakeOverToken token)
        {
            // On failure only a warning is logged; the stored token, callback and in-use flag stay
            // as they were.
            if (!success)
            {
                //Log Error
                _clientContext.LogManager.LogMessage(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A2"), Intel.Alrovel.Common.Logging.LogLevel.Warning, "HubScreenSelector->UpdateTakeOverToken", "Error updating take over token");
                return;
            }
            _takeOverToken = token;
            // Completes the take-over path by sending the current selection to the callback
            // together with this token.
            GenerateCallback();
        }
        #endregion Public Events

        #region Public Methods
        /// <summary>
        /// Show the hub screen selector UI for Images
        /// </summary>
        /// <param name="callback">act on the screen selection</param>
        /// <param name="multiDisplaySupported">multi-display support status</param>
        /// <param name="title">Title that appears at the top of the popup UI</param>
        /// <param name="description">the description / message</param>
        /// <param name="imageBytes">image bytes</param>
        /// <param name="slideUp">popup from bottom to top</param>
        /// <param name="displaysToPresent">list of display to present</param>
        /// <returns>success or failure</returns>
        public bool TryShowSharingDialogForImage(SharingSelectorEventDelegate callback, bool multiDisplaySupported, string title, string description, Byte[] imageBytes, bool slideUp = false, List<Guid> displaysToPresent = null)
        {
            // Check and claim happen under one lock, so of two concurrent callers only one gets
            // true; the other's callback is never stored.
            lock (_lockHelper)
            {
                if (_isUiInUse)
                {
                    return false;
                }
                _isUiInUse = true;
            }

            _callback = callback;

            // All UI work is queued to the dispatcher, so this returns true before the content is
            // shown and can be called from any thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // slideUp hides the details, the content and the large close button, leaving only
                // the small close button.
                DetailsSection.Visibility = slideUp ? Visibility.Collapsed : Visibility.Visible;
                ControlHolder.Visibility = slideUp ? Visibility.Collapsed : Visibility.Visible;
                CloseSection.Visibility = slideUp ? Visibility.Collapsed : Visibility.Visible;
                CloseSectionSmall.Visibility = slideUp ? Visibility.Visible : Visibility.Collapsed;

                // The image dialog gives details and content a 1:3 star ratio, against 1:7 in the
                // user-control dialog.
                DetailsSectionRow.Height = new GridLength(0.2, GridUnitType.Star);
                ContentSectionRow.Height = new GridLength(0.6, GridUnitType.Star);

                // This queues another dispatcher action, so the display list is rebuilt after the
                // rest of this block has run.
                UpdateRemoteScreens(displaysToPresent);

                TextBlockDescription.Text = description;
                TextBlockTitle.Text = title;
                IsMultiDisplaySupported = multiDisplaySupported;
                // Removes the previous dialog's content; with null or empty bytes the content area
                // stays empty.
                ControlHolder.Children.Clear();

                if (imageBytes != null && imageBytes.Length > 0)
                {
                    var image = new BitmapImage();
                    using (var mem = new MemoryStream(imageBytes))
                    {
                        mem.Position = 0;
                        image.BeginInit();
                        image.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                        // OnLoad decodes the whole stream during EndInit, so the bitmap survives
                        // disposal of the MemoryStream; Freeze then makes it immutable and usable
                        // across threads.
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        image.UriSource = null;
                        image.StreamSource = mem;
                        image.EndInit();
                    }
                    image.Freeze();

                    var grid = new Grid();
                    System.Windows.Controls.Image myImage = new System.Windows.Controls.Image { Source = image };
                    grid.Children.Add(myImage);
                    ControlHolder.Children.Add(grid);
                }
            }));
            return true;
        }

        /// <summary>
        /// Show the hub screen selector UI for UserControls
        /// </summary>
        /// <param name="callback">act on the screen selection</param>
        /// <param name="multiDisplaySupported">multi-display support status</param>
        /// <param name="title">Title that appears at the top of the popup UI</param>
        /// <param name="description">the description / message</param>
        /// <param name="uIControl">the ui to display on the popup ui</param>
        /// <param name="slideUp">popup from bottom to top</param>
        /// <param name="displaysToPresent">list of display to present</param>
        /// <returns>success or failure</returns>
        public bool TryShowSharingDialogForUserControl(SharingSelectorEventDelegate callback, bool multiDisplaySupported, string title, string description, UIElement uIControl, bool slideUp = false, List<Guid> displaysToPresent = null)
        {
            lock (_lockHelper)
            {
                if (_isUiInUse)
                {
                    return false;
                }
                _isUiInUse = true;
            }

            _callback = callback;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                DetailsSection.Visibility = slideUp ? Visibility.Collapsed : Visibility.Visible;
                ControlHolder.Visibility = slideUp ? Visibility.Collapsed : Visibility.Visible;
                CloseSection.Visibility = slideUp ? Visibility.Collapsed : Visibility.Visible;
                CloseSectionSmall.Visibility = slideUp ? Visibility.Visible : Visibility.Collapsed;

                // Details and content get a 1:7 star ratio here, so the hosted control gets more
                // height than the image does.
                DetailsSectionRow.Height = new GridLength(0.1, GridUnitType.Star);
                ContentSectionRow.Height = new GridLength(0.7, GridUnitType.Star);

                UpdateRemoteScreens(displaysToPresent);

                TextBlockDescription.Text = description;
                TextBlockTitle.Text = title;
                IsMultiDisplaySupported = multiDisplaySupported;
                ControlHolder.Children.Clear();

                // A null control leaves the content area empty after the Clear above.
                if (uIControl != null)
                {
                    //check if the UI has a parent and removed from existing parent container
                    var frameworkElement = uIControl as FrameworkElement;
                    // A WPF element can have only one parent, so a control still hosted elsewhere
                    // is detached first; removal is attempted only when that parent is a Grid.
                    if (frameworkElement?.Parent != null)
                    {
                        (frameworkElement.Parent as Grid)?.Children.Remove(uIControl);
                    }
                    var grid = new Grid();
                    grid.Children.Add(uIControl);
                    ControlHolder.Children.Add(grid);
                }
            }));
            return true;
        }

        /// <summary>
        /// Indicate whether multi-display presentation is supported or not
        /// </summary>
        public bool IsMultiDisplaySupported
        {
            get { return _isMultiDisplaySupported; }
            // The field changes at once on the caller's thread, while the selector's selection
            // mode is switched later on the dispatcher; GenerateCallback reads this value to
            // choose its single or multi branch.
            set
            {
                _isMultiDisplaySupported = value;
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    ScreenSelector.SetSelectionMode(value);
                }));
            }
        }

        /// <summary>
        /// HubScreenSelector constructor must take in the client module runtime context
        /// </summary>
        public HubScreenSelector(IClientModuleRuntimeContext clientModuleRuntimeContext)
        {
            // A null context is rejected before any UI is built.
            _clientContext = clientModuleRuntimeContext ?? throw new ArgumentNullException(nameof(clientModuleRuntimeContext));
            InitializeComponent();

            // Starts empty; the host fills it before showing the dialog, because
            // UpdateRemoteScreens and DisplayHubsScreens read it.
            HubDisplays = new Collection<PhysicalDisplay>();
            ScreenSelector.DisplaySelectionChanged += DisplaySelectionChanged;
        }

        /// <summary>
        /// Set flag to not in use
        /// </summary>
        public void SetNotInUse()
        {
            // Clears the flag without the lock, without invoking the callback and without raising
            // UiClosed.
            _isUiInUse = false;
        }

        /// <summary>
        /// Enable/ disable hub screens in the selector
        /// </summary>
        /// <param name="index">index of the item in list</param>
        /// <param name="numberOfPresentations">Number of present / takerover</param>
        /// <param name="maxOfPresentations">Maximum present / takeover</param>
        public void EnableHubScreenSelectorItem(int index, int numberOfPresentations, int maxOfPresentations)
        {
            // An out-of-range index skips the item update, but both buttons are still recomputed
            // below.
            if (ScreenSelector.ListBoxAvailableDisplays.Items.Count > index)
            {
                var item = (ListBoxItem)ScreenSelector.ListBoxAvailableDisplays.Items[index];
                // TabIndex holds the item's presentation count, read back in the loop below. With
                // max 2, a count of 1 keeps the item enabled; a count of 2 disables and deselects
                // it.
                item.TabIndex = numberOfPresentations;
                if (numberOfPresentations < maxOfPresentations)
                {
                    item.IsEnabled = true;
                    item.Foreground = new SolidColorBrush(Colors.Black);
                }
                else
                {
                    item.IsEnabled = false;
                    item.Foreground = new SolidColorBrush(Colors.DarkGray);
                    item.IsSelected = false;
                }
            }
            // Both buttons are reset and then enabled from the selected items: Present if any is
            // under the maximum, Take Over if any has at least one presentation. Selected counts 2
            // and 0 with max 2 enable both.
            ButtonPresent.IsEnabled = false;
            ButtonTakeOver.IsEnabled = false;

            foreach (ListBoxItem itemToCheck in ScreenSelector.ListBoxAvailableDisplays.Items)
            {
                if (itemToCheck.IsSelected && itemToCheck.TabIndex < maxOfPresentations)
                {
                    ButtonPresent.IsEnabled = true;
                }

                if (itemToCheck.IsSelected && itemToCheck.TabIndex > 0)
                {
                    ButtonTakeOver.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Holds the hub display list
        /// </summary>
        public Collection<PhysicalDisplay> HubDisplays { get; set; }

        /// <summary>
        /// Checks if UI is in use or not
        /// </summary>
        public bool IsUiInUse => _isUiInUse;
        #endregion Public Methods

        #region Private Method
        /// <summary>
        /// Called if the Display selection in the List Box Changes
        /// </summary>
        /// <param name="sender">event sender.  Expected to be the HubDisplaySelector object</param>
        /// <param name="displays">A collection of physical displays to show the image on.</param>
        private void DisplaySelectionChanged(object sender, List<PhysicalDisplay> displays)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // A null list leaves the buttons as they are.
                if (displays == null)
                {
                    return;
                }

                if (displays.Count == 0)
                {
                    ButtonPresent.IsEnabled = false;
                    ButtonTakeOver.IsEnabled = false;
                    return;
                }

                ButtonPresent.IsEnabled = true;

                // True only when every selected display is at or above MaxNumOfPresentations. With
                // max 1, counts [1, 0] give false and Present stays enabled; counts [1, 1] give
                // true and Present is disabled.
                var allPresenting = displays.Count(x => x.NumberOfPresentations >= ScreenSelector.MaxNumOfPresentations) == displays.Count;

                SetValueToTakeOverButton(displays);
                ButtonPresent.IsEnabled = !allPresenting;

                DisplayHubsScreens();
            }));
        }

        private void SetValueToTakeOverButton(List<PhysicalDisplay> displays)
        {
            if (_clientContext.SessionContext.MyUserInfo.IsPresenting)
            {
                // With a remembered selection, the button is enabled when any listed display is
                // not one of those ids, or when any listed display has more than one presentation.
                // Mine {A} with [A(1)] enables nothing, while [A(1), B(0)] enables it through B.
                // This branch never disables the button.
                if (_displaysImPresenting != null && _displaysImPresenting.Count > 0)
                {
                    foreach (var display in displays)
                    {
                        var numOfDisplaysPresenting = _displaysImPresenting.Any(x =>
                            x.Equals(display.Id));
                        var displaysWithoutPresentation = displays.Any(x => x.NumberOfPresentations > 1);

                        if (numOfDisplaysPresenting && !displaysWithoutPresentation)
                        {
                            continue;
                        }

                        ButtonTakeOver.IsEnabled = true;
                    }

                    return;
                }

                // Presenting with no remembered ids requires a display with at least two
                // presentations.
                var numberOfPresent = displays.Any(x => x.NumberOfPresentations > 1);
                ButtonTakeOver.IsEnabled = numberOfPresent;
            }
            else
            {
                // A user who is not presenting needs only one display with at least one
                // presentation.
                var numberOfPresent = displays.Any(x => x.NumberOfPresentations >= 1);
                ButtonTakeOver.IsEnabled = numberOfPresent;
            }
        }

        /// <summary>
        /// provides take over action
        /// </summary>
        private void ButtonTakeOver_Click(object sender, RoutedEventArgs e)
        {
            // The callback is not invoked here; it runs when UpdateTakeOverToken receives a token.
            // UiClosed is raised at once, while the dialog stays in use until then.
            RequestTakeOverToken?.Invoke(this, EventArgs.Empty);
            UiClosed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// update the remote screens in the listview
        /// </summary>
        /// <param name="displaysToPresent"></param>
        private void UpdateRemoteScreens(List<Guid> displaysToPresent = null)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // The list is rebuilt from HubDisplays each time, with displaysToPresent passed
                // along.
                ScreenSelector.ClearListValues();
                ScreenSelector.SetListValues(HubDisplays, displaysToPresent);
                DisplayHubsScreens();
            }));
        }

        /// <summary>
        /// Open the display listview
        /// </summary>
        private void DisplayHubsScreens()
        {
            // The display popup opens only when there are at least two hub displays; with zero or
            // one it is closed.
            if (HubDisplays.Count > 1)
            {
                ScreenSelector.IsOpenDisplaysPopUp = true;
            }
            else
            {
                ScreenSelector.IsOpenDisplaysPopUp = false;
            }
        }

        /// <summary>
        /// Button click to presenting
        /// </summary>
        private void ButtonPresent_Click(object sender, RoutedEventArgs e)
        {
            // Uses whatever token is stored, which is null unless a take-over is pending.
            GenerateCallback();
        }
        #endregion Private Methods

        public void GenerateCallback()
        {
            // An empty selection returns without invoking the callback, and the dialog stays in
            // use.
            var displayList = ScreenSelector.GetSelectedItems();

            if (displayList.Count == 0)
            {
                return;
            }

            // Replaced before the result is built, so even if a null entry aborts below, this list
            // already holds the new selection.
            _displaysImPresenting = new List<Guid>();

            foreach (var display in displayList)
            {
                _displaysImPresenting.Add(display.Id);
            }

            //publish our event
            var callbackArgs = new SharingDialogArgs();
            // In multi mode every selected id is sent and any null entry aborts without a
            // callback; otherwise only the single selected item is sent.
            if (IsMultiDisplaySupported)
            {
                foreach (PhysicalDisplay d in displayList)
                {
                    if (d != null)
                    {
                        callbackArgs.TargetDisplayIds.Add(d.Id);
                    }
                    else
                    {
                        return;
                    }
                }
            }
            else
            {
                //get the selected display
                PhysicalDisplay display = ScreenSelector.GetSelectedItem();
                if (display != null)
                {
                    callbackArgs.TargetDisplayIds.Add(display.Id);
                }
                else
                {
                    return;
                }
            }

            callbackArgs.TakeOverToken = _takeOverToken;
            // The callback runs first, then the dialog is freed and UiClosed raised, and only then
            // is the token cleared.
            _callback.Invoke(callbackArgs);

            _isUiInUse = false;
            UiClosed?.Invoke(this, EventArgs.Empty);

            _takeOverToken = null;
        }

        public void OnConnectionLost()
        {
            // Closes the popup and raises a Click routed event on the display list on the UI
            // thread. The flag and UiClosed are handled right away on the caller's thread, without
            // invoking the callback.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ScreenSelector.IsOpenDisplaysPopUp = false;
                ScreenSelector.ListBoxAvailableDisplays.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
            }));

            _isUiInUse = false;
            UiClosed?.Invoke(this, EventArgs.Empty);
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ScreenSelector.IsOpenDisplaysPopUp = false;
            }));
            //publish a cancelled event
            var eventArgs = new SharingDialogArgs()
            {
                RequestCancelled = true
            };

            // A cancelled result carries no target displays; the in-use flag is cleared only after
            // the callback returns.
            _callback.Invoke(eventArgs);
            _isUiInUse = false;
            UiClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
