using System;
using Intel.Alrovel.Common.Module.Common;

namespace Intel.Alrovel.Common.Display
{
    /// <summary>
    ///     Represents a PhysicalDisplay
    /// </summary>
    [Serializable]
    public class PhysicalDisplay : MarshalByRefObjectBase
    {
        /// <summary>
        ///     Gets or sets a value indicating whether this instance is virtual extended display.
        /// </summary>
        /// <value>
        ///     True if is virtual extended display, otherwise false.
        /// </value>
        public bool IsVirtualExtendedDisplay { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is primary.
        /// </summary>
        /// <value>
        ///     True if this instance is primary; otherwise, false.
        /// </value>
        public bool IsPrimary { get; set; }

        /// <summary>
        ///     Gets or sets the number of presentations.
        /// </summary>
        /// <value>
        ///     The number of presentations.
        /// </value>
        public int NumberOfPresentations { get; set; }

        /// <summary>
        ///     Gets or sets the identifier.
        /// </summary>
        /// <value>
        ///     The identifier.
        /// </value>
        public Guid Id { get; set; }

        /// <summary>
        ///     Gets or sets the name.
        /// </summary>
        /// <value>
        ///     The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        ///     Gets or sets the friendly name.
        /// </summary>
        /// <value>
        ///     The friendly name.
        /// </value>
        public string FriendlyName { get; set; }

        /// <summary>
        ///     Gets or sets the size.
        /// </summary>
        /// <value>
        ///     The size.
        /// </value>
        public AlrovelDisplayRect Size { get; set; }

        /// <summary>
        ///     Returns a <see cref="string" /> that represents the instance.
        /// </summary>
        /// <returns>
        ///     A <see cref="string" /> that represents the instance.
        /// </returns>
        public override string ToString()
        {
            // Only Id, Name and Size are printed; a null Size prints as an empty value.
            return string.Format("Id: {0}", Id) + Environment.NewLine +
                   "Name: " + Name + string.Format("{0}Size: {1}", Environment.NewLine, Size);
        }
    }
}
