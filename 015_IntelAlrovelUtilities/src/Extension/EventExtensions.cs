using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Intel.Alrovel.Utilities.Extension
{
    /// <summary>
    /// Event raising that isolates subscribers, so one throwing handler does not stop the rest.
    /// </summary>
    public static class EventExtensions
    {
        public static void SafeInvoke<T>(this EventHandler<T> eventHandler, object sender, T eventArgs,
                                        Action<Exception> exceptionCallback = null)
        {
            /* Allows subscribers to continue taking the notification even if one has an exception.
             */
            foreach (Delegate handler in eventHandler.GetInvocationList())
            {
                // Each subscriber gets its own try block; a failure is reported and the loop
                // continues to the next one.
                try
                {
                    (handler as EventHandler<T>)?.Invoke(sender, eventArgs);
                }
                catch (Exception e)
                {
                    // The callback's own exceptions are dropped so the remaining subscribers still
                    // run.
                    try
                    {
                        exceptionCallback?.Invoke(e);
                    }
                    catch
                    {
                        // Nothing to do...
                    }
                }
            }
        }

        /// <summary>
        /// GetInvocationList throws NullReferenceException when there are no subscribers, so the
        /// caller must check for null first.
        /// </summary>
        public static void SafeInvoke(this EventHandler eventHandler, object sender,
                                EventArgs eventArgs,
                                Action<Exception> exceptionCallback = null)
        {
            /* Allows subscribers to continue taking the notification even if one has an exception.
             */
            foreach (Delegate handler in eventHandler.GetInvocationList())
            {
                // Same per-subscriber isolation as the generic overload.
                try
                {
                    (handler as EventHandler)?.Invoke(sender, eventArgs);
                }
                catch (Exception e)
                {
                    try
                    {
                        exceptionCallback?.Invoke(e);
                    }
                    catch
                    {
                        // Nothing to do...
                    }
                }
            }
        }

        /// <summary>
        /// Each subscriber runs on the thread pool in parallel, so handlers must tolerate
        /// concurrent calls and running off the UI thread.
        /// </summary>
        public static Collection<Task> SafeInvokeAsync<T>(this EventHandler<T> eventHandler, object sender, T eventArgs,
                                        Action<Exception> exceptionCallback = null)
        {
            /* This method will perform the same job as <see cref="SafeInvoke"/>,
             * but will invoke all the subscribers in parallel and pack everything nicely in a list of
             * tasks for the system to wait on with <code>Task.WaitAll(packedTask)</code>
             */
            Collection<Task> subscribersTask = new Collection<Task>();
            // The list is snapshotted once, so subscribers added or removed after this point are
            // not affected for this raise.
            Delegate[] subscribers = eventHandler.GetInvocationList();
            foreach (Delegate handler in subscribers)
            {
                // Handler exceptions are caught inside the task, so these tasks never fault and
                // WaitAll never throws from handlers.
                Task task = Task.Run(() =>
                {
                    try
                    {
                        (handler as EventHandler<T>)?.Invoke(sender, eventArgs);
                    }
                    catch (Exception e)
                    {
                        try
                        {
                            exceptionCallback?.Invoke(e);
                        }
                        catch
                        {
                            // Nothing to do.
                        }
                    }
                });
                subscribersTask.Add(task);
            }

            return subscribersTask;
        }

        /// <summary>
        /// Non-generic counterpart; it also needs a non-null handler.
        /// </summary>
        public static Collection<Task> SafeInvokeAsync(this EventHandler eventHandler, object sender,
                                EventArgs eventArgs,
                                Action<Exception> exceptionCallback = null)
        {
            /* This method will perform the same job as <see cref="SafeInvoke"/>,
             * but will invoke all the subscribers in parallel and pack everything nicely in a list of
             * tasks for the system to wait on with <code>Task.WaitAll(packedTask)</code>
             */
            Collection<Task> subscribersTask = new Collection<Task>();
            Delegate[] subscribers = eventHandler.GetInvocationList();
            foreach (Delegate handler in subscribers)
            {
                // Each subscriber runs on its own pool task, with exceptions kept inside the task.
                Task task = Task.Run(() =>
                {
                    try
                    {
                        (handler as EventHandler)?.Invoke(sender, eventArgs);
                    }
                    catch (Exception e)
                    {
                        try
                        {
                            exceptionCallback?.Invoke(e);
                        }
                        catch
                        {
                            // Nothing to do.
                        }
                    }
                });
                subscribersTask.Add(task);
            }

            return subscribersTask;
        }
    }
}
