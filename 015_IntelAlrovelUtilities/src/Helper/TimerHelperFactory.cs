/*
 * Hands out a new TimerHelper on each call, with the default constructor or the one taking an
 * interval.
 */
namespace Intel.Alrovel.Utilities.Helper
{
    public class TimerHelperFactory : ITimerHelperFactory
    {
        public ITimerHelper Create()
        {
            return new TimerHelper();
        }
        public ITimerHelper Create(double interval)
        {
            return new TimerHelper(interval);
        }
    }
}
