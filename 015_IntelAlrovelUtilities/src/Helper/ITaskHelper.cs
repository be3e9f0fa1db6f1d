/*
 * Declares running an action as a Task with an exception callback.
 */
using System;
using System.Threading.Tasks;

namespace Intel.Alrovel.Utilities.Helper
{
    public interface ITaskHelper
    {
        Task RunAsync(Action action, Action<Exception> exceptionAction);
    }
}
