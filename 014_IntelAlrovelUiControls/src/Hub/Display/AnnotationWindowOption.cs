/*
 * Flag values, each a distinct bit, so several options can be combined with bitwise OR.
 */
using System;

namespace Intel.Alrovel.UiControls.Hub.Display
{
    [Flags]
    public enum AnnotationWindowOption
    {
        StopPresenting = 0x01,
        Annotation = 0x2,
        TakeOver = 0x4,
        Sound = 0x8,
        ScreenControl = 0x10
    }
}
