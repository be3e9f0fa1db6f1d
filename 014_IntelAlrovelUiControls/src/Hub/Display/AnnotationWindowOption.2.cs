/*
 * Bit flags that combine with |; each value doubles the last, from StopPresenting 1 to
 * ScreenControl 16.
 */
using System;
using Intel.Alrovel.UiControls.Hub.Display.Background;

namespace Intel.Alrovel.UiControls.Hub.Display
{
    [Flags]
    public enum AnnotationWindowOption
    {
        StopPresenting = 1,
        Annotation = StopPresenting << 1,
        TakeOver = Annotation << 1,
        Sound = TakeOver << 1,
        ScreenControl = Sound << 1
    }
}
