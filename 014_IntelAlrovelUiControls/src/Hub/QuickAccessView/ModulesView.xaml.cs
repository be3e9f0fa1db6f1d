/*
 * Lays out a quick-access panel in two modes. One is a large grid of module icons. The other shows
 * one app view above a small strip of icons. AllocateModule puts each incoming holder either into
 * the app view host, hidden, or into the icon list. ShowAllocatedUi later reveals a stored app
 * view and switches to the selected mode, and CloseModuleSelected switches back. Resize stores the
 * mode and the icon size and margin in shared fields and restyles the existing icons, then
 * ResizeIconList derives the list's width and row height from the icon count.
 */
namespace Intel.Alrovel.UiControls.Hub.QuickAccessView
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    using Intel.Alrovel.Common.Display;
    using Intel.Alrovel.Common.Display.Hub;

    /// <summary>
    /// Interaction logic for ModulesView.xaml
    /// </summary>
    public partial class ModulesView
    {
        /// <summary>
        /// Edge length and uniform margin for each icon holder. Resize sets them, and they are read
        /// when icons are added and when list dimensions are computed.
        /// </summary>
        private int SizeIcon;
        private double MarginIcon;
        /// <summary>
        /// True while an app view is shown. AllocateModule passes it to ResizeIconList so a new
        /// icon follows the current layout.
        /// </summary>
        private bool IsModuleSelectedMode;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ModulesView"/> class.
        /// </summary>
        public ModulesView()
        {
            // The XAML controls must exist before Resize sets their sizes and visibility.
            this.InitializeComponent();

            // Starts in the icon-grid mode, which also sets SizeIcon and MarginIcon before any
            // icon can be added.
            this.Resize(false);
        }
        #endregion

        /// <summary>
        /// Allocates the module.
        /// </summary>
        /// <param name="holder">The holder.</param>
        /// <param name="hubAllocationInfo">The hub allocation information.</param>
        public void AllocateModule(FrameworkElement holder, HubAllocationInfo hubAllocationInfo)
        {
            var viewType = hubAllocationInfo.ViewType;
            // View types other than these two cases are not added anywhere.
            switch (viewType)
            {
                case HubDisplayViewType.QuickAccessAppView:
                    // App views start hidden and become visible only through
                    // ShowAllocatedQuickAccessAppView.
                    holder.Visibility = Visibility.Collapsed;
                    this.ModuleSelectedView.Children.Add(holder);
                    break;
                case HubDisplayViewType.QuickAccessView:
                    // A new icon takes the current mode's size, so an icon added in selected mode
                    // gets size 28 and margin 7.
                    holder.Width = holder.Height = this.SizeIcon;
                    holder.Margin = new Thickness(this.MarginIcon);
                    this.ModulesSelectionModulesList.Children.Add(holder);
                    this.ResizeIconList(this.IsModuleSelectedMode);
                    break;
            }
        }

        /// <summary>
        /// Shows the allocated user interface.
        /// </summary>
        /// <param name="displayView">The display view.</param>
        /// <returns>System.Boolean.</returns>
        public bool ShowAllocatedUi(DisplayView displayView)
        {
            // Returns true only when the view is an app view and a holder with the same owner id
            // and view id was already allocated. The view is shown later on the UI dispatcher, so
            // true means the showing is queued, not yet done.
            if (displayView.HubAllocationInfo.ViewType == HubDisplayViewType.QuickAccessAppView &&
                this.IsQuickAccessAppViewAllocated(displayView))
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.ShowAllocatedQuickAccessAppView(displayView);
                }), null);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Resize modules icons list
        /// </summary>
        /// <param name="isModuleSelectedMode">If is true, Module view is visible to select an app</param>
        public void Resize(bool isModuleSelectedMode)
        {
            this.IsModuleSelectedMode = isModuleSelectedMode;
            if (isModuleSelectedMode)
            {
                // In this mode each icon takes 28 + 2*7 = 42 units, in one horizontally scrolling
                // strip below a 500-high app view row.
                this.SizeIcon = 28;
                this.MarginIcon = 7;
                this.GridModuleView.Visibility = Visibility.Visible;
                this.GridRowModuleView.Height = new GridLength(500);
                this.BorderModuleViewSeparator.Visibility = Visibility.Visible;
                this.GridRowModuleIconsList.Height = new GridLength(100);
                this.ScrollModulesIconList.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                this.ScrollModulesIconList.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                // Every child is cast to Grid, so holders added to the list must be Grid instances
                // or this loop throws.
                foreach (Grid child in this.ModulesSelectionModulesList.Children)
                {
                    child.Height = child.Width = this.SizeIcon;
                    child.Margin = new Thickness(this.MarginIcon);
                }
            }
            else
            {
                // In this mode each icon takes 100 + 2*25 = 150 units, and five per row fill the
                // 750 width used by ResizeIconList.
                this.SizeIcon = 100;
                this.MarginIcon = 25;
                this.BorderModuleViewSeparator.Visibility = Visibility.Collapsed;
                this.GridModuleView.Visibility = Visibility.Collapsed;
                this.GridRowModuleView.Height = new GridLength(0);
                this.ResizeIconList(this.IsModuleSelectedMode);
                this.ScrollModulesIconList.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                this.ScrollModulesIconList.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                foreach (Grid child in this.ModulesSelectionModulesList.Children)
                {
                    child.Height = child.Width = this.SizeIcon;
                    child.Margin = new Thickness(this.MarginIcon);
                }
            }

            // Runs after the new size and margin are stored, so the computed dimensions match the
            // restyled icons.
            this.ResizeIconList(this.IsModuleSelectedMode);
        }

        /// <summary>
        /// Determines whether [is quick access application view allocated] [the specified display view].
        /// </summary>
        /// <param name="displayView">The display view.</param>
        /// <returns><c>true</c> if [is quick access application view allocated] [the specified display view]; otherwise, <c>false</c>.</returns>
        private bool IsQuickAccessAppViewAllocated(DisplayView displayView)
        {
            if (displayView == null)
            {
                return false;
            }

            // Children whose Tag is not a DisplayView are skipped. A match needs both the module
            // owner id and the view id to be equal.
            foreach (Grid view in this.ModuleSelectedView.Children)
            {
                var dview = view.Tag as DisplayView;
                if (dview != null && (dview.HubAllocationInfo.ModuleOwnerId == displayView.HubAllocationInfo.ModuleOwnerId
                    && dview.Id == displayView.Id))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Shows the allocated quick access application view.
        /// </summary>
        /// <param name="displayView">The display view.</param>
        private void ShowAllocatedQuickAccessAppView(DisplayView displayView)
        {
            // Shows the matching app view and collapses every other one. If none matches, all end
            // up hidden and the mode is left unchanged.
            foreach (Grid view in this.ModuleSelectedView.Children)
            {
                var dview = view.Tag as DisplayView;
                if (dview != null && dview.HubAllocationInfo.ModuleOwnerId == displayView.HubAllocationInfo.ModuleOwnerId
                    && dview.Id == displayView.Id)
                {
                    view.Visibility = Visibility.Visible;
                    // Switches the panel to selected mode so the app view row becomes visible with
                    // the small icon strip.
                    this.Resize(true);
                }
                else
                {
                    view.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Closes the module selected.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void CloseModuleSelected(object sender, RoutedEventArgs e)
        {
            // Returns to the large icon grid, which also hides the app view row.
            this.Resize(false);
        }

        /// <summary>
        /// Resizes the icon list.
        /// </summary>
        private void ResizeIconList(bool isModuleSelectedMode)
        {
            if (isModuleSelectedMode)
            {
                // Single row, so width = count * (SizeIcon + 2*MarginIcon). For example, 10 icons
                // in selected mode give 10*42 = 420.
                this.ModulesSelectionModulesList.Width =
                    (this.ModulesSelectionModulesList.Children.Count * (this.SizeIcon + (this.MarginIcon * 2)));
            }
            else
            {
                // Five icons per row, so height is ceil(count/5) rows of 150. For example, 7 icons
                // give 2 rows, so 300. Above 20 icons the height is fixed at 600, which is four
                // rows.
                this.GridRowModuleIconsList.Height = this.ModulesSelectionModulesList.Children.Count > 20
                    ? new GridLength(600)
                    : new GridLength(Math.Ceiling((this.ModulesSelectionModulesList.Children.Count / 5d)) * (this.SizeIcon + (this.MarginIcon * 2)));
                // Above five icons the width stays at one full row of 750. Otherwise it is
                // count*150, for example 3 icons give 450.
                this.ModulesSelectionModulesList.Width = this.ModulesSelectionModulesList.Children.Count > 5
                    ? 750
                    : this.ModulesSelectionModulesList.Children.Count * (this.SizeIcon + (this.MarginIcon * 2));
            }
        }
    }
}
