/*
 * Keeps one process-wide list of threads so they can all be aborted together. Instance creates the
 * single object lazily under a static lock. Its constructor starts a timer that, every 10 seconds,
 * drops threads that are no longer alive. The Create methods build a background thread, register
 * it and name it, but leave starting it to the caller. StopAllThreads aborts each thread still in
 * the list.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Timers;
using Intel.Alrovel.Common;
using Intel.Alrovel.Common.Logging;

namespace Intel.Alrovel.Windows.Core
{
    public class ThreadManager : IThreadManager
    {
        /// <summary>
        /// Guards both singleton creation and the thread list, so pruning, registering and aborting
        /// never overlap.
        /// </summary>
        private static readonly object SyncObject = new object();
        private static ThreadManager _instance;
        private readonly List<Thread> _threads = new List<Thread>();

        private ThreadManager()
        {
            var cleanupTimer = new System.Timers.Timer(10000);
            cleanupTimer.Elapsed += CleanupTimer_Elapsed;
            cleanupTimer.Start();
        }

        private void CleanupTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (SyncObject)
            {
                // A registered thread that has not been started is not alive either, so a thread
                // left unstarted when the timer fires is removed and will not be aborted later.
                _threads.RemoveAll(x => !x.IsAlive);
            }
        }

        public static ThreadManager Instance
        {
            get
            {
                lock (SyncObject)
                {
                    if (_instance == null)
                    {
                        _instance = new ThreadManager();
                    }
                }

                return _instance;
            }
        }

        public void RegisterThread(Thread th)
        {
            lock (SyncObject)
            {
                _threads.Add(th);
            }
        }

        public Thread CreateThreadAction<T>(Action<T> start, string threadName)
        {
            // The thread's object argument is cast to T, so Start must be given a value of type T;
            // any other type throws InvalidCastException on the new thread.
            var threadStart = new ParameterizedThreadStart(obj => start((T)obj));

            var th = new Thread(threadStart);
            RegisterThread(th);

            th.Name = threadName;
            // Background threads do not keep the process running once its foreground threads end.
            th.IsBackground = true;
            return th;
        }

        public Thread CreateThread(ParameterizedThreadStart start, string threadName)
        {
            var th = new Thread(start);
            RegisterThread(th);

            th.Name = threadName;
            th.IsBackground = true;
            return th;
        }

        public Thread CreateThread(ThreadStart start, string threadName)
        {
            var th = new Thread(start);
            RegisterThread(th);

            th.Name = threadName;
            th.IsBackground = true;
            return th;
        }

        public void StopAllThreads(ILoggingManager loggingManager)
        {
            // An exception from any Abort call stops the loop, leaving later threads untouched,
            // and is logged. The list is not cleared here; aborted threads leave it once the timer
            // finds them dead.
            try
            {
                lock (SyncObject)
                {
                    foreach (var thread in _threads)
                    {
                        thread.Abort();
                    }
                }
            }
            catch (Exception exc)
            {
                //  just log and exit
                loggingManager.LogException(GetType().Name, "Unable to StopAllThreads", exc);
            }
        }

    }
}
