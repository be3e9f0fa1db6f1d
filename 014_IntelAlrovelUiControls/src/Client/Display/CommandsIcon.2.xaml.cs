/*
 * A single-button control that forwards its click as a ShowCommands event, with this control as
 * the sender.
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
        public event EventHandler ShowCommands;

        public CommandsIcon()
        {
            InitializeComponent();
        }

        private void CommandsButton_OnClick(object sender, RoutedEventArgs e)
        {
            ShowCommands?.Invoke(this, EventArgs.Empty);
        }
    }
}
