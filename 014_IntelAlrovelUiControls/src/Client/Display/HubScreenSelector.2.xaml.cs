/*
 * A dialog that lets the user pick one or more hub displays to share an image or a UI element to,
 * and reports the pick through a callback. A TryShow method claims the dialog by setting
 * _isUiInUse and storing the callback, and it returns false while an earlier request still holds
 * it. The request ends through Present (GenerateCallback), Close (cancelled arguments) or
 * OnConnectionLost. Each of these clears the flag and raises UiClosed. Take over raises
 * RequestTakeOverToken; a later successful UpdateTakeOverToken stores the token and runs
 * GenerateCallback, so the token travels in the callback's arguments. UI work is queued with
 * Dispatcher.BeginInvoke so the public methods can be called from other threads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Theme;

namespace Intel.Alrovel.UiControls.Client.Display
{
    public partial class HubScreenSelector : UserControl, IHubScreenSelector
    {
        private readonly IModuleRuntimeContext _context;
        /// <summary>
        /// Set by the two TryShow methods; cleared by GenerateCallback, CloseButton_OnClick,
        /// OnConnectionLost and SetNotInUse.
        /// </summary>
        private bool _isUiInUse;
        /// <summary>
        /// Replaced by each accepted TryShow call and invoked by GenerateCallback and
        /// CloseButton_OnClick.
        /// </summary>
        private SharingSelectorEventDelegate _callback;
        private bool _isMultiDisplaySupported;
        /// <summary>
        /// Filled by a successful UpdateTakeOverToken and reset to null once GenerateCallback has
        /// passed it to the callback.
        /// </summary>
        private TakeOverToken _takeOverToken;
        public event EventHandler UiClosed;
        public event EventHandler RequestTakeOverToken;

        /// <summary>
        /// On failure it logs an error and changes nothing. On success it builds the result at once
        /// from the current selection; if nothing is selected, GenerateCallback returns and the
        /// token stays stored for the next Present.
        /// </summary>
        public void UpdateTakeOverToken(bool success, TakeOverToken token)
        {
            if (!success)
            {
                _context.LogManager.LogMessage(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A2"), LogLevel.Error, "HubScreenSelector->UpdateTakeOverToken", "Error updating take over token");
                return;
            }
            _takeOverToken = token;
            GenerateCallback();
        }

        /// <summary>
        /// Returning true means the request was accepted and the UI update was queued; the dialog
        /// content changes later, on the dispatcher thread.
        /// </summary>
        public bool TryShowSharingDialogForImage(SharingSelectorEventDelegate callback, bool multiDisplaySupported,
            string title, string description, byte[] imageBytes, bool slideUp = false, List<Guid> displaysToPresent = null)
        {
            lock (_lockHelper)
            {
                if (_isUiInUse)
                {
                    return false;
                }
            }

            _isUiInUse = true;
            _callback = callback;

            Dispatcher.BeginInvoke(new Action(() =>
            {
                // slideUp hides the details, the content and the large close section and shows
                // only the small close section.
                DetailsSection.Visibility = slideUp ? Visibility.Collapsed : Visibility.Visible;
                ControlHolder.Visibility = slideUp ? Visibility.Collapsed : Visibility.Visible;
                CloseSection.Visibility = slideUp ? Visibility.Collapsed : Visibility.Visible;
                CloseSectionSmall.Visibility = slideUp ? Visibility.Visible : Visibility.Collapsed;

                // Star heights are relative: 0.20 and 0.60 give details and content a 1:3 split
                // for images, while the user-control variant uses 0.10 and 0.70 (1:7).
                DetailsSectionRow.Height = new GridLength(.20, GridUnitType.Star);
                ContentSectionRow.Height = new GridLength(.60, GridUnitType.Star);

                // UpdateRemoteScreens queues its own dispatcher operation, so the display list is
                // rebuilt after the rest of this block has run.
                UpdateRemoteScreens(displaysToPresent);

                TextBlockDescription.Text = description;
                TextBlockTitle.Text = title;
                IsMultiDisplaySupported = multiDisplaySupported;

                // Removes content left over from the previous request before anything new is
                // added.
                ControlHolder.Children.Clear();

                // With null or empty bytes the dialog still opens, but with no content.
                if (imageBytes != null && imageBytes.Length != 0)
                {

                    var imageBit = new BitmapImage();
                    using (var stream = new MemoryStream(imageBytes))
                    {
                        stream.Position = 0;
                        imageBit.BeginInit();
                        imageBit.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                        // OnLoad makes EndInit read the whole stream, so the MemoryStream can be
                        // disposed when the using block ends without losing the image; Freeze then
                        // makes the bitmap read-only.
                        imageBit.CacheOption = BitmapCacheOption.OnLoad;
                        imageBit.UriSource = null;
                        imageBit.StreamSource = stream;
                        imageBit.EndInit();
                    }
                    imageBit.Freeze();

                    var grid = new Grid();

                    var image = new Image
                    {
                        Source = imageBit
                    };

                    grid.Children.Add(image);
                    ControlHolder.Children.Add(grid);
                }
            }));

            return true;
        }

        public bool TryShowSharingDialogForUserControl(SharingSelectorEventDelegate callback, bool multiDisplaySupported,
            string title, string description, UIElement uIControl, bool slideUp = false, List<Guid> displaysToPresent = null)
        {
            lock (_lockHelper)
            {
                if (_isUiInUse)
                {
                    return false;
                }
            }

            _isUiInUse = true;
            _callback = callback;

            Dispatcher.BeginInvoke(new Action(() =>
            {
                DetailsSection.Visibility = slideUp ? Visibility.Collapsed : Visibility.Visible;
                ControlHolder.Visibility = slideUp ? Visibility.Collapsed : Visibility.Visible;
                CloseSection.Visibility = slideUp ? Visibility.Collapsed : Visibility.Visible;
                CloseSectionSmall.Visibility = slideUp ? Visibility.Visible : Visibility.Collapsed;

                DetailsSectionRow.Height = new GridLength(.10, GridUnitType.Star);
                ContentSectionRow.Height = new GridLength(.70, GridUnitType.Star);

                UpdateRemoteScreens(displaysToPresent);

                TextBlockDescription.Text = description;
                TextBlockTitle.Text = title;
                IsMultiDisplaySupported = multiDisplaySupported;

                ControlHolder.Children.Clear();

                if (uIControl != null)
                {
                    // A WPF element can have only one logical parent, so an element still inside a
                    // Grid is removed from it first; adding it while still attached would throw
                    // InvalidOperationException. A parent of another panel type is left as it is.
                    var element = uIControl as FrameworkElement;
                    if ((element != null) && (element.Parent != null))
                    {
                        (element.Parent as Grid)?.Children.Remove(uIControl);
                    }

                    var grid = new Grid();
                    grid.Children.Add(uIControl);
                    ControlHolder.Children.Add(grid);
                }
            }));

            return true;
        }

        /// <summary>
        /// The getter returns the cached value at once. The setter also queues SetSelectionMode on
        /// the selector, and GenerateCallback reads the value to choose between multiple and single
        /// selection.
        /// </summary>
        public bool IsMultiDisplaySupported
        {
            get
            {
                return _isMultiDisplaySupported;
            }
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
        /// Frees the dialog without invoking the callback or raising UiClosed.
        /// </summary>
        public void SetNotInUse()
        {
            _isUiInUse = false;
        }

        private readonly object _lockHelper = new object();
        /// <summary>
        /// HubDisplays starts empty and is read each time a dialog opens, when UpdateRemoteScreens
        /// rebuilds the list.
        /// </summary>
        public HubScreenSelector(IModuleRuntimeContext context)
        {
            _context = context;
            InitializeComponent();
            HubDisplays = new Collection<PhysicalDisplay>();

            ScreenSelector.DisplaySelectionChanged += DisplaySelectionChanged;
        }

        /// <summary>
        /// Stores numberOfPresentations in the item's TabIndex as a per-item counter. The item is
        /// enabled below the maximum; otherwise it is greyed out, disabled and deselected. The
        /// buttons are then recomputed over all items. Example with max 2: an item with 2 is
        /// disabled and deselected, and a selected item with 1 enables both Present and Take over.
        /// An out-of-range index skips the item but still recomputes the buttons.
        /// </summary>
        public void EnableHubScreenSelectorItem(int index, int numberOfPresentations, int maxOfPrensentations)
        {
            if (ScreenSelector.ListBoxAvailableDisplays.Items.Count > index)
            {
                var listBoxItem = (ListBoxItem)ScreenSelector.ListBoxAvailableDisplays.Items[index];
                listBoxItem.TabIndex = numberOfPresentations; 
                if (numberOfPresentations < maxOfPrensentations)
                {
                    listBoxItem.IsEnabled = true;
                    listBoxItem.Foreground = new SolidColorBrush(Colors.Black);
                }
                else
                {
                    listBoxItem.IsEnabled = false;
                    listBoxItem.Foreground = new SolidColorBrush(Colors.DarkGray);
                    listBoxItem.IsSelected = false;
                }
            }
            // Both buttons are reset first, so each stays off unless some selected item re-enables
            // it below.
            ButtonPresent.IsEnabled = false;
            ButtonTakeOver.IsEnabled = false;
            // The loop casts every item to ListBoxItem, so any other item type throws
            // InvalidCastException.
            foreach (ListBoxItem item in ScreenSelector.ListBoxAvailableDisplays.Items)
            {
                if (item.IsSelected && item.TabIndex < maxOfPrensentations)
                {
                    ButtonPresent.IsEnabled = true;
                }
                if (item.IsSelected && item.TabIndex > 0)
                {
                    ButtonTakeOver.IsEnabled = true;
                }
            }
        }

        public Collection<PhysicalDisplay> HubDisplays { get; set; }

        public bool IsUiInUse
        {
            get
            {
                return _isUiInUse;
            }
        }

        /// <summary>
        /// A null list changes nothing, and an empty list disables both buttons. Otherwise Present
        /// stays enabled unless every selected display has reached MaxNumOfPresentations, and Take
        /// over is enabled if any selected display has at least one presentation. Example with max
        /// 1 and counts [1, 0]: one of two is full, so Present is enabled, and Take over is enabled
        /// too.
        /// </summary>
        private void DisplaySelectionChanged(object sender, List<PhysicalDisplay> e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (e != null)
                {
                    if (e.Count == 0)
                    {
                        ButtonPresent.IsEnabled = false;
                        ButtonTakeOver.IsEnabled = false;
                    }
                    else
                    {
                        ButtonPresent.IsEnabled = true;
                        var present = e.Count(x => (x.NumberOfPresentations >= ScreenSelector.MaxNumOfPresentations)) == e.Count;
                        var takeOver = e.Count(x => (x.NumberOfPresentations >= 1)) >= 1;
                        ButtonPresent.IsEnabled = !present;
                        ButtonTakeOver.IsEnabled = takeOver;
                        DisplayHubsScreens();
                    }
                }
            }));
        }

        /// <summary>
        /// All() returns true for an empty list, so a list with no items counts as all disabled.
        /// </summary>
        private bool AreAllHubScreenSelectorItemsDisabled()
        {
            return ScreenSelector.ListBoxAvailableDisplays.Items.Cast<ListBoxItem>().All(item => !item.IsEnabled);
        }

        /// <summary>
        /// The dialog stays in use and the callback stays pending after UiClosed; the result comes
        /// only when UpdateTakeOverToken succeeds and runs GenerateCallback.
        /// </summary>
        private void ButtonTakeOver_Click(object sender, RoutedEventArgs e)
        {
            RequestTakeOverToken?.Invoke(this, EventArgs.Empty);
            UiClosed?.Invoke(this, EventArgs.Empty);
        }

        private void UpdateRemoteScreens(List<Guid> displaysToPresent = null)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ScreenSelector.ClearListValues();
                ScreenSelector.SetListValues(HubDisplays, displaysToPresent);

                // Display the hub screens
                DisplayHubsScreens();
            }));
        }

        /// <summary>
        /// The selection popup opens only when there is more than one hub display; with zero or one
        /// it is closed.
        /// </summary>
        private void DisplayHubsScreens()
        {
            if (HubDisplays.Count > 1)
                // Open dropDown for selecting more hub screens
                ScreenSelector.IsOpenDisplaysPopUp = true;
            else
                ScreenSelector.IsOpenDisplaysPopUp = false;
        }

        private void ButtonPresent_Click(object sender, RoutedEventArgs e)
        {
            GenerateCallback();
        }

        /// <summary>
        /// With no selection it returns quietly and the dialog stays in use. The callback runs
        /// while _isUiInUse is still true, so a TryShow call made from inside the callback is
        /// refused.
        /// </summary>
        public void GenerateCallback()
        {
            var selectedDisplays = ScreenSelector.GetSelectedItems();

            if (selectedDisplays.Count == 0)
            {
                return;
            }

            var sharingDialogArgs = new SharingDialogArgs();
            if (IsMultiDisplaySupported)
            {
                foreach (var selectedDisplay in selectedDisplays)
                {
                    if (selectedDisplay != null)
                    {
                        sharingDialogArgs.TargetDisplayIds.Add(selectedDisplay.Id);
                    }
                    else
                    {
                        // A single null entry cancels the whole result with no callback; it is not
                        // skipped.
                        return;
                    }
                }
            }
            else
            {
                var selectedItem = ScreenSelector.GetSelectedItem();
                if (selectedItem != null)
                {
                    sharingDialogArgs.TargetDisplayIds.Add(selectedItem.Id);
                }
                else
                {
                    return;
                }
            }
            sharingDialogArgs.TakeOverToken = _takeOverToken;
            _callback(sharingDialogArgs);
            _isUiInUse = false;
            UiClosed?.Invoke(this, EventArgs.Empty);
            _takeOverToken = null;
        }

        /// <summary>
        /// The popup is closed on the dispatcher, but the flag is cleared and UiClosed is raised at
        /// once on the calling thread, before that queued work runs. The stored callback is never
        /// invoked.
        /// </summary>
        public void OnConnectionLost()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ScreenSelector.IsOpenDisplaysPopUp = false;
                // Raises ButtonBase.ClickEvent as a routed event from the list box, so Click
                // handlers along its route run.
                ScreenSelector.ListBoxAvailableDisplays.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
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
            // A cancelled result carries RequestCancelled and no target display ids.
            var sharingDialogArgs = new SharingDialogArgs();
            sharingDialogArgs.RequestCancelled = true;
            _callback(sharingDialogArgs);
            _isUiInUse = false;
            UiClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
