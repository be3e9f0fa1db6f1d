/*
 * Exposes a read-only name, an event for its updates, and a mutable collection of tasks.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Intel.Alrovel.Windows.Core.Context.Client
{
    public interface ISystemUserName
    {
        event EventHandler NameUpdated;
        string Name { get; }
        Collection<Task> NameUpdatedHandlersTasks { get; }
    }
}
