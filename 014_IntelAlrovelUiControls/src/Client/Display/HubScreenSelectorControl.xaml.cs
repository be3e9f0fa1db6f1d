/*
 * Lists physical displays as selectable items and turns the selection into a status label and a
 * DisplaySelectionChanged event. SetListValues fills the list and picks an initial selection,
 * which raises ListItems_SelectionChanged; that handler writes the label text and passes the
 * selected displays, read back from each item's Tag, to subscribers. IsOpenDisplaysPopUp swaps the
 * compact Displays view for the DisplaysPopup view. GetSelectedItems and GetSelectedItem read the
 * current selection, and SetSelectionMode switches between single and multiple selection.
 */
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.UiControls.Lang;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Intel.Alrovel.UiControls.Client.Display
{
    /// <summary>
    /// Interaction logic for HubScreenSelectorControl.xaml
    /// </summary>
    public partial class HubScreenSelectorControl : UserControl
    {
        /// <summary>
        /// Occurs when display selection has changed
        /// </summary>
        public EventHandler<List<PhysicalDisplay>> DisplaySelectionChanged;
        /// <summary>
        /// Shows one of Displays and DisplaysPopup and collapses the other, but the getter reads
        /// only DisplaysPopup.
        /// </summary>
        public bool IsOpenDisplaysPopUp
        {
            get
            {                
                return DisplaysPopup.Visibility == Visibility.Visible;
            }
            set
            {            
                Displays.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
                DisplaysPopup.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HubScreenSelectorControl"/> class.
        /// </summary>
        public HubScreenSelectorControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Updates the selection labels and raises the selection changed event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string stringToDisplay = "";
            // The "presenting to" text is only a format template. The single-selection branch
            // below fills it in, and the zero and multiple branches replace it.
            if (ListBoxAvailableDisplays.Items.Count > 0)
            {
                 stringToDisplay = StringResources.U4_Plugin_Presentingto;
            }


            if (ListBoxAvailableDisplays.SelectedItems.Count == 1)
            {              
                    // Puts the selected item's content, such as the numbered display label built
                    // in SetListValues, into the template's placeholder.
                    stringToDisplay = string.Format(stringToDisplay, ((ListBoxItem)ListBoxAvailableDisplays.SelectedItem).Content);
            }

            if (ListBoxAvailableDisplays.SelectedItems.Count > 1)
            {
                stringToDisplay = StringResources.U4_Displays_MultipleDisplays;
            }

            if (ListBoxAvailableDisplays.SelectedItems.Count == 0)
            {
                stringToDisplay = StringResources.U4_Main_SelectDisplay;
            }             
            // Both labels always get the same text. The null check skips the update when
            // ControlLabelOn is not set, but the event below is still raised.
            if(ControlLabelOn != null)
            {
                ControlLabelOff.Text = ControlLabelOn.Text = stringToDisplay;
            }          
            // Subscribers receive a new list built from the current selection, so changing that
            // list does not change the ListBox.
            DisplaySelectionChanged?.Invoke(this, GetSelectedItems());
        }

        public int MaxNumOfPresentations = 4;

        private void OpenDisplaysPopUpButton(object sender, RoutedEventArgs e)
        {
            IsOpenDisplaysPopUp = true;
        }

        private void CloseDisplaysPopUpButton(object sender, RoutedEventArgs e)
        {
            IsOpenDisplaysPopUp = false;
        }
        public List<PhysicalDisplay> GetSelectedItems()
        {
            List<PhysicalDisplay> selectedDisplays = new List<PhysicalDisplay>();
            foreach (ListBoxItem selectedDisplay in ListBoxAvailableDisplays.SelectedItems)
            {
                selectedDisplays.Add((PhysicalDisplay)selectedDisplay.Tag);
            }
            return selectedDisplays;
        }
        public PhysicalDisplay GetSelectedItem()
        {
            // Needs at least one selected item, because indexing SelectedItems[0] on an empty
            // selection throws. The "as" cast returns null when the Tag is not a PhysicalDisplay.
            return ((ListBoxItem)ListBoxAvailableDisplays.SelectedItems[0]).Tag as PhysicalDisplay;
        }

        public void SetListValues(Collection<PhysicalDisplay> displays, List<Guid> displaysToPresent = null)
        {
            // Clears the list first, so every call rebuilds it from scratch and keeps no earlier
            // selection.
            ListBoxAvailableDisplays.Items.Clear();
            int presetationCount = 1;
            // Uses the radio-box item style when there is more than one display and the plain list
            // style for one or none.
            ListBoxAvailableDisplays.ItemContainerStyle = displays.Count > 1 ? (Style)FindResource("ScreenSelectionItemRadioBoxList"): (Style)FindResource("ScreenSelectionItemList");
            
            
            bool selectedItemFromDisplaysToPresent = false;
            foreach (PhysicalDisplay display in displays)
            {
                ListBoxItem item = new ListBoxItem();
                // In the regex, "{[0]}" matches the literal text "{0}", so the third display gets
                // "{0}" in the resource replaced with "3".
                item.Content = Regex.Replace(StringResources.U4_HubMenuTools_DisplayNumber, "{[0]}", string.Format("{0}", presetationCount)); ;
                item.Tag = display;
                item.TabIndex = display.NumberOfPresentations;
                // A new ListBoxItem is enabled by default, so whether this item starts selected
                // depends on displaysToPresent containing the display's Id. A null list selects
                // nothing here.
                item.IsSelected = item.IsEnabled && displaysToPresent != null &&  displaysToPresent.Contains(display.Id);           
                ListBoxAvailableDisplays.Items.Add(item);
                presetationCount++;
                if(item.IsSelected)
                {
                    selectedItemFromDisplaysToPresent = true;
                }
            }

            // If nothing was preselected, falls back to the first item so the list is never left
            // without a selection.
            if (!selectedItemFromDisplaysToPresent && ListBoxAvailableDisplays.Items.Count > 0)
            {
                ((ListBoxItem)ListBoxAvailableDisplays.Items[0]).IsSelected = true;
            }

            // With no list of displays to present, sets SelectedIndex to the first enabled item.
            // That makes it the current selection.
            if (displaysToPresent == null)
            {
                for (int i = 0; i < ListBoxAvailableDisplays.Items.Count; i++)
                {
                    if (((ListBoxItem)ListBoxAvailableDisplays.Items[i]).IsEnabled)
                    {
                        ListBoxAvailableDisplays.SelectedIndex = i;
                        break;
                    }
                }
            }
        }

        public void ClearListValues()
        {
            ListBoxAvailableDisplays.Items.Clear();
        }

        public void SetSelectionMode(bool multipleSelection)
        {
            ListBoxAvailableDisplays.SelectionMode = multipleSelection ? System.Windows.Controls.SelectionMode.Multiple : System.Windows.Controls.SelectionMode.Single;
        }        
    }
}
