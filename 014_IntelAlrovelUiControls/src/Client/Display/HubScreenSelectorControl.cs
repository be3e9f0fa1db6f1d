/*
 * Lists physical displays as list box items, each tagged with its PhysicalDisplay, and reports
 * which ones the user selects. SetListValues rebuilds the items and picks an initial selection.
 * Each selection change updates the header labels and raises DisplaySelectionChanged with the
 * displays from GetSelectedItems. IsOpenDisplaysPopUp swaps the Displays panel and the popup, and
 * is driven by the open and close buttons and by focus on the label.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.UiControls.Lang;

namespace Intel.Alrovel.UiControls.Client.Display
{
  using System.Windows.Controls;

  /// <summary>
  /// Interaction logic for HubScreenSelectorControl.xaml
  /// </summary>
  public partial class HubScreenSelectorControl : UserControl
  {
    [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "External framework")]
    public EventHandler<List<PhysicalDisplay>> DisplaySelectionChanged {get; set;}

    public HubScreenSelectorControl()
    {
      InitializeComponent();
    }

    /// <summary>
    /// The header text is picked in order: the presenting-to template when items exist, then filled
    /// with the single selected item's content, or replaced by the multiple-displays text, or by
    /// the select-display prompt when nothing is selected.
    /// </summary>
    private void ListItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      var controlHeaderWhenDisplaysAvailable = "";
      if (ListBoxAvailableDisplays.Items.Count > 0)
      {
        controlHeaderWhenDisplaysAvailable = StringResources.U4_Plugin_Presentingto;
      }

      if (ListBoxAvailableDisplays.SelectedItems.Count == 1)
      {
        // The content is the display-number text built in SetListValues, and it fills the
        // template's {0} placeholder.
        controlHeaderWhenDisplaysAvailable = string.Format(controlHeaderWhenDisplaysAvailable, ((ListBoxItem) ListBoxAvailableDisplays.SelectedItem).Content);
      }

      if (ListBoxAvailableDisplays.SelectedItems.Count > 1)
      {
        controlHeaderWhenDisplaysAvailable = StringResources.U4_Displays_MultipleDisplays;
      }

      if (ListBoxAvailableDisplays.SelectedItems.Count == 0)
      {
        controlHeaderWhenDisplaysAvailable = StringResources.U4_Main_SelectDisplay;
      }

      // Only ControlLabelOn is checked, yet both labels get the same text.
      if( ControlLabelOn != null)
      {
        ControlLabelOff.Text = ControlLabelOn.Text = controlHeaderWhenDisplaysAvailable;
      }

      // Raised on every selection change, including one that leaves the selection empty.
      DisplaySelectionChanged?.Invoke(this, GetSelectedItems());
    }

    private void OpenDisplaysPopUpButton(object sender, RoutedEventArgs e)
    {
      IsOpenDisplaysPopUp = true;
    }

    private void CloseDisplaysPopUpButton(object sender, RoutedEventArgs e)
    {
      IsOpenDisplaysPopUp = false;
    }

    /// <summary>
    /// Shows and hides the displays popup
    /// </summary>
    public bool IsOpenDisplaysPopUp
    {
      // The getter reads only the popup's visibility.
      get { return DisplaysPopup.Visibility == Visibility.Visible; }
      set
      {
        // After the setter, the panel and the popup always have opposite visibility.
        Displays.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
        DisplaysPopup.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
      }
    }

    public int MaxNumOfPresentations { get; } = 4;


    public List<PhysicalDisplay> GetSelectedItems()
    {
      var selected = new List<PhysicalDisplay>();
      foreach (var listBoxItem in ListBoxAvailableDisplays.SelectedItems)
      {
        // The Tag holds the PhysicalDisplay set in SetListValues, and the list keeps the order of
        // SelectedItems.
        selected.Add((PhysicalDisplay) (((ListBoxItem) listBoxItem).Tag));
      }

      return selected;
    }

    public PhysicalDisplay GetSelectedItem()
    {
      // Takes the first selected item and expects at least one to be selected.
      return (ListBoxAvailableDisplays.SelectedItems[0] as ListBoxItem).Tag as PhysicalDisplay;
    }

    public void SetListValues(Collection<PhysicalDisplay> displays, List<Guid> displaysToPresent = null)
    {
      // The old items are removed so numbering restarts at 1 and stale tags are dropped.
      ListBoxAvailableDisplays.Items.Clear();
      // A 1-based position shown in each item's label, so the third display is labelled with 3.
      int numOfDisable = 1;
      // More than one display uses the radio-box item style, and a single display uses the plain
      // list style.
      ListBoxAvailableDisplays.ItemContainerStyle = (displays.Count > 1)
                                                    ? (Style) FindResource("ScreenSelectionItemRadioBoxList")
                                                    : (Style) FindResource("ScreenSelectionItemList");

      var itemsSelected = false;
      foreach (var physicalDisplay in displays)
      {
        var item = new ListBoxItem();
        // The pattern "{[0]}" matches the literal "{0}" in the resource, so for the second display
        // it becomes "2".
        item.Content = Regex.Replace(StringResources.U4_HubMenuTools_DisplayNumber, 
                                     "{[0]}", 
                                     string.Format("{0}", numOfDisable));
        item.Tag = physicalDisplay;
        // The tab order follows the display's NumberOfPresentations value.
        item.TabIndex = physicalDisplay.NumberOfPresentations;
        item.Focusable = true;
        item.IsTabStop = true;
        // A new ListBoxItem is enabled by default, so selection depends only on the display's Id
        // being in displaysToPresent.
        item.IsSelected = item.IsEnabled && displaysToPresent != null && displaysToPresent.Contains(physicalDisplay.Id);
        ListBoxAvailableDisplays.Items.Add(item);
        numOfDisable++;
        if (item.IsSelected)
        {
          itemsSelected = true;
        }
      }

        // if nothing is selected
      if ((itemsSelected == false) && (ListBoxAvailableDisplays.Items.Count > 0))
      {
        ((ListBoxItem) ListBoxAvailableDisplays.Items[0]).IsSelected = true;
      }

        // if no preferences (first time) selected the first enabled display
      if (displaysToPresent == null)
      {
        // With no preference list, the first enabled item is selected through SelectedIndex and
        // the method returns at once.
        for (int i = 0; i < ListBoxAvailableDisplays.Items.Count; i++)
        {
          if (((ListBoxItem) ListBoxAvailableDisplays.Items[i]).IsEnabled)
          {
            ListBoxAvailableDisplays.SelectedIndex = i;
            return;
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
      // Multiple mode lets clicks toggle items independently, so GetSelectedItems can return
      // several displays.
      ListBoxAvailableDisplays.SelectionMode = multipleSelection
                                               ? SelectionMode.Multiple
                                               : SelectionMode.Single;
    }

    /// <summary>
    /// Focusing the label opens the popup, the same as the open button.
    /// </summary>
    private void ControlLabelOn_GotFocus(object sender, RoutedEventArgs e)
    {
      IsOpenDisplaysPopUp = true;
    }
  }
}
