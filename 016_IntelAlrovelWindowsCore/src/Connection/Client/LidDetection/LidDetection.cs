/*
 * Watches the laptop lid switch through Windows power-setting notifications and turns its changes
 * into LidOpen and LidClose events. A single instance, built on first request, registers a window
 * handle for lid-switch notifications and then hooks that window's message procedure. Incoming
 * power broadcasts are narrowed down to lid-switch setting changes. Their data byte is read as
 * open or closed, and an event fires only when that value differs from the last one recorded.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Windows.Core.Context.Client;

namespace Intel.Alrovel.Windows.Core.Connection.Client.LidDetection
{
    public class LidDetection : ILidDetection
    {
        private static readonly object SyncObject = new object();

        /// <summary>
        /// GUID_LIDSWITCH_STATE_CHANGE
        /// {BA3E0F4D-B817-4094-A2D1-D56379E6A0F3}
        /// </summary>
        private Guid _guidLidswitchStateChange = new Guid("BA3E0F4D-B817-4094-A2D1-D56379E6A0F3");

        /// <summary>
        /// The layout mirrors the native power broadcast setting with no padding: a 16-byte GUID, a
        /// 4-byte length, then the first data byte, which is all this code reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct PowerbroadcastSetting
        {
            public Guid PowerSetting;
            public uint DataLength;
            public byte Data;
        }

        private const int DeviceNotifyWindowHandle = 0x00000000; //DEVICE_NOTIFY_WINDOW_HANDLE,
        private const int WmPowerbroadcast = 536; //WM_POWERBROADCAST,
        private const int PbtPowersettingchange = 32787; //PBT_POWERSETTINGCHANGE,
        [DllImport(@"User32", EntryPoint = @"RegisterPowerSettingNotification", SetLastError = true,
            CallingConvention = CallingConvention.StdCall)]
        private static extern IntPtr RegisterPowerSettingNotification(IntPtr hRecipient, ref Guid powerSettingGuid,
            int flags);

        /// <summary>
        /// Null until the first lid notification arrives; that first notification only records the
        /// state and raises no event.
        /// </summary>
        private bool? _previousLidState;
        private static LidDetection _instance = null;
        public event EventHandler LidClose;
        public event EventHandler LidOpen;

        private LidDetection()
        {
            RegisterForPowerNotifications();
            // Throws when no window's ToString contains "ClientDisplay"; the hook goes on that
            // window, which is also the window registered for notifications when it has a handle.
            var helper = new WindowInteropHelper(GetMainWindow() ?? throw new InvalidOperationException());
            var hwnd = helper.Handle;
            // When the handle is zero, no hook is added, so no lid events are ever raised.
            if (hwnd != IntPtr.Zero)
                HwndSource.FromHwnd(hwnd)?.AddHook(WndProc);
        }

        public static ILidDetection GetInstance()
        {
            // The lock makes construction happen once across threads; if the constructor throws,
            // _instance stays null and the next call tries again.
            lock (SyncObject)
            {
                if (_instance == null)
                {
                    _instance = new LidDetection();
                }
            }

            return _instance;
        }

        private Window GetMainWindow()
        {
            foreach (Window window in Application.Current.Windows)
            {
                // Matching is on the window's ToString text, so the first window whose text
                // contains the substring wins.
                if (window.ToString().Contains("ClientDisplay"))
                {
                    return window;
                }
            }

            return null;
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case WmPowerbroadcast:
                    PowerMessageReceived(wParam, lParam);
                    break;
            }

            // Returning zero and leaving handled false lets other hooks still process the message.
            return IntPtr.Zero;
        }

        private void PowerMessageReceived(IntPtr wParam, IntPtr lParam)
        {
            if ((int)wParam == PbtPowersettingchange)
            {
                var ps = (PowerbroadcastSetting)Marshal.PtrToStructure(lParam, typeof(PowerbroadcastSetting));
                if (ps.PowerSetting == _guidLidswitchStateChange)
                {
                    // Any nonzero byte counts as open, and zero counts as closed.
                    var isLidOpen = ps.Data != 0;
                    // Comparing the nullable to a bool is false while nothing is recorded, and
                    // equal states mean a repeat; for example, the sequence open, open, closed
                    // fires only one LidClose, on the third message.
                    if (_previousLidState == !isLidOpen)
                    {
                        LidStatusChanged(isLidOpen);
                    }

                    _previousLidState = isLidOpen;
                }
            }
        }

        /// <summary>
        /// Registers the client display window, or the first window that has a native handle when
        /// there is no client display window; throws when the chosen window has no handle. The
        /// returned notification handle is discarded, so the registration is never undone.
        /// </summary>
        private IntPtr RegisterForPowerNotifications()
        {
            foreach (Window window in Application.Current.Windows)
            {
                // GetMainWindow is called on every pass, so when a client display window exists it
                // is tried each time regardless of the loop variable.
                var helper = new WindowInteropHelper(GetMainWindow() ?? window);
                var hwndHandle = helper.Handle;
                if (hwndHandle.Equals(IntPtr.Zero) is false)
                {
                    RegisterPowerSettingNotification(hwndHandle, ref _guidLidswitchStateChange, DeviceNotifyWindowHandle);
                    return hwndHandle;
                }
            }

            throw new InvalidOperationException();
        }

        private void LidStatusChanged(bool isLidOpen)
        {
            if (isLidOpen)
            {
                // Only the open transition is logged; closing raises its event without a log
                // entry.
                ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Info, "LidDetection", "Lid Opened");
                LidOpen?.Invoke(this, EventArgs.Empty);
            }

            else
            {
                LidClose?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
