/*
 * Creates a new TimerWrapper on each call.
 */
namespace Intel.Alrovel.Utilities.Wrappers
{
    public class TimerWrapperProvider : ITimerWrapperProvider
    {
        public virtual ITimerWrapper CreateTimerWrapper() => new TimerWrapper();
    }
}
