/*
 * Turns four button clicks into four parameterless events (Load, Unload, Active and Inactive), so
 * a host can react without touching the buttons. Each handler raises its event with this control
 * as sender and empty event args. A click does nothing when the event has no subscribers.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Intel.Alrovel.UiControls.Dummy
{
    /// <summary>
    /// Interaction logic for BackgroundButton.xaml
    /// </summary>
    public partial class BackgroundButton : UserControl
    {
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
