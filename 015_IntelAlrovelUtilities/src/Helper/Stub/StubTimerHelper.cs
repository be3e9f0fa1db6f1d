/*
 * Implements ITimerHelper without a real timer: Start and Stop only flip Enabled, and Elapsed is
 * raised only when a derived class calls OnElapsed.
 */
using System.Timers;

namespace Intel.Alrovel.Utilities.Helper.Stub
{
    public class StubTimerHelper : ITimerHelper
    {
        public bool Enabled { get; private set; }
        public event ElapsedEventHandler Elapsed;
        public double Interval { get; set; } = 0d;
        
        public void Start()
        {
            Enabled = true;
        }

        public void Stop()
        {
            Enabled = false;
        }

        protected virtual void OnElapsed(ElapsedEventArgs e)
        {
            Elapsed?.Invoke(this, e);
        }

        public void Dispose()
        {
            return;
        }
    }
}
