using System;

namespace Intel.Alrovel.Common.Display
{
    /// <summary>
    ///     Represents an AnnotationEventArgs
    /// </summary>
    /// <seealso cref="MarshalByRefObject" />
    public class AnnotationEventArgs : MarshalByRefObject
    {
        /// <summary>
        ///     Gets or sets the stroke.
        /// </summary>
        /// <value>
        ///     The stroke.
        /// </value>
        public Stroke Stroke { get; set; }

        /// <summary>
        ///     Gets or sets the requester identifier.
        /// </summary>
        /// <value>
        ///     The requester identifier.
        /// </value>
        public Guid RequesterId { get; set; }
    }
}
