using Intel.Alrovel.Common.Display;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Intel.Alrovel.UiControls.Hub.Display
{
    public partial class RibbonView
    {
        public RibbonView()
        {
            InitializeComponent();
        }

        // true when the first ribbon is added
        public bool AddRibbonViewElement(FrameworkElement view)
        {
            bool added = grdRibbon.Children.Count == 0;
            view.Visibility = added ? Visibility.Visible : Visibility.Collapsed;
            this.grdRibbon.Children.Add(view);

            return added;
        }

        public bool RibbonInUse()
        {
            foreach (Grid child in this.grdRibbon.Children)
            {
                if (child.Visibility == Visibility.Visible)
                {
                    return true;
                }
            }

            return false;
        }
            

        public bool RemoveRibbonViewElement(Guid id)
        {
            Grid toRemove = null;
            lock (grdRibbon)
            {
                foreach (Grid child in this.grdRibbon.Children)
                {
                    if (child.Tag is DisplayView && (child.Tag as DisplayView).Id == id)
                    {
                        toRemove = child;
                        break;
                    }
                }
                this.grdRibbon.Children.Remove(toRemove);

                return toRemove != null;
            }
        }

        public bool ShowRibbon(bool isDesktopHidden, DisplayView ribbon = null)
        {
            if (ribbon == null)
            {
                if (this.grdRibbon.Children.Count == 1 && !isDesktopHidden)
                {
                    (this.grdRibbon.Children[0] as Grid).Visibility = Visibility.Visible;
                    return true;
                }

                return false;
            }


            bool foundIt = false;
            foreach (Grid child in this.grdRibbon.Children)
            {
                DisplayView tag = child.Tag as DisplayView;
                if (tag != null && tag.Id == ribbon.Id)
                { 
                    child.Visibility = Visibility.Visible;
                    foundIt = true;
                }
                else
                {
                    child.Visibility = Visibility.Collapsed;
                }
            }

            return foundIt;
        }

        public bool ShowRibbonView()
        {
            if (this.grdRibbon.Children.Count == 1)
            {
                (this.grdRibbon.Children[0] as Grid).Visibility = Visibility.Visible;
                return true;
            }

            return false;
        }

        public DisplayView lookForRibbon(Guid OwnerId)
        {
            foreach (Grid child in this.grdRibbon.Children)
            {
                DisplayView tag = child.Tag as DisplayView;
                if (tag != null && tag.HubAllocationInfo.ModuleOwnerId == OwnerId)
                {
                    return tag;
                }
            }

            return null;
        }
    }
}
