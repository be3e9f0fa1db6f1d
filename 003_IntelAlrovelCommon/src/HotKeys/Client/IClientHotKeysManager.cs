/*
 * Client variant of hot key registration: it ties keys to a display view id instead of a class
 * type.
 */
using System;
using System.Windows.Input;

namespace Intel.Alrovel.Common.HotKeys.Client
{
    public interface IClientHotKeysManager : IHotKeysManager
    {
        HotKeyRegisterResult RegisterHotKey(string text, string name, Guid displayViewId, ExecutedRoutedEventHandler executedRoutedEventHandler, params KeyModifierKeysPair[] keyModifierKeysPairs);
    }
}
