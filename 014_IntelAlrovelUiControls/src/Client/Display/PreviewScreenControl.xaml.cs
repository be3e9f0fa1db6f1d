using Intel.Alrovel.Common.Core;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Intel.Alrovel.UiControls.Lang;

namespace Intel.Alrovel.UiControls.Client.Display
{
    /// <summary>
    /// Represents the preview screen control for attendee's preview their screens remotely.
    /// </summary>
    public partial class PreviewScreenControl : UserControl
    {
        /// <summary>
        /// Fires when the user request a preview of their current screen in a room.
        /// </summary>
        public event EventHandler<UserInfo> ShareInRoomEvent;

        /// <summary>
        /// Fires when the user request to stop its client preview.
        /// </summary>
        public event EventHandler<UserInfo> CancelPreview;

        /// <summary>
        /// Instantiate a new instance of the <see cref="PreviewScreenControl"/>
        /// </summary>
        public PreviewScreenControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set up the UI with client information and target title message.
        /// </summary>
        /// <param name="targetClient"></param>
        public void SetUpPreviewUserUi(UserInfo targetClient)
        {
            // The null check runs before any UI change, so a null argument leaves the control
            // untouched.
            TargetUserInfo = targetClient ?? throw new ArgumentNullException(nameof(targetClient));
            var username = targetClient.Name ?? targetClient.Initials;
            // The pattern matches the literal text "{0}" in the template. For example, "Viewing
            // {0}" with the name "Ann" becomes "Viewing Ann". If both Name and Initials are null,
            // Regex.Replace throws.
            var viewingScreenUser = Regex.Replace(StringResources.U4_TeacherFeature_PreviewClientFeaturePreviewing, "{[0]}", username);
            PreviewUserTitle.Content = viewingScreenUser;
            ErrorHolderMessage.Content = string.Empty;
            HolderPreview.Visibility = Visibility.Hidden;
            ErrorHolderMessage.Visibility = Visibility.Visible;
            Spinner.Visibility = Visibility.Hidden;
            // Sharing stays disabled until SetFrame shows a first frame.
            ShareInRoomButton.IsEnabled = false;
        }

        /// <summary>
        /// Set the a new source preview frames and hide the error message area.
        /// </summary>
        /// <param name="bitmapImage"></param>
        public void SetFrame(ImageSource bitmapImage)
        {
            HolderPreview.Visibility = Visibility.Visible;
            ErrorHolderMessage.Visibility = Visibility.Hidden;
            HolderPreview.Source = bitmapImage;
            // Sharing is enabled only while a frame is visible. SetPreviewMessage and
            // ClearPreviewFrames disable it again.
            ShareInRoomButton.IsEnabled = true;
        }

        /// <summary>
        /// Set an error message instead of preview frames. Hide the preview frame area.
        /// </summary>
        /// <param name="previewMessage"></param>
        public void SetPreviewMessage(string previewMessage)
        {
            HolderPreview.Visibility = Visibility.Hidden;
            ErrorHolderMessage.Visibility = Visibility.Visible;
            ErrorHolderMessage.Content = previewMessage;
            ShareInRoomButton.IsEnabled = false;
        }
        
        /// <summary>
        /// Clear the preview frames, message, and title.
        /// </summary>
        public void ClearPreviewFrames()
        {
            HolderPreview.Source = null;
            ErrorHolderMessage.Content = string.Empty;
            // This restores the unformatted template, with its placeholder left in. Visibility and
            // TargetUserInfo are kept, so later events still carry the last user.
            PreviewUserTitle.Content = StringResources.U4_TeacherFeature_PreviewClientFeaturePreviewing;
            ShareInRoomButton.IsEnabled = false;
            Spinner.Visibility = Visibility.Hidden;
        }

        public void ShowSpinner()
        {
            // The spinner shares a cell with the image and the message label and does not hide
            // either one.
            Spinner.Visibility = Visibility.Visible;
        }

        public void HideSpinner()
        {
            Spinner.Visibility = Visibility.Hidden;
        }

        #region Events

        /// <summary>
        /// Fires the <see cref="ShareInRoomEvent"/> event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShareInRoomButton_Click(object sender, RoutedEventArgs e)
        {
            // TargetUserInfo is null until SetUpPreviewUserUi has run.
            ShareInRoomEvent?.Invoke(this, TargetUserInfo);
        }

        /// <summary>
        /// Fires the <see cref="CancelPreview"/> event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            CancelPreview?.Invoke(this, TargetUserInfo);
        }

        /// <summary>
        /// Fires the <see cref="CancelPreview"/> event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Close and Cancel raise the same event, so subscribers cannot tell them apart.
            CancelPreview?.Invoke(this, TargetUserInfo);
        }

        #endregion

        public UserInfo TargetUserInfo { get; private set; }
    }
}
