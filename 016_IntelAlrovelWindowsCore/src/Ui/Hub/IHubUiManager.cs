/*
 * Hub UI manager adding a lock view, its allocated display views and default pin heights kept per
 * physical display id, which AddPinDefaultSizeHeight fills, along with an event named for updates
 * to that dictionary.
 */
using Intel.Alrovel.Common;
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.UiControls.Hub.Display;
using Intel.Alrovel.Windows.Core.Context.Hub;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Intel.Alrovel.Windows.Core.Ui.Hub
{
    public interface IHubUiManager : IUiManager
    {
        LockView LockUi { get; }

        Collection<DisplayView> AllocatedLockViews { get; }

        Dictionary<Guid, double> PinDefaultHeightPerPhysicalDisplayId { get; }

        event EventHandler PinDefaultHeightDictionaryUpdated;
        void AddPinDefaultSizeHeight(Guid physicalDisplayId, double defaultPinSize);
    }
}
