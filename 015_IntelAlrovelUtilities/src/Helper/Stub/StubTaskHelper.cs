/*
 * Runs the action on the thread pool but blocks on Wait, so the returned task has already ended. A
 * fault reaches exceptionAction as the task's AggregateException, and an exception from the
 * callback itself is swallowed.
 */
using System;
using System.Threading.Tasks;

namespace Intel.Alrovel.Utilities.Helper.Stub
{
    public class StubTaskHelper : ITaskHelper
    {
        public Task RunAsync(Action action, Action<Exception> exceptionAction)
        {
            Task task = Task.Run(action);
            try
            {
                task.Wait();
                return task;
            }
            catch
            {
                try
                {
                    // Wait also throws for a canceled task; such a task is not faulted, so it is
                    // returned without calling the callback.
                    if(!task.IsFaulted) return task;
                    exceptionAction?.Invoke(task.Exception);
                }
                catch
                {
                    // Nothing to do.
                }
            }
            return task;
        }
    }
}
