using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace Intel.Alrovel.Common.Display
{
    /// <summary>
    ///     Represents a Stroke
    /// </summary>
    /// <seealso cref="MarshalByRefObject" />
    public class Stroke : MarshalByRefObject
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="Stroke" /> class.
        /// </summary>
        public Stroke()
        {
            // Starts empty so points can be added without a null check; the setter can still
            // replace it with null.
            Points = new Collection<Point>();
        }

        /// <summary>
        ///     Gets or sets the thickness.
        /// </summary>
        /// <value>
        ///     The thickness.
        /// </value>
        public int Thickness { get; set; }

        /// <summary>
        ///     Gets or sets the ARGB color.
        /// </summary>
        /// <value>
        ///     The color Value.
        /// </value>
        public uint ArgbColor { get; set; }

        /// <summary>
        ///     Gets or sets the list of points.
        /// </summary>
        /// <value>
        ///     The points.
        /// </value>
        public Collection<Point> Points { get; set; }
    }
}
