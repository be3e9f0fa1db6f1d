using System;
using Intel.Alrovel.Common.Display.Hub;
using Intel.Alrovel.Common.Module.Common;

namespace Intel.Alrovel.Common.Display
{
    /// <summary>
    ///     Represents a DisplayView
    /// </summary>
    /// <seealso cref="MarshalByRefObject" />
    [Serializable]
    public class DisplayView : MarshalByRefObjectBase
    {
        /// <summary>
        ///     Occurs when [new remote annotation].
        /// </summary>
        public event EventHandler<AnnotationEventArgs> NewRemoteAnnotation;

        /// <summary>
        ///     Gets or sets a value indicating whether remote annotations are allowed.
        /// </summary>
        /// <value>
        ///     True if remote annotations are allowed; otherwise, false.
        /// </value>
        public bool AllowRemoteAnnotations { get; set; }

        /// <summary>
        ///     Gets or sets the hub allocation information.
        /// </summary>
        /// <value>
        ///     The hub allocation information.
        /// </value>
        public HubAllocationInfo HubAllocationInfo { get; set; }

        /// <summary>
        ///     Gets or sets the background color.
        /// </summary>
        /// <value>
        ///     The background color.
        /// </value>
        public AlrovelColor BackgroundColor { get; set; }

        /// <summary>
        ///     Gets or sets the identifier.
        /// </summary>
        /// <value>
        ///     The identifier.
        /// </value>
        public Guid Id { get; set; }

        /// <summary>
        ///     Gets or sets the get screen shot delegate.
        /// </summary>
        /// <value>
        ///     The get screen shot delegate.
        /// </value>
        public GetScreenShot GetScreenShotDelegate { get; set; }

        /// <summary>
        ///     Draws the annotation.
        /// </summary>
        /// <param name="annotationEventArgs">The annotation event arguments.</param>
        public void DrawAnnotation(AnnotationEventArgs annotationEventArgs)
        {
            // When remote annotations are off the annotation is dropped silently; no exception and
            // no event.
            if (AllowRemoteAnnotations)
            {
                // Handlers run synchronously on the caller's thread, and a null check skips
                // raising when nobody subscribed.
                NewRemoteAnnotation?.Invoke(this, annotationEventArgs);
            }
        }

        /// <summary>
        ///     Returns a <see cref="string" /> that represents this instance.
        /// </summary>
        /// <returns>
        ///     A <see cref="string" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // GetScreenShotDelegate and event subscribers are left out of the text.
            return "DisplayView:" +
                   string.Format("{0}{1}: {2}", Environment.NewLine, "Id", Id) +
                   string.Format("{0}{1}: {2}", Environment.NewLine, "BackgroundColor", BackgroundColor) +
                   string.Format("{0}{1}: {2}", Environment.NewLine, "AllowRemoteAnnotations", AllowRemoteAnnotations) +
                   string.Format("{0}{1}: {2}", Environment.NewLine, "HubAllocationInfo", HubAllocationInfo);
        }
    }
}
