using System;

namespace Intel.Alrovel.Common.Display
{
    /// <summary>
    ///     Represents a AlrovelDisplayRect
    /// </summary>
    [Serializable]
    public class AlrovelDisplayRect
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="AlrovelDisplayRect" /> class.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        public AlrovelDisplayRect(int x, int y, int width, int height)
        {
            // No checks are made; negative or zero width and height are stored as given.
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="AlrovelDisplayRect" /> class.
        /// </summary>
        public AlrovelDisplayRect()
        {
        }

        /// <summary>
        ///     Gets or sets the x.
        /// </summary>
        /// <value>
        ///     The x.
        /// </value>
        public int X { get; set; }

        /// <summary>
        ///     Gets or sets the y.
        /// </summary>
        /// <value>
        ///     The y.
        /// </value>
        public int Y { get; set; }

        /// <summary>
        ///     Gets or sets the width.
        /// </summary>
        /// <value>
        ///     The width.
        /// </value>
        public int Width { get; set; }

        /// <summary>
        ///     Gets or sets the height.
        /// </summary>
        /// <value>
        ///     The height.
        /// </value>
        public int Height { get; set; }

        /// <summary>
        ///     Returns a <see cref="string" /> that represents the instance.
        /// </summary>
        /// <returns>
        ///     A <see cref="string" /> that represents the instance.
        /// </returns>
        public override string ToString()
        {
            // E.g. x=0, y=0, width=1920, height=1080 gives "[0,0 - 1920x1080]".
            return string.Format("[{0},{1} - {2}x{3}]", X, Y, Width, Height);
        }
    }
}
