/*
 * Code-behind for a control with four click handlers, each of which raises one matching event
 * (Load, Unload, Active or Inactive) with itself as sender.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Intel.Alrovel.UiControls.Dummy
{
    public partial class BackgroundButton
    {
        /// <summary>
        /// Each event is raised with EventArgs.Empty, so subscribers tell the four actions apart
        /// only by which event fired.
        /// </summary>
        public event EventHandler Unload;
        public event EventHandler Load;
        public event EventHandler Active;
        public event EventHandler Inactive;

        public BackgroundButton()
        {
            InitializeComponent();
        }

        private void LoadBackgroundButton_OnClick(object sender, RoutedEventArgs e)
        {
            // With no subscribers the null-conditional call does nothing, and the same holds for
            // the other three handlers.
            Load?.Invoke(this, EventArgs.Empty);
        }

        private void UnloadBackgroundButton_OnClick(object sender, RoutedEventArgs e)
        {
            Unload?.Invoke(this, EventArgs.Empty);
        }

        private void ActiveBackgroundButton_OnClick(object sender, RoutedEventArgs e)
        {
            Active?.Invoke(this, EventArgs.Empty);
        }

        private void InactiveBackgroundButton_OnClick(object sender, RoutedEventArgs e)
        {
            Inactive?.Invoke(this, EventArgs.Empty);
        }
    }
}
