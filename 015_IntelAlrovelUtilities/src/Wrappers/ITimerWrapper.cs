/*
 * Declares a disposable timer started with a System.Threading TimerCallback, state, due time and
 * period, given as int or TimeSpan.
 */
using System;
using System.Threading;

namespace Intel.Alrovel.Utilities.Wrappers
{
    public interface ITimerWrapper : IDisposable
    {
        void Start(TimerCallback timerCallback, object state,int dueTime, int period);

        void Start(TimerCallback timerCallback, object state, TimeSpan dueTime, TimeSpan period);
    }
}
