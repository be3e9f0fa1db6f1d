/*
 * Creates named threads from plain, parameterized or typed-action starts, registers existing
 * threads, and offers a call to stop all threads that takes a logging manager.
 */
using System.Threading;
using Intel.Alrovel.Common.Logging;

namespace Intel.Alrovel.Common
{
    public interface IThreadManager
    {
        void RegisterThread(Thread th);
        Thread CreateThreadAction<T>(System.Action<T> start, string threadName);
        Thread CreateThread(ParameterizedThreadStart start, string threadName);
        Thread CreateThread(ThreadStart start, string threadName);
        void StopAllThreads(ILoggingManager loggingManager);
    }
}
