/*
 * A selectable tile for one remote view. For a user-owned presentation it shows the user's avatar,
 * or initials when there is no avatar; for a screen-owned one it shows a screen icon labelled with
 * the element number. ChangeStatus switches between active and inactive styles, and IsUnselected
 * reads that state back from the border style. Clicking the tile raises SelectionChangedEvent.
 * UpdateUserInformation writes into the RemoteViewInfo object passed to the constructor.
 */
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.UiControls.Lang;
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Intel.Alrovel.UiControls.Client.Display
{
    /// <summary>
    /// Interaction logic for ViewControl.xaml
    /// </summary>
    public partial class ViewControl : UserControl
    {
        /// <summary>
        /// Holds the last value passed to ChangeStatus. IsUnselected checks the border style
        /// instead, so the two agree only when styles change through ChangeStatus.
        /// </summary>
        public bool Active;
        private RemoteViewInfo Presentation { get; set; }
        /// <summary>
        /// This is a settable delegate property rather than an event, so assigning it replaces any
        /// earlier handler.
        /// </summary>
        public EventHandler<RemoteViewInfo> SelectionChangedEvent { get; set; }

        public ViewControl(RemoteViewInfo remoteViewInfo)
        {
            InitializeComponent();

            Presentation = remoteViewInfo;
            ShowControl();
        }

        public Guid ReturnId()
        {
            return Presentation.Id;
        }

        public void ChangeStatus(bool status)
        {
            Active = status;
            if (Active)
            {
                var style = FindResource("ViewBorderActiveStyle") as Style;
                BorderSelector.Style = style;
                // Only user and screen owners get a selected button style. Other owner types
                // change just the border.
                if (Presentation.OwnerType == PresentationOwnerType.User)
                {
                    var btnstyle = FindResource("btnViewClientSelected") as Style;
                    ClientWithoutPhoto.Style = btnstyle;
                }
                else if (Presentation.OwnerType == PresentationOwnerType.Screen)
                {
                    var btnstyle = FindResource("btnViewScreenSelected") as Style;
                    ScreenIcon.Style = btnstyle;
                }
            }
            else
            {
                var style = FindResource("ViewBorderStyle") as Style;
                BorderSelector.Style = style;
                if (Presentation.OwnerType == PresentationOwnerType.User)
                {
                    var btnstyle = FindResource("btnViewClient") as Style;
                    ClientWithoutPhoto.Style = btnstyle;
                }
                else if (Presentation.OwnerType == PresentationOwnerType.Screen)
                {
                    var btnstyle = FindResource("btnViewScreen") as Style;
                    ScreenIcon.Style = btnstyle;
                }
            }
        }

        public bool IsUnselected()
        {
            // Returns true only if the border currently carries the inactive border style
            // resource.
            return BorderSelector.Style.Equals(FindResource("ViewBorderStyle") as Style);
        }

        private void ShowControl()
        {
            if (Presentation.OwnerType == PresentationOwnerType.User)
            {
                UpdateUserViewControl();
            }
            else if (Presentation.OwnerType == PresentationOwnerType.Screen)
            {
                HubAsPresenter.Visibility = Visibility.Visible;
                ScreenIcon.Content = Presentation.ElementNum.ToString();
            }
        }

        public void UpdateUserInformation(UserInfo user)
        {
            // Changes the shared RemoteViewInfo object itself, not a copy.
            Presentation.User = user;
            UpdateUserViewControl();
        }

        /// <summary>
        /// The automation name is set for both avatar modes. Each literal {0} in the localized text
        /// is replaced by the user's name, because [0] in the regex matches that digit.
        /// </summary>
        private void UpdateUserViewControl()
        {
            if (Presentation.User.Avatar == null || Presentation.User.Avatar.Data == null || Presentation.User.Avatar.Data.Length == 0)
            {
                UserWithoutPhoto.Visibility = Visibility.Visible;
                UserWithPhoto.Visibility = Visibility.Hidden;
                ClientWithoutPhoto.Content = GetNameIcon(Presentation.User.Name, Presentation.User.Initials);
            }
            else
            {
                UserWithPhoto.Visibility = Visibility.Visible;
                UserWithoutPhoto.Visibility = Visibility.Hidden;

                var image = new BitmapImage();
                using (MemoryStream memoryStream = new MemoryStream(Presentation.User.Avatar.Data))
                {
                    memoryStream.Position = 0;
                    image.BeginInit();
                    image.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                    // OnLoad reads the whole stream during EndInit, so the image stays valid after
                    // the using block disposes the stream.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.UriSource = null;
                    image.StreamSource = memoryStream;
                    image.EndInit();
                }
                // Freezing makes the bitmap read-only and usable across threads.
                image.Freeze();
                PhotoImg.Source = image;
            }

            //Change Aotomation name to the user picture icon button in the view control
            ClientWithoutPhoto.SetValue(
                AutomationProperties.NameProperty,
                Regex.Replace(StringResources.U4_Main_PersonIsPresenting, "{[0]}", string.Format("{0}", Presentation.User.Name)));
        }

        private string GetNameIcon(string participantName, string initals)
        {
            // Non-empty initials win. Otherwise the first letter of each space-separated word is
            // uppercased, skipping empty pieces from repeated spaces. For example, "ana  maria
            // lopez" gives "AM".
            if (!String.IsNullOrEmpty(initals))
                return initals;
            var sbAbbrev = new StringBuilder(String.Empty);
            foreach (var name in participantName.Split(' '))
            {
                if (name.Length == 0)
                    continue;
                sbAbbrev.Append(name[0].ToString().ToUpper());
                // Stops at two letters, so a one-word name yields one letter and an empty name
                // yields an empty string.
                if (sbAbbrev.Length == 2)
                    break;
            }
            return sbAbbrev.ToString();
        }

        #region Event

        private void OnClickViewControl(object sender, RoutedEventArgs e)
        {
            // Passes the view info, not the control, as the event data.
            SelectionChangedEvent?.Invoke(this, Presentation);
        }

        #endregion Event
    }
}
