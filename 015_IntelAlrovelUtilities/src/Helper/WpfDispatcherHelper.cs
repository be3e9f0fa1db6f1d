/*
 * Runs actions on the WPF application's dispatcher, either queued or blocking, and wraps each so
 * an exception goes to an optional callback instead of propagating. Every member goes through
 * Application.Current?.Dispatcher. With no current Application, nothing runs and the callback is
 * never called.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Intel.Alrovel.Utilities.Model;

namespace Intel.Alrovel.Utilities.Helper
{
    public class WpfDispatcherHelper : IDispatcherHelper
    {
        /// <inheritdoc />
        public void BeginInvokeAction(Action action, Action<Exception> exceptionAction)
        {
            // BeginInvoke only queues the delegate and returns at once. The try/catch runs later
            // on the dispatcher thread, so exceptionAction also runs there and not on the caller's
            // thread.
            Application.Current?.Dispatcher?.BeginInvoke(
                new Action(
                    () =>
                        {
                            try
                            {
                                action();
                            }
                            catch (Exception e)
                            {
                                try
                                {
                                    // An exception thrown by the callback is swallowed, so it
                                    // never reaches the dispatcher's unhandled-exception handling.
                                    exceptionAction?.Invoke(e);
                                }
                                catch
                                {
                                    // Nothing to do.
                                }
                            }
                        }));
        }

        public void BeginInvokeActionArgs<T>(Action<T> action, T args, Action<Exception> exceptionAction)
        {
            // args travels through the params object array of BeginInvoke and comes back to the
            // lambda as arguments when the queued call runs.
            Application.Current?.Dispatcher?.BeginInvoke(
                new Action<T>(
                    (arguments) =>
                        {
                            try
                            {
                                action(arguments);
                            }
                            catch (Exception e)
                            {
                                try
                                {
                                    exceptionAction?.Invoke(e);
                                }
                                catch
                                {
                                    // Nothing to do.
                                }
                            }
                        }),
                args);
        }

        /// <inheritdoc />
        public void InvokeAction(Action action, Action<Exception> exceptionAction)
        {
            // Invoke blocks until the wrapped action has finished on the dispatcher thread.
            // Because the wrapper catches everything, this call returns normally even when the
            // action threw.
            Application.Current?.Dispatcher?.Invoke(new Action(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    try
                    {
                        exceptionAction?.Invoke(e);
                    }
                    catch
                    {
                        // Nothing to do.
                    }
                }
            }));
        }

        /// <inheritdoc />
        public void InvokeActionArgs<T>(Action<T> action, T args, Action<Exception> exceptionAction)
        {
            Application.Current?.Dispatcher?.Invoke(new Action<T>((arguments) =>
            {
                try
                {
                    action(arguments);
                }
                catch (Exception e)
                {
                    try
                    {
                        exceptionAction?.Invoke(e);
                    }
                    catch
                    {
                        // Nothing to do.
                    }
                }
            }), args);
        }

        public void BeginInvokeShutdown(DispatcherPriority priority)
        {
            // Queues the dispatcher shutdown at the given priority and returns without waiting for
            // it.
            Application.Current?.Dispatcher?.BeginInvokeShutdown(priority);
        }
    }
}
