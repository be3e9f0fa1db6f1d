/*
 * Invokes ScreenChangedEvent whenever a hooked WPF window's message loop receives the
 * display-change message.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace Intel.Alrovel.Windows.Core.Display
{
    public class DisplayChangesHelper
    {
        public delegate void ScreenChangedDelegate();
        private static DisplayChangesHelper _instance;
        private const int WmDisplayChange = 0x007E;

        public ScreenChangedDelegate ScreenChangedEvent { get; set; }
        public void DetectionInitialization(Window window)
        {
            IntPtr windowPointer = new WindowInteropHelper(window).Handle;
            try
            {
                HwndSource wndSource = HwndSource.FromHwnd(windowPointer);
                // With no window handle yet, FromHwnd yields null and no hook is added.
                wndSource?.AddHook(this.WndProc);
            }
            catch(Exception e)
            {
                Console.WriteLine(e);
            }
        }

        public static DisplayChangesHelper GetInstance()
        {
            // Creates the instance lazily and returns that same one on later calls.
            return _instance ?? (_instance = new DisplayChangesHelper());
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam, ref bool handled)
        {
            if (msg == WmDisplayChange)
            {
                ScreenChangedEvent?.Invoke();
            }
            // Returns zero and leaves handled false, so normal window processing still sees the
            // message.
            return new IntPtr();
        }
    }
}
