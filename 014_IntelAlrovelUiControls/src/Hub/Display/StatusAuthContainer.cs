using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Intel.Alrovel.Common.Display;

namespace Intel.Alrovel.UiControls.Hub.Display
{
    /// <summary>
    /// Interaction logic for StatusAuthContainer.xaml
    /// </summary>
    public partial class StatusAuthContainer : UserControl
    {
        public event EventHandler<Size> PinContainerSizeChanged;

        public PhysicalDisplay PhysicalDisplayInfo { get; set; }

        public StatusAuthContainer(PhysicalDisplay physicalDisplayInfo)
        {
            InitializeComponent();
            PhysicalDisplayInfo = physicalDisplayInfo;

            // On a 1080-pixel-high, 1920-wide display this caps the strip at about 98.3 by 1248
            // pixels.
            const double ratio = 0.091018;
            const double ratioWidth = 0.65;
            if (physicalDisplayInfo?.Size != null)
            {
                Container.MaxHeight = physicalDisplayInfo.Size.Height * ratio;
                Container.MaxWidth = physicalDisplayInfo.Size.Width * ratioWidth;
            }
            else
            {
                // Without a display size, height falls back to 100 and width is left unbounded.
                Container.MaxHeight = 100;
            }

            Container.SizeChanged += ContainerOnSizeChanged;
        }

        private void ContainerOnSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            try
            {
                if (sizeChangedEventArgs.HeightChanged || sizeChangedEventArgs.WidthChanged)
                {
                    // Subscribers receive the container's new size. Any exception they throw is
                    // swallowed here.
                    PinContainerSizeChanged?.Invoke(this, sizeChangedEventArgs.NewSize);
                }
            }
            catch { /* Fail silently because this is UX - but if this happens we should investigate */ }            
        }

        /// <summary>
        /// Adds a generic element to the generic status legend
        /// </summary>
        /// <param name="view"></param>
        public void AddStatusViewElement(FrameworkElement view)
        {
            GrdStatus.Children.Add(view);
            // The horizontal scrollbar is hidden, so scrolling to the end keeps the newest
            // elements in view.
            ScrollContainer.ScrollToRightEnd();
        }

        /// <summary>
        /// Adds a generic element to the generic Auth legend
        /// </summary>
        /// <param name="view"></param>
        public void AddAuthViewElement(FrameworkElement view, string name)
        {
            // "HubPinView" is appended while every other auth element goes to the front, so the
            // pin view stays rightmost whatever order they arrive in.
            if (name == "HubPinView")
                GrdAuth.Children.Add(view);
            else
                GrdAuth.Children.Insert(0, view);

            ScrollContainer.ScrollToRightEnd();
        }

        /// <summary>
        /// Show / hide status ans auth container
        /// </summary>
        /// <param name="visibility"></param>
        public void PinVisibility(Visibility visibility) => Container.Visibility = visibility;

        public void PinTransparency(double opacity) => Container.Opacity = opacity;

        public void HideControl(bool showAuthView)
        {           
            // Auth stays visible when showAuthView is true. Status collapses only if it has
            // elements.
            if(!showAuthView)
                GrdAuth.Visibility = Visibility.Collapsed;               

            if (GrdStatus.Children.Count > 0)
                GrdStatus.Visibility = Visibility.Collapsed;                
        }

        public void ShowControl()
        {
            GrdAuth.Visibility = Visibility.Visible;
            GrdStatus.Visibility = Visibility.Visible;           
        }

        /// <summary>
        /// Updates an element in the Auth container
        /// </summary>
        /// <param name="img"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool UpdateAuth(Image img, Guid id) => UpdateElementElement(img, GrdAuth, id);

        /// <summary>
        /// Updates an element in the Status container
        /// </summary>
        /// <param name="img"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool UpdateStatus(Image img, Guid id) => UpdateElementElement(img, GrdStatus, id);

        /// <summary>
        /// Removes an image from the auth container
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool RemoveAuth(Guid id) => RemoveElement(GrdAuth, id);

        /// <summary>
        /// Removes an image from the status container
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool RemoveStatus(Guid id) => RemoveElement(GrdStatus, id);

        /// <summary>
        /// Removes an element from the specified container
        /// </summary>
        /// <param name="p"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        private bool RemoveElement(Panel p, Guid id)
        {
            Grid container = null;
            lock (GrdAuth)
            {
                // find view element with this id
                foreach (Grid border in p.Children)
                {
                    var dv = border.Tag as DisplayView;
                    if (dv?.Id == id)
                    {
                        container = border;
                        break;
                    }
                }

                // id was invalid
                if (container == null)
                    return false;

                p.Children.Remove(container);

                // element is removed
                return true;
            }
        }

        /// <summary>
        /// Updates an element from the specified container with the provided image.
        /// </summary>
        /// <param name="img"></param>
        /// <param name="p"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        private bool UpdateElementElement(Image img, Panel p, Guid id)
        {
            Grid container = null;
            lock (p)
            {
                // find view element with this id
                foreach (Grid border in p.Children)
                {
                    var dv = border.Tag as DisplayView;
                    if (dv?.Id == id)
                    {
                        container = border;
                        break;
                    }
                }

                // id was invalid
                if (container == null)
                    return false;
                // Only a container that already holds content is replaced. An empty match returns
                // false.
                if (container.Children.Count <= 0)
                    return false;

                // All existing children are dropped, and the image becomes the sole child.
                container.Children.Clear();
                container.Children.Add(img);

                // container was updated
                return true;
            }
        }
    }
}
