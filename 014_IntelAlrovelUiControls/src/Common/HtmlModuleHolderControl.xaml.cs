/*
 * Code-behind for a holder control that exposes its WebBrowser member through the Browser property
 * and passes Close_OnClick on to the Closed callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Intel.Alrovel.UiControls.Common
{
    public partial class HtmlModuleHolderControl
    {
        public WebBrowser Browser
        {
            get => WebBrowser;
            set => WebBrowser = value;
        }

        /// <summary>
        /// Closed is a delegate property, not an event, so assigning it replaces any earlier
        /// handler.
        /// </summary>
        public EventHandler Closed { get; set; }

        public HtmlModuleHolderControl()
        {
            InitializeComponent();
        }

        private void Close_OnClick(object sender, RoutedEventArgs e)
        {
            Closed?.Invoke(this, EventArgs.Empty);
        }
    }
}
