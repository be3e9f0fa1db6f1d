using System.Windows.Input;

namespace Intel.Alrovel.Common.HotKeys
{
    /// <summary>
    ///     This class contains the necessary information to register a HotKey.
    /// </summary>
    public class HotKeyRegisterResult
    {
        /// <summary>
        ///     Gets or sets the HotKey register status.
        /// </summary>
        public HotKeyRegisterStatus Status { get; set; }

        /// <summary>
        ///     Gets or sets the HotKey command.
        /// </summary>
        public RoutedUICommand Command { get; set; }
    }
}
