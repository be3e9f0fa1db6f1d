/*
 * Registers keyboard hot keys as WPF routed commands bound at class level. Both public
 * RegisterHotKey overloads validate their arguments and return an InvalidArguements result with no
 * command when a check fails. A valid call reaches the private overload. That overload either
 * returns an existing command for the same binding type that already holds one of the requested
 * gestures, or builds a new AlrovelRoutedCommand, stores it and registers its class command
 * binding through CommandManager. The command list and the pair list are shared by every call on
 * the instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Intel.Alrovel.Common.HotKeys;
using Intel.Alrovel.Common.HotKeys.Client;
using Intel.Alrovel.Common.Module.Common;
using Intel.Alrovel.Windows.Core.Context.Client;

namespace Intel.Alrovel.Windows.Core.HotKeys.Client
{
    /// <summary>
    ///     Client Hot Key Manager. Implementes methods from IHotKeysManager and IClientHotKeysManager interfaces.
    /// </summary>
    public class ClientHotKeysManager : MarshalByRefObjectBase, IClientHotKeysManager, IHotKeysManager
    {
        #region Members

        /// <summary>
        /// Every command this manager has created. It is searched for duplicates before each new
        /// registration and is only appended to.
        /// </summary>
        private readonly List<AlrovelRoutedCommand> _alrovelRoutedCommandsList = new List<AlrovelRoutedCommand>();

        #endregion //Members

        #region Properties 

        /// <summary>
        /// KeyModifierKeysPair list
        /// </summary>
        public List<KeyModifierKeysPair> KeyModifierKeysPairList { get; } = new List<KeyModifierKeysPair>();

        #endregion

        #region Methods

        /// <summary>
        /// Registers a hot key against an explicit binding class, with Guid.Empty as the display
        /// view id. Beyond the common checks, both the binding type and the can-execute handler
        /// must be non-null.
        /// </summary>
        public HotKeyRegisterResult RegisterHotKey(string text, string name, Type bindingClassType,
            ExecutedRoutedEventHandler executedRoutedEventHandler, CanExecuteRoutedEventHandler canExecuteRoutedEventHandler, params KeyModifierKeysPair[] keyModifierKeysPairs)
        {
            if (AreAllRequiredData(text, name, executedRoutedEventHandler, keyModifierKeysPairs) &&
                bindingClassType != null && canExecuteRoutedEventHandler != null)
            {
                return RegisterHotKey(text, name, Guid.Empty, executedRoutedEventHandler, keyModifierKeysPairs, bindingClassType, canExecuteRoutedEventHandler);
            }

            return new HotKeyRegisterResult { Command = null, Status = HotKeyRegisterStatus.InvalidArguements };
        }

        /// <summary>
        /// Registers a hot key for a display view, and an empty Guid counts as invalid. The binding
        /// type and can-execute handler come from the display manager of
        /// ClientCoreRuntimeContext.Instance, so that context must be set up before this call.
        /// </summary>
        public HotKeyRegisterResult RegisterHotKey(string text, string name, Guid displayViewId,
            ExecutedRoutedEventHandler executedRoutedEventHandler, params KeyModifierKeysPair[] keyModifierKeysPairs)
        {
            if (AreAllRequiredData(text, name, executedRoutedEventHandler, keyModifierKeysPairs) && displayViewId != Guid.Empty)
            {
                return RegisterHotKey(text, name, displayViewId, executedRoutedEventHandler, keyModifierKeysPairs,
                    ClientCoreRuntimeContext.Instance.DisplayManager.ClientDisplayUiType,
                    ClientCoreRuntimeContext.Instance.DisplayManager.HotKeysCanExecuteHandler);
            }

            return new HotKeyRegisterResult { Command = null, Status = HotKeyRegisterStatus.InvalidArguements };
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Text may be empty but not null, while name must contain a non-whitespace character.
        /// Calling without pairs passes as an empty params array, which is accepted.
        /// </summary>
        private bool AreAllRequiredData(string text, string name,
            ExecutedRoutedEventHandler executedRoutedEventHandler, KeyModifierKeysPair[] keyModifierKeysPairs)
        {
            return text != null && !string.IsNullOrWhiteSpace(name) && executedRoutedEventHandler != null &&
                   keyModifierKeysPairs != null;
        }

        private HotKeyRegisterResult RegisterHotKey(string text, string name, Guid displayViewId, ExecutedRoutedEventHandler executedRoutedEventHandler,
            KeyModifierKeysPair[] keyModifierKeysPairs, Type bindingClassType, CanExecuteRoutedEventHandler canExecuteRoutedEventHandler)
        {
            HotKeyRegisterResult result;

            // determine if hot key already exists
            var existingCommand = _alrovelRoutedCommandsList.Where(command => command.BindingClassType == bindingClassType).FirstOrDefault(command => (from KeyGesture keyGesture in command.InputGestures from keyModifierKeysPair in keyModifierKeysPairs where keyModifierKeysPair.Key == keyGesture.Key && keyModifierKeysPair.ModifierKeys == keyGesture.Modifiers select keyModifierKeysPair).Any());

            // A match needs the same binding type and at least one shared key and modifier pair.
            // For example, asking for Ctrl+S and Ctrl+O on a type that already has Ctrl+S returns
            // the old command, and Ctrl+O is not registered.
            if (existingCommand != null)
            {
                result = new HotKeyRegisterResult { Command = existingCommand, Status = HotKeyRegisterStatus.AlreadyExists };
            }
            else // only return a new command if a command is not in the list for this binding class
            {
                var inputGestureCollection = new InputGestureCollection();
                foreach (var keyModifierKeyPair in keyModifierKeysPairs)
                {
                    inputGestureCollection.Add(new KeyGesture(keyModifierKeyPair.Key, keyModifierKeyPair.ModifierKeys));
                    // Pairs are added to the public list only when a new command is created, so
                    // pairs from an AlreadyExists result are not recorded there.
                    KeyModifierKeysPairList.Add(keyModifierKeyPair);
                }

                // The manager's own type is passed to RoutedUICommand as the owner type for every
                // command it creates.
                var command = new AlrovelRoutedCommand(text, name, typeof(ClientHotKeysManager), inputGestureCollection, displayViewId, bindingClassType);

                _alrovelRoutedCommandsList.Add(command);

                // A class command binding applies to every instance of bindingClassType, so the
                // handlers run for any such element the command routes through.
                CommandManager.RegisterClassCommandBinding(bindingClassType, new CommandBinding(command, executedRoutedEventHandler, canExecuteRoutedEventHandler));

                result = new HotKeyRegisterResult { Command = command, Status = HotKeyRegisterStatus.Added };
            }

            return result;
        }

        #endregion //Helpers
    }
}
