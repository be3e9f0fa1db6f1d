using System;
using System.Threading;

namespace Intel.Alrovel.Utilities.Wrappers
{
    /// <summary>
    /// Holds one threading timer, created by Start; a second Start replaces the first timer.
    /// </summary>
    public class TimerWrapper : ITimerWrapper
    {
        private Timer _timer;

        public virtual void Start(TimerCallback timerCallback, object state, int dueTime, int period)
        {
            _timer?.Dispose();
            _timer = new Timer(timerCallback, state, dueTime, period);
        }

        public virtual void Start(TimerCallback timerCallback, object state, TimeSpan dueTime, TimeSpan period)
        {
            _timer?.Dispose();
            _timer = new Timer(timerCallback, state, dueTime, period);
        }

        public void Dispose()
        {
            _timer?.Dispose();
        }
    }
}
