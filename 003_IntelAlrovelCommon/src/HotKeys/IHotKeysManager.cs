using System;
using System.Windows.Input;

namespace Intel.Alrovel.Common.HotKeys
{
    /// <summary>
    /// Binds a key combination to a routed command handler.
    /// </summary>
    public interface IHotKeysManager
    {
        /// <summary>
        /// Register a key to be taken care of in an event
        /// </summary>
        /// <param name="text">Friendly show text to be viewed in the UI</param>
        /// <param name="name">Dictionary name in the </param>
        /// <param name="keyModifierKeysPairs">Keys to listen to</param>
        HotKeyRegisterResult RegisterHotKey(string text, string name, Type bindingClassType, ExecutedRoutedEventHandler executedRoutedEventHandler, CanExecuteRoutedEventHandler canExecuteRoutedEventHandler, params KeyModifierKeysPair[] keyModifierKeysPairs);
    }
}
