using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.Common.Module.Common;
using Intel.Alrovel.UiControls.Common.PopUps;
using Intel.Alrovel.UiControls.Common.Presenters;
using Intel.Alrovel.UiControls.Hub.Display;
using Intel.Alrovel.Utilities.Extension;

namespace Intel.Alrovel.Windows.Core.Ui.Hub
{
    /// <summary>
    /// Hub Ui Manager
    /// </summary>
    public class HubUiManager : IHubUiManager
    {
        /// <summary>
        /// Represents if a new pin default height is added
        /// </summary>
        public event EventHandler PinDefaultHeightDictionaryUpdated;

        /// <summary>
        /// Creates a IMessagePopUpUi instance
        /// </summary>
        public IMessagePopUpUi MessagePopUpUi
        {
            // A new presenter is created on every read.
            get { return new MessagePopUpPresenter(); }
        }

        /// <summary>
        /// Creates a LockView instance
        /// </summary>
        public LockView LockUi
        {
            // Each read creates a fresh LockView; keeping track of which displays have one is left
            // to AllocatedLockViews.
            get { return new LockView(); }
        }

        /// <summary>
        /// It stores a list of displays on which the lock view has been allocated.
        /// <para>
        /// The DisplayView is the unique key to this list
        /// </para>
        /// </summary>
        public Collection<DisplayView> AllocatedLockViews { get; }

        /// <summary>
        /// It stores the calculated pin default height(s) respectively for each individual physical display id
        /// <para>
        /// The Physical Display Id along with the calculated pin default height is returned
        /// </para>
        /// </summary>
        public Dictionary<Guid, double> PinDefaultHeightPerPhysicalDisplayId { get; } = new Dictionary<Guid, double>();

        /// <summary>
        /// Initializes a new instance of the <see cref="HubUiManager" /> class.
        /// </summary>
        public HubUiManager()
        {
            // The collection is created once here and the property has no setter, so every caller
            // shares this one instance.
            AllocatedLockViews = new Collection<DisplayView>();
        }

        /// <summary>
        /// Adds a new pin default height into the Dictionary
        /// </summary>
        public void AddPinDefaultSizeHeight(Guid physicalDisplayId, double defaultPinSize)
        {
            // Dictionary.Add throws if the display id is already present, so each physical display
            // can be given a height only once, and the event is then not raised.
            PinDefaultHeightPerPhysicalDisplayId.Add(physicalDisplayId, defaultPinSize);

            // The event carries no data; handlers read PinDefaultHeightPerPhysicalDisplayId to
            // find the new entry.
            PinDefaultHeightDictionaryUpdated?.SafeInvoke(this, EventArgs.Empty);
        }
    }
}
