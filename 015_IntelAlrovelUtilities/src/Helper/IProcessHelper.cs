/*
 * Declares lookups of processes by name, with or without a window handle. It also declares
 * starting or loading a process as an IProcessModel and showing or foregrounding a window by its
 * handle.
 */
using Intel.Alrovel.Utilities.Model;
using System;

namespace Intel.Alrovel.Utilities.Helper
{
    /// <summary>
    /// The members run from 1 to 3, so the default value 0 has no name in this enum.
    /// </summary>
    public enum ProcessShowWindowCommand
    {
        Normal = 1,
        Minimized = 2,
        Maximized = 3
    }

    public interface IProcessHelper
    {
        void CacheProcesses();

        bool IsProcessOpenInCachedProcesses(string processName, bool withWindowHandle = true);

        bool IsProcessOpen(string processName, bool withWindowHandle = true);

        bool IsProcessRunning(string processName);

        IProcessModel Start(string appFullFileName);

        IProcessModel Load(string appFullFileName, bool withWindowHandle = true);


        bool ShowProcessWindow(IntPtr hWnd, ProcessShowWindowCommand nCmdShow);

        bool SetProcessForegroundWindow(IntPtr hWnd);

    }
}
