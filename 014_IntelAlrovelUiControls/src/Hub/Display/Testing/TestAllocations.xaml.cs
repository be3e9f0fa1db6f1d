/*
 * Test control whose two buttons raise AllocatePresentView and DeallocatePresentView, with this
 * control as sender and empty args. Nothing happens when an event has no subscribers. The control
 * keeps no state of its own.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Intel.Alrovel.UiControls.Hub.Display.Testing
{
    /// <summary>
    /// Interaction logic for TestAllocations.xaml
    /// </summary>
    public partial class TestAllocations : UserControl
    {
        public event EventHandler AllocatePresentView;
        public event EventHandler DeallocatePresentView;

        public TestAllocations()
        {
            InitializeComponent();
        }

        private void ButtonAllocate_OnClick(object sender, RoutedEventArgs e)
        {
            AllocatePresentView?.Invoke(this, EventArgs.Empty);
        }

        private void ButtonDeallocate_OnClick(object sender, RoutedEventArgs e)
        {
            DeallocatePresentView?.Invoke(this, EventArgs.Empty);
        }
    }
}
