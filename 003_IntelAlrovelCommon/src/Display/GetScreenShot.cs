/*
 * Callback that returns a screenshot as bytes for the given view id.
 */
using System;

namespace Intel.Alrovel.Common.Display
{
    public delegate byte[] GetScreenShot(Guid viewId);
}
