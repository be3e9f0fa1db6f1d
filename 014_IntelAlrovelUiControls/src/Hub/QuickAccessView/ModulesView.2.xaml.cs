/*
 * Lays out the hub's quick-access module area in two modes: a large icon grid, or a
 * selected-module mode where one module view is shown above a thin horizontal strip of small
 * icons. AllocateModule places incoming holders either into the selected-view panel (hidden at
 * first) or into the icon list. ShowAllocatedUi later reveals the holder whose tagged DisplayView
 * has the same module owner and switches to selected mode. Resize and ResizeIconList share
 * SizeIcon, MarginIcon and IsModuleSelectedMode, so Resize must run before icons are sized; the
 * constructor does this with Resize(false).
 */
using System.Windows;
using System.Windows.Controls;
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.Common.Display.Hub;
using Brushes = System.Windows.Media.Brushes;
using System;

namespace Intel.Alrovel.UiControls.Hub.QuickAccessView
{
    /// <summary>
    /// Interaction logic for ModulesView.xaml
    /// </summary>
    public partial class ModulesView : UserControl
    {
        /// <summary>
        /// Icon edge length in pixels, 100 in grid mode and 28 in selected mode; set only by
        /// Resize.
        /// </summary>
        int SizeIcon;
        /// <summary>
        /// Uniform margin around each icon, 25 in grid mode and 7 in selected mode, so one icon
        /// takes SizeIcon + 2 * MarginIcon.
        /// </summary>
        double MarginIcon;
        bool IsModuleSelectedMode = false;
        public ModulesView()
        {
            InitializeComponent();
            Resize(false);
        }

        /// <summary>
        /// Routes a holder by its view type; any other view type is ignored and the holder is not
        /// added anywhere.
        /// </summary>
        public void AllocateModule(FrameworkElement holder, HubAllocationInfo hubAllocationInfo)
        {
            HubDisplayViewType viewType = hubAllocationInfo.ViewType;
            switch (viewType)
            {
                // Module views start collapsed and become visible only through
                // ShowAllocatedQuickAccessAppView.
                case HubDisplayViewType.QuickAccessAppView:
                    holder.Visibility = Visibility.Collapsed;
                    ModuleSelectedView.Children.Add(holder);
                    break;
                case HubDisplayViewType.QuickAccessApps:
                    // Uses the size of the current mode so a new icon matches the existing ones
                    // without calling Resize again.
                    holder.Width = holder.Height = SizeIcon;
                    holder.Margin = new Thickness(MarginIcon);
                    ModulesSelectionModulesList.Children.Add(holder);
                    ResizeIconList(IsModuleSelectedMode);
                    break;
            }
        }

        /// <summary>
        /// Returns true once a matching view is already allocated; the showing itself is queued on
        /// the dispatcher and happens later, after this method returns.
        /// </summary>
        public bool ShowAllocatedUi(DisplayView displayView)
        {
            HubDisplayViewType viewType = displayView.HubAllocationInfo.ViewType;
            if (viewType == HubDisplayViewType.QuickAccessAppView)
            {
                if (IsQuickAccessAppViewAllocated(displayView))
                {
                    // BeginInvoke only queues the call, so callers see true before the view
                    // actually becomes visible.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ShowAllocatedQuickAccessAppView(displayView);
                    }));

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sets the mode flag first, because ResizeIconList and later layout read the stored mode
        /// rather than the argument.
        /// </summary>
        public void Resize(bool isModuleSelectedMode)
        {
            IsModuleSelectedMode = isModuleSelectedMode;

            if (isModuleSelectedMode)
            {
                // Selected mode: the module view gets a 500-pixel row and the icons get a
                // 100-pixel row that scrolls horizontally.
                SizeIcon = 28;
                MarginIcon = 7;
                GridModuleView.Visibility = Visibility.Visible;
                GridRowModuleView.Height = new GridLength(500);
                BorderModuleViewSeparator.Visibility = Visibility.Visible;
                GridRowModuleIconsList.Height = new GridLength(100);
                ScrollModulesIconList.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                ScrollModulesIconList.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                // Children are cast to Grid here, so holders added to the icon list are expected
                // to be Grid elements; any other element type makes this loop throw
                // InvalidCastException.
                foreach (Grid btn_grid in ModulesSelectionModulesList.Children)
                {
                    btn_grid.Height = btn_grid.Width = SizeIcon;
                    btn_grid.Margin = new Thickness(MarginIcon);
                }
            }
            else
            {
                // Grid mode hides the module view row completely and lets the icon list scroll
                // vertically.
                SizeIcon = 100;
                MarginIcon = 25;
                BorderModuleViewSeparator.Visibility = Visibility.Collapsed;
                GridModuleView.Visibility = Visibility.Collapsed;
                GridRowModuleView.Height = new GridLength(0);
                ResizeIconList(IsModuleSelectedMode);
                ScrollModulesIconList.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                ScrollModulesIconList.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                foreach (Grid btn_grid in ModulesSelectionModulesList.Children)
                {
                    btn_grid.Height = btn_grid.Width = SizeIcon;
                    btn_grid.Margin = new Thickness(MarginIcon);
                }
            }

            ResizeIconList(IsModuleSelectedMode);
        }

