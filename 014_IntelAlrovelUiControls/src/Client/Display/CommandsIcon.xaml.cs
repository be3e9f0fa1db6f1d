/*
 * A user control whose only behavior is relaying its button's click as the ShowCommands event,
 * passing itself as sender and empty arguments.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Intel.Alrovel.UiControls.Client.Display
{
    /// <summary>
    /// Interaction logic for CommandsIcon.xaml
    /// </summary>
    public partial class CommandsIcon : UserControl
    {
        public CommandsIcon()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Request Showing Commands
        /// </summary>
        public event EventHandler ShowCommands;

        private void CommandsButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Nothing happens when no handler is subscribed.
            ShowCommands?.Invoke(this, EventArgs.Empty);
        }
    }
}
