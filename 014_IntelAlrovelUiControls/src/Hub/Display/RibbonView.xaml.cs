/*
 * Manages a set of ribbon views held as children of the grid grdRibbon, where each child is
 * expected to be a Grid whose Tag carries a DisplayView. A child's visibility marks which ribbon
 * is currently shown. Children are added and removed individually, found either by the DisplayView
 * Id or by the module owner recorded in its allocation info, and shown or collapsed by ShowRibbon
 * and ShowRibbonView.
 */
namespace Intel.Alrovel.UiControls.Hub.Display
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using Intel.Alrovel.Common.Display;

    public partial class RibbonView : UserControl
    {
        public RibbonView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only the first element added is made visible, and later ones start collapsed. The result
        /// is true only when the grid was empty beforehand, so adding to a grid with two children
        /// returns false and leaves the new view hidden.
        /// </summary>
        public bool AddRibbonViewElement(FrameworkElement view)
        {
            bool firstIcon = grdRibbon.Children.Count == 0;
            view.Visibility = (firstIcon) ? Visibility.Visible : Visibility.Collapsed;
            grdRibbon.Children.Add(view);
            return firstIcon;
        }

        /// <summary>
        /// True as soon as any child is visible; every child is cast to Grid.
        /// </summary>
        public bool RibbonInUse()
        {
            foreach (var child in grdRibbon.Children)
            {
                var child2 = (Grid)child;
                if (child2.Visibility == Visibility.Visible)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Locks on the grid while searching, then removes the first child whose DisplayView Tag
        /// has the given Id; the result reports whether such a child was found.
        /// </summary>
        public bool RemoveRibbonViewElement(Guid id)
        {
            Grid viewToKill = null;

            lock (grdRibbon)
            {
                foreach (var child in grdRibbon.Children)
                {
                    var child2 = child as Grid;
                    // The null-conditional lets children with a null Tag be skipped instead of
                    // matched.
                    if (((DisplayView)child2.Tag)?.Id == id)
                    {
                        viewToKill = child2;
                        break;
                    }
                }

                grdRibbon.Children.Remove(viewToKill);

                if (viewToKill == null)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// With no ribbon, the single child is shown only when exactly one exists and the desktop
        /// isn't hidden. Given a ribbon, every child with that Id is made visible and all others
        /// are collapsed, so an unknown Id collapses everything and returns false.
        /// </summary>
        public bool ShowRibbon(bool isDesktopHidden, DisplayView ribbon = null )
        {
            if (ribbon is null)
            {
                if (grdRibbon.Children.Count == 1 && !isDesktopHidden)
                {
                    var child = grdRibbon.Children[0] as Grid;
                    child.Visibility = Visibility.Visible;
                    return true;
                }

                return false;
            }

            bool foundRibbon = false;

            foreach (var child in grdRibbon.Children)
            {
                var child2 = (Grid)child;
                var childRibbon = child2.Tag as DisplayView;
                if (childRibbon != null && childRibbon.Id == ribbon.Id)
                {
                    child2.Visibility = Visibility.Visible;
                    foundRibbon = true;
                }
                else
                {
                    child2.Visibility = Visibility.Collapsed;
                }
            }
            
             return foundRibbon;
        }

        /// <summary>
        /// Like ShowRibbon without a ribbon but ignoring desktop state: one child is made visible,
        /// and with zero or several children nothing changes.
        /// </summary>
        public bool ShowRibbonView()
        {
            if (grdRibbon.Children.Count == 1)
            {
                var child = grdRibbon.Children[0] as Grid;
                child.Visibility = Visibility.Visible;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the first DisplayView whose allocation info names OwnerId as module owner, or
        /// null when none matches.
        /// </summary>
        public DisplayView lookForRibbon(Guid OwnerId)
        {
            foreach (var child in grdRibbon.Children)
            {
                var child2 = (Grid)child;
                var displayView = child2.Tag as DisplayView;
                if (displayView != null && displayView.HubAllocationInfo.ModuleOwnerId == OwnerId)
                {
                    return displayView;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the Tag of the first visible child in child order, which is null when nothing is
        /// visible or the Tag isn't a DisplayView.
        /// </summary>
        public DisplayView GetCurrentRibbonDisplayView()
        {
            foreach (var child in grdRibbon.Children)
            {
                var child2 = (Grid)child;
                if (child2.Visibility == Visibility.Visible)
                {
                    return child2.Tag as DisplayView;
                }
            }

            return null;
        }
    }
}
