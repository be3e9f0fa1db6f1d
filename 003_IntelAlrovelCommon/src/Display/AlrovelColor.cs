using System;

namespace Intel.Alrovel.Common.Display
{
    /// <summary>
    ///     Represents a AlrovelColor
    /// </summary>
    [Serializable]
    public class AlrovelColor
    {
        /// <summary>
        ///     Gets or sets a.
        /// </summary>
        /// <value>
        ///     Byte.
        /// </value>
        public byte A { get; set; }

        /// <summary>
        ///     Gets or sets the r.
        /// </summary>
        /// <value>
        ///     Byte.
        /// </value>
        public byte R { get; set; }

        /// <summary>
        ///     Gets or sets the g.
        /// </summary>
        /// <value>
        ///     Byte.
        /// </value>
        public byte G { get; set; }

        /// <summary>
        ///     Gets or sets the b.
        /// </summary>
        /// <value>
        ///     Byte.
        /// </value>
        public byte B { get; set; }

        /// <summary>
        ///     Returns a <see cref="string" /> that represents this instance.
        /// </summary>
        /// <returns>
        ///     A <see cref="string" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Two uppercase hex digits per channel in A, R, G, B order; e.g. A=255, R=0, G=128,
            // B=16 gives "ARGB: #FF008010".
            return string.Format("ARGB: #{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B);
        }
    }
}
