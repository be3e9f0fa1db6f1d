/*
 * Queues the action on the thread pool and returns at once, discarding the task.
 */
using System;
using System.Threading.Tasks;

namespace Intel.Alrovel.UiControls.Client.Display
{
    public class TaskRunner : ITaskRunner
    {
        public void RunAsync(Action action)
        {
            Task.Run(action);
        }

    }
}
