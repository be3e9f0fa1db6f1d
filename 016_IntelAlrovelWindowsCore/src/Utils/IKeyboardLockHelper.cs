/*
 * Declares a pair of calls to lock and unlock the keyboard.
 */
namespace Intel.Alrovel.Windows.Core.Utils
{
    public interface IKeyboardLockHelper
    {
        void LockKeyboard();
        void UnlockKeyboard();
    }
}
