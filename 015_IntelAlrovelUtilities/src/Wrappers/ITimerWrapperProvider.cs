/*
 * Declares a single method that creates an ITimerWrapper.
 */
namespace Intel.Alrovel.Utilities.Wrappers
{
    public interface ITimerWrapperProvider
    {
        ITimerWrapper CreateTimerWrapper();
    }
}
