using Intel.Alrovel.Common.Display;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections.Generic;

namespace Intel.Alrovel.UiControls.Hub.Display
{
    public partial class StatusAuthContainer
    {
   
        public PhysicalDisplay PhysicalDisplayInfo { get; set; }

        public StatusAuthContainer(PhysicalDisplay physicalDisplayInfo)
        {
            InitializeComponent();
            PhysicalDisplayInfo = physicalDisplayInfo;
            double prctHeight = 0.091018;
            double prctWidth = 0.65;
            if (physicalDisplayInfo?.Size != null)
            {
                Container.MaxHeight = physicalDisplayInfo.Size.Height * prctHeight; //This values were extracted from the xaml properties
                Container.MaxWidth = physicalDisplayInfo.Size.Width * prctWidth; //This values were extracted from the xaml properties
            }
            else
            {
                Container.MaxHeight = 100;
            }
        }

        public void AddStatusViewElement(FrameworkElement view)
        {
            grdStatus.Children.Add(view);
            scrollContainer.ScrollToRightEnd();
        }


        public void AddAuthViewElement(FrameworkElement view, string name)
        {
            if (name == "HubPinView")
            {
                grdAuth.Children.Add(view);
            }
            else
            {
                grdAuth.Children.Insert(0, view);
            }
            
            scrollContainer.ScrollToRightEnd();
        }

        public void PinVisibility(Visibility visibility)
        {
            Container.Visibility = visibility;
        }

        public void PinTransparency(double opacity)
        {
            Container.Opacity = opacity;
        }

        //When we are in preview label and the security manager is active. We do not want the authentication icon to appear
        //in the label as we will be saving every notification
        public void HideControl(bool showAuthView)
        {
            if (!showAuthView)
            {
                grdAuth.Visibility = Visibility.Collapsed;
            }

            if (grdStatus.Children.Count > 0)
            {
                grdStatus.Visibility = Visibility.Collapsed;
            }
        }

        //Exit preview label
        public void ShowControl()
        {
            grdAuth.Visibility = Visibility.Visible;
            grdStatus.Visibility = Visibility.Visible;
        }

        public bool UpdateAuth(Image img, Guid id)
        {
            return UpdateElementElement(img, grdAuth, id);
        }

        public bool UpdateStatus(Image img, Guid id)
        {
            return UpdateElementElement(img, grdStatus, id);
        }

        public bool RemoveAuth(Guid id)
        {
            return RemoveElement(grdAuth, id);
        }

        public bool RemoveStatus(Guid id)
        {
            return RemoveElement(grdStatus, id);
        }

        private bool RemoveElement(StackPanel p, Guid id)
        {
            Grid toRemove = null;
            lock (grdAuth)
            {
                foreach (Grid child in p.Children)
                {
                    if (child.Tag is DisplayView && (child.Tag as DisplayView).Id == id)
                    {
                        toRemove = child;
                        break;
                    }
                }
                if (toRemove == null)
                {
                    return false;
                }
                p.Children.Remove(toRemove);
                return true;
            }
        }

        private bool UpdateElementElement(Image img, StackPanel p, Guid id)
        {
            Grid toUpdate = null;
            lock (p)
            {
                foreach (Grid child in p.Children)
                {
                    if (child.Tag is DisplayView && (child.Tag as DisplayView).Id == id)
                    {
                        toUpdate = child;
                        break;
                    }
                }

                if (toUpdate == null)
                {
                    return false; ;
                }

                if (toUpdate?.Children.Count > 0)
                {
                    toUpdate.Children.Clear();
                     toUpdate.Children.Add(img);
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }


    }
}
