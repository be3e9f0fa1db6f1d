using System;
using System.Windows.Threading;

namespace Intel.Alrovel.Utilities.Helper
{
    /// <summary>
    /// Dispatcher access behind an interface so view models can be tested without a running WPF
    /// application.
    /// </summary>
    public interface IDispatcherHelper
    {
        /// <summary>
        /// Begin invocation does not ensure that the code executed was
        /// properly executed, the only callback passed is if inside there is
        /// any exception.
        /// </summary>
        /// <param name="action">The action to execute.</param>
        /// <param name="exceptionAction">Optional action to execute if an
        /// exception was thrown inside the action param.</param>
        void BeginInvokeAction(Action action, Action<Exception> exceptionAction);

        /// <summary>
        /// Begin invocation does not ensure that the code executed was
        /// properly executed, the only callback passed is if inside there is
        /// any exception.
        /// </summary>
        /// <param name="action">The action to execute.</param>
        /// <param name="args">The arguments to pass to the action.</param>
        /// <param name="exceptionAction">Optional action to execute if an
        /// exception was thrown inside the action param.</param>
        void BeginInvokeActionArgs<T>(Action<T> action, T args, Action<Exception> exceptionAction);

        /// <summary>
        /// This method does not return until the action passed has been
        /// successfully executed, if an exception is thrown inside the action
        /// an exceptionAction parameter can be passed to handle the exception.
        /// The exceptionAction has no way of stopping the program, or return.
        /// </summary>
        /// <param name="action">The action to execute.</param>
        /// <param name="exceptionAction">Optional action to execute if an
        /// exception was thrown inside the action param.</param>
        void InvokeAction(Action action, Action<Exception> exceptionAction);

        /// <summary>
        /// This method does not return until the action passed has been
        /// successfully executed, if an exception is thrown inside the action
        /// an exceptionAction parameter can be passed to handle the exception.
        /// The exceptionAction has no way of stopping the program, or return.
        /// </summary>
        /// <param name="action">The action to execute.</param>
        /// <param name="args">The arguments to pass to the action.</param>
        /// <param name="exceptionAction">Optional action to execute if an
        /// exception was thrown inside the action param.</param>
        void InvokeActionArgs<T>(Action<T> action, T args, Action<Exception> exceptionAction);

        /// <summary>
        /// Queues dispatcher shutdown at the given priority.
        /// </summary>
        void BeginInvokeShutdown(DispatcherPriority priority);
    }
}
