/*
 * A client display view with an id, allocation info, an optional screenshot callback and an
 * annotation event.
 */
using System;
using Intel.Alrovel.Common.Module.Common;

namespace Intel.Alrovel.Common.Display.Client
{
    public class ClientDisplayView : MarshalByRefObjectBase
    {
        public event EventHandler<AnnotationEventArgs> NewAnnotation;
        public Guid Id { get; set; }
        public bool AllowAnnotations { get; set; }
        public ClientAllocationInfo AllocationInfo { get; set; }

        /// <summary>
        /// Drops the annotation silently when AllowAnnotations is false or nothing is subscribed.
        /// Copying the handler to a local first stops a concurrent unsubscribe from turning it null
        /// between the check and the call.
        /// </summary>
        public void DrawAnnotation(AnnotationEventArgs annotationEventArgs)
        {
            if (AllowAnnotations)
            {
                var newAnnotation = NewAnnotation;
                if (newAnnotation != null)
                {
                    newAnnotation(this, annotationEventArgs);
                }
            }
        }

        public GetScreenShot GetScreenShotDelegate { get; set; }

        public override String ToString()
        {
            // Doubled braces print literal braces around the nested allocation text.
            return String.Format("Id: {0}", Id) + String.Format("{0}HubAllocationInfo: {{{1}}}", Environment.NewLine, AllocationInfo);
        }

    }
}
