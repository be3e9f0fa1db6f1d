using System.Windows.Input;

namespace Intel.Alrovel.Common.HotKeys
{
    /// <summary>
    ///     This class uses the same margin rules but with Keys and Modifier Keys pairs.
    /// </summary>
    public sealed class KeyModifierKeysPair
    {
        /// <summary>
        ///     This class is some Compare function of HotKeys with the Microsoft logic.
        /// </summary>
        /// <param name="key">Gets the pressed key instance.</param>
        /// <param name="modifierKeys">Gets the pressed modifier key instance.</param>
        public KeyModifierKeysPair(Key key, ModifierKeys modifierKeys)
        {
            // Both values are fixed at construction; the type defines no equality, so two pairs
            // with the same key and modifiers compare as different objects.
            Key = key;
            ModifierKeys = modifierKeys;
        }

        /// <summary>
        ///     Gets the key.
        /// </summary>
        public Key Key { get; }

        /// <summary>
        ///     Gets the modifier keys.
        /// </summary>
        public ModifierKeys ModifierKeys { get; }
    }
}
