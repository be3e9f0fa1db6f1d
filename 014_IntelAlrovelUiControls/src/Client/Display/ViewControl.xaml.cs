/*
 * Builds the tile for one remote presentation. The constructor stores the RemoteViewInfo and fills
 * the layout for its owner type: a user shows an avatar photo or initials, and a hub shows its
 * element number. ChangeStatus switches the border and button styles between the selected and
 * unselected looks. A button click and a left mouse release on the border both raise
 * SelectionChangedEvent with the same presentation, and IsUnselected reads the state back from the
 * border style.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.UiControls.Lang;
using System.Windows.Automation;
using System.Text;
using System.Text.RegularExpressions;

namespace Intel.Alrovel.UiControls.Client.Display
{
    /// <summary>
    /// Interaction logic for ViewControl.xaml
    /// </summary>
    public partial class ViewControl : UserControl
    {
        private RemoteViewInfo Presentation { get; }
        public bool Active { get; set; }
        /// <summary>
        /// This is a settable delegate property rather than an event, so assigning it replaces any
        /// earlier handler.
        /// </summary>
        public EventHandler<RemoteViewInfo> SelectionChangedEvent { get; set; }

        public ViewControl(RemoteViewInfo remoteViewInfo)
        {
            InitializeComponent();
            this.Presentation = remoteViewInfo;
            ShowControl();
        }

        public Guid ReturnId()
        {
            return Presentation.Id;
        }

        /// <summary>
        /// Only User and Hub owners get a button restyled. Any other owner type changes just the
        /// border.
        /// </summary>
        public void ChangeStatus(bool status)
        {
            Active = status;
            if (Active)
            {
                var style = this.FindResource("ViewBorderActiveStyle") as Style;
                BorderSelector.Style = style;

                if(Presentation.OwnerType == PresentationOwnerType.User)
                {
                    Style styleButton = this.FindResource("btnViewClientSelected") as Style;
                    ClientWithoutPhoto.Style = styleButton;
                }
                else if (Presentation.OwnerType == PresentationOwnerType.Hub)
                {
                    Style styleButton = this.FindResource("btnViewScreenSelected") as Style;
                    ScreenIcon.Style = styleButton;
                }
            }
            else
            {
                var style = this.FindResource("ViewBorderStyle") as Style;
                BorderSelector.Style = style;

                if (Presentation.OwnerType == PresentationOwnerType.User)
                {
                    Style styleButton = this.FindResource("btnViewClient") as Style;
                    ClientWithoutPhoto.Style = styleButton;
                }
                else if (Presentation.OwnerType == PresentationOwnerType.Hub)
                {
                    Style styleButton = this.FindResource("btnViewScreen") as Style;
                    ScreenIcon.Style = styleButton;
                }
            }
        }

        /// <summary>
        /// The result comes from the border style, not from Active, so it is true only while the
        /// border holds the ViewBorderStyle resource.
        /// </summary>
        public bool IsUnselected()
        {
            return BorderSelector.Style.Equals(this.FindResource("ViewBorderStyle") as Style);
        }

        private void ShowControl()
        {
            // Owner types other than User and Hub leave both layouts as the XAML defines them.
            if (Presentation.OwnerType == PresentationOwnerType.User)
            {
                UpdateUserViewControl();
            }
            else if (Presentation.OwnerType == PresentationOwnerType.Hub)
            {
                HubAsPresenter.Visibility = Visibility.Visible;
                ScreenIcon.Content = Presentation.ElementNum.ToString();
            }
        }

        public void UpdateUserInformation(UserInfo user)
        {
            // This runs the user layout path whatever the owner type, so it also applies to a hub
            // tile.
            Presentation.User = user;
            UpdateUserViewControl();
        }

        private void UpdateUserViewControl()
        {
            // Presentation.User must be non-null here. A null or empty Avatar.Data falls back to
            // the initials button.
            if (Presentation.User.Avatar == null || Presentation.User.Avatar.Data == null ||
                Presentation.User.Avatar.Data.Length == 0)
            {
                UserWithoutPhoto.Visibility = Visibility.Visible;
                UserWithPhoto.Visibility = Visibility.Collapsed;
                ClientWithoutPhoto.Content = GetNameIcon(Presentation.User.Name, Presentation.User.Initials);
            }
            else
            {
                UserWithPhoto.Visibility = Visibility.Visible;
                UserWithoutPhoto.Visibility = Visibility.Collapsed;
                // The image is built from a MemoryStream over the avatar bytes.
                BitmapImage img = new BitmapImage();

                using (MemoryStream ms = new MemoryStream(Presentation.User.Avatar.Data))
                {
                    ms.Position = 0;
                    img.BeginInit();
                    img.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                    // OnLoad decodes the whole stream inside EndInit, which is why the stream can
                    // be disposed right after.
                    img.CacheOption = BitmapCacheOption.OnLoad;
                    img.UriSource = null;
                    img.StreamSource = ms;
                    img.EndInit();
                }
                // Freezing makes the bitmap read-only, so it can be shared across threads.
                img.Freeze();
                PhotoImg.Source = img;
            }
            // The pattern "{[0]}" matches the literal placeholder "{0}", which is replaced by the
            // user's name. A null name becomes empty.
            ClientWithoutPhoto.SetValue(AutomationProperties.NameProperty, Regex.Replace(StringResources.U4_Main_PersonIsPresenting, "{[0]}", Presentation.User.Name ?? ""));
        }

        /// <summary>
        /// Supplied initials win. Otherwise the result is the first letters of the first two
        /// space-separated words, uppercased: "anna maria lee" gives "AM" and "bob" gives "B". A
        /// null or empty name gives "?", while a name made only of spaces splits into nothing and
        /// gives an empty string.
        /// </summary>
        private string GetNameIcon(string participantName, string initials)
        {
            try
            {
                if (!String.IsNullOrEmpty(initials))
                {
                    return initials;
                }

                if (String.IsNullOrEmpty(participantName))
                {
                    return "?";
                }

                StringBuilder nameIcon = new StringBuilder("");
                string[] namesSplitted = participantName.Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
                foreach (var name in namesSplitted)
                {
                    // ToUpper uses the current culture.
                    nameIcon.Append(name[0].ToString().ToUpper());
                    if (nameIcon.Length == 2)
                    {
                        // The method stops after two letters, so any further words are ignored.
                        return nameIcon.ToString();
                    }
                }

                return nameIcon.ToString();
                    
            }
            catch
            {
                // Any exception also falls back to "?".
                return "?";
            }
        }

        /// <summary>
        /// A button click reports the same presentation as the border mouse-up handler below.
        /// </summary>
        private void OnClickViewControl(object sender, RoutedEventArgs e)
        {
            SelectionChangedEvent?.Invoke(this, Presentation);
        }

        private void BorderSelector_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SelectionChangedEvent?.Invoke(this, Presentation);
        }
    }
}