        /// <summary>
        /// A view counts as allocated when some child's Tag is a DisplayView with the same
        /// ModuleOwnerId; children with no DisplayView tag are skipped.
        /// </summary>
        private bool IsQuickAccessAppViewAllocated(DisplayView displayView)
        {
            if(displayView == null)
            {
                return false;
            }

            foreach (Grid grid in ModuleSelectedView.Children)
            {
                DisplayView tag_displayView = grid.Tag as DisplayView;
                if (tag_displayView != null && tag_displayView.HubAllocationInfo.ModuleOwnerId == displayView.HubAllocationInfo.ModuleOwnerId)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Makes every matching holder visible and collapses all others, so only one module's views
        /// show at a time.
        /// </summary>
        private void ShowAllocatedQuickAccessAppView(DisplayView displayView)
        {
            foreach (Grid grid in ModuleSelectedView.Children)
            {
                DisplayView tag_displayView = grid.Tag as DisplayView;
                if (tag_displayView != null && tag_displayView.HubAllocationInfo.ModuleOwnerId == displayView.HubAllocationInfo.ModuleOwnerId)
                {
                    grid.Visibility = Visibility.Visible;
                    // Runs once for each matching child; repeated calls set the same values again.
                    Resize(true);
                }
                else
                {
                    grid.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Leaving selected mode only collapses the view area; the holders stay in
        /// ModuleSelectedView for later reuse.
        /// </summary>
        private void CloseModuleSelected(object sender, RoutedEventArgs e)
        {
            Resize(false);
        }

        private void ResizeIconList(bool isModuleSelectedMode)
        {
            if (isModuleSelectedMode)
            {
                // The strip is one row wide: each icon takes 28 + 2 * 7 = 42 pixels, so 10 icons
                // give a width of 420.
                ModulesSelectionModulesList.Width = ModulesSelectionModulesList.Children.Count * (SizeIcon + MarginIcon * 2);
            }
            else
            {
                // Five icons per row at 150 pixels each in grid mode: 7 icons give ceil(7 / 5) = 2
                // rows, a height of 300; more than 20 icons cap the height at 600 and leave the
                // rest to the scroll viewer.
                GridRowModuleIconsList.Height = ModulesSelectionModulesList.Children.Count > 20 ? new GridLength(600) : new GridLength(Math.Ceiling((double)ModulesSelectionModulesList.Children.Count / 5) * (SizeIcon + MarginIcon * 2));
                // Up to five icons the width follows the count, for example 3 * 150 = 450; above
                // five it is fixed at 750, which is exactly five columns.
                ModulesSelectionModulesList.Width = ModulesSelectionModulesList.Children.Count > 5 ? 750 : ModulesSelectionModulesList.Children.Count * (SizeIcon + MarginIcon * 2);
            } 
        }
    }
}
