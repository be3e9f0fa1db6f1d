/*
 * Extends a WPF routed UI command with a display view id and the class type whose command binding
 * carries its handlers; a null binding type makes the constructor throw ArgumentNullException.
 */
using System;
using System.Windows.Input;

namespace Intel.Alrovel.Windows.Core.HotKeys.Client
{
    public class AlrovelRoutedCommand : RoutedUICommand
    {
        #region Constructors

        public AlrovelRoutedCommand(string text, string name, Type ownerType, InputGestureCollection inputGestures,
            Guid displayViewId, Type bindingClassType)
            : base(text, name, ownerType, inputGestures)
        {
            DisplayViewId = displayViewId;
            BindingClassType = bindingClassType ?? throw new ArgumentNullException("bindingClassType is null");
        }

        #endregion //Constructors

        #region Properties

        public Guid DisplayViewId { get; set; }

        public Type BindingClassType { get; set; }

        #endregion
    }
}
