/*
 * Declares a view of a process: exit notification through a settable Exited handler, its identity,
 * its main window handle, and Kill.
 */
using System;

namespace Intel.Alrovel.Utilities.Model
{
    public interface IProcessModel
    {
        bool EnableRaisingEvents { get; set; }
        EventHandler Exited { get; set; }
        bool HasExited { get; }
        int Id { get; }
        string ProcessName { get; }

        IntPtr MainWindowHandle { get; }

        void Kill();
    }
}
