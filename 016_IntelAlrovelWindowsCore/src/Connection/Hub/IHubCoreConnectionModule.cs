/*
 * Adds to the connection module contract the ranger service, command serializer and reconnect id
 * collection a hub-side module works with. All three are settable, so they can be assigned after
 * the module is constructed.
 */
using Intel.Alrovel.UiControls.Client.Display;
using System;
using System.Collections.ObjectModel;
using Intel.Alrovel.Utilities.Wrappers;
using Intel.Alrovel.Common.Command.Serialize;
using Intel.Alrovel.Windows.Core.Connection.Ranger;

namespace Intel.Alrovel.Windows.Core.Connection.Hub
{
    /// <summary>
    /// Hub core connection module.
    /// </summary>
    public interface IHubCoreConnectionModule : IConnectionModule
    {
        /// <summary>
        /// Ranger service.
        /// </summary>
        IRangerService RangerService { get; set; }

        ICommandSerializer CommandSerializer { get; set; }

        /// <summary>
        /// Settable as a whole, so the collection can be replaced rather than only mutated.
        /// </summary>
        Collection<Guid> ReconnectIds { get; set; }
    }

}
