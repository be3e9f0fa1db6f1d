/*
 * Abstracts running an action asynchronously behind a replaceable interface.
 */
using System;

namespace Intel.Alrovel.UiControls.Client.Display
{
    public interface ITaskRunner
    {
        void RunAsync(Action action);
    }
}
