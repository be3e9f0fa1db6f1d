/*
 * Declares a disposable timer whose Elapsed event uses the System.Timers ElapsedEventHandler.
 */
using System;
using System.Timers;

namespace Intel.Alrovel.Utilities.Helper
{
    public interface ITimerHelper : IDisposable
    {
        bool Enabled { get; }

        event ElapsedEventHandler Elapsed;
        double Interval { get; set; }

        void Start();

        void Stop();
    }
}
