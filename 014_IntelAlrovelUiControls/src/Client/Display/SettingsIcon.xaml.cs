/*
 * A settings button that raises ShowSettings when it is clicked or when the registered hot key
 * fires. Both SetSettingsButtonCmd overloads register a "Settings" hot key that calls the same
 * click handler, one tied to a display view id and the other to a binding class type with a
 * can-execute check.
 */
using Intel.Alrovel.Common.HotKeys;
using Intel.Alrovel.Common.HotKeys.Client;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Intel.Alrovel.UiControls.Client.Display
{
    /// <summary>
    /// Interaction logic for SettingsIcon.xaml
    /// </summary>
    public partial class SettingsIcon
    {
        /// <summary>
        /// Raised with empty arguments and this icon as the sender, whether it was triggered by a
        /// click or by the hot key.
        /// </summary>
        public event EventHandler ShowSettings;

        public SettingsIcon()
        {
            InitializeComponent();
        }

        public void SetSettingsButtonCmd(IClientHotKeysManager clientHotKeysManager, Guid displayViewId, params KeyModifierKeysPair[] keyModifierKeysPairs)
        {
            clientHotKeysManager.RegisterHotKey("Settings",
                "Settings", displayViewId,
                SettingsButton_OnClick, keyModifierKeysPairs);
        }

        /// <summary>
        /// The can-execute handler goes to the hot key manager, which lets the caller control when
        /// the hot key is allowed to run.
        /// </summary>
        public void SetSettingsButtonCmd(IClientHotKeysManager clientHotKeysManager, Type bindingClassType,
            CanExecuteRoutedEventHandler canExecuteRoutedEventHandler, params KeyModifierKeysPair[] keyModifierKeysPairs)
        {
            clientHotKeysManager.RegisterHotKey("Settings",
                "Settings", bindingClassType, SettingsButton_OnClick, canExecuteRoutedEventHandler, keyModifierKeysPairs);
        }

        #region Events

        private void SettingsButton_OnClick(object sender, RoutedEventArgs e)
        {
            ShowSettings?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
