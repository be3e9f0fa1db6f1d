/*
 * Wraps a System.Timers.Timer behind ITimerHelper, forwarding Interval, Enabled, Start and Stop to
 * it. The inner timer's Elapsed is routed through TimerOnElapsed, which calls each subscriber of
 * this class's own Elapsed event separately. Dispose stops and then releases the inner timer.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Timers;
using Timer=System.Timers.Timer;

namespace Intel.Alrovel.Utilities.Helper
{
    public class TimerHelper : ITimerHelper
    {
        private Timer Timer { get; } = new Timer();

        public event ElapsedEventHandler Elapsed;

        public double Interval
        {
            get => Timer.Interval;
            set => Timer.Interval = value;
        }

        public bool Enabled => Timer.Enabled;

        public TimerHelper()
        {
            Timer.Elapsed += this.TimerOnElapsed;
        }

        /// <summary>
        /// The interval goes straight to System.Timers.Timer, which throws ArgumentException for
        /// zero or negative values.
        /// </summary>
        public TimerHelper(double interval)
        {
            Interval = interval;
            Timer.Elapsed += this.TimerOnElapsed;
        }

        private void TimerOnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            if (Elapsed != null)
            {
                // Each handler is invoked on its own and any exception it throws is swallowed, so
                // one failing subscriber does not stop the subscribers after it from running.
                foreach (Delegate d in Elapsed.GetInvocationList())
                {
                    try
                    {
                        (d as ElapsedEventHandler)?.Invoke(sender, elapsedEventArgs);
                    }
                    catch
                    {
                        //ignore
                    }
                }
            }
        }

        #region Public functions

        public void Start()
        {
            Timer.Start();
        }

        public void Stop()
        {
            Timer.Stop();
        }

        #endregion

        #region IDispose pattern

        /// <summary>
        ///     Dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        ///     Cleans up all resources.
        /// </summary>
        /// <param name="disposing"></param>
        [SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly")]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Timer.Stop();
                Timer.Dispose();
            }
        }

        #endregion
    }
}
