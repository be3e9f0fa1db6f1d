/*
 * Abstracts a dispatcher timer so that timing code can run against a substitute.
 */
using System;

namespace Intel.Alrovel.UiControls.Wrappers
{
    public interface IDispatcherTimerWrapper
    {
        bool IsEnabled { get; set; }
        
        TimeSpan Interval { get; set; }
        
        event EventHandler Tick;

        void Start();

        void Stop();
    }
}
