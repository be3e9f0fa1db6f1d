/*
 * Shows the application icon in the Windows notification area with a one-item context menu, and
 * displays a stored balloon message when that item is clicked. OpenSystemTrayMenu creates the
 * NotifyIcon, so it must run before ShowToolTip, which writes into it. ShowToolTip only stores the
 * balloon contents, and the Open menu item displays them.
 */
using System;
using System.Windows;
using System.IO;
using System.Windows.Forms;
using System.Windows.Resources;
using Application = System.Windows.Application;

namespace Intel.Alrovel.HubLauncher.LauncherUI
{
    class AlrovelSystemTrayManager: IDisposable
    {
        /// <summary>
        /// Null until OpenSystemTrayMenu runs.
        /// </summary>
        private NotifyIcon _taskTray;

        public void OpenSystemTrayMenu()
        {
            _taskTray = new NotifyIcon();
            StreamResourceInfo icon = Application.GetResourceStream(new System.Uri("pack://application:,,,/Images/logo.ico"));
            // With no resource stream, the NotifyIcon exists but gets no icon, menu or text and
            // stays hidden.
            if (icon != null)
            {
                using (Stream iconStream = icon.Stream)
                {
                    _taskTray.Icon = new System.Drawing.Icon(iconStream);
                    _taskTray.Visible = true;
                    _taskTray.ContextMenu = new ContextMenu(new[]
                    {
                        new MenuItem("Open", TaskTrayOpenClick),
                    });
                    _taskTray.Text = "Intel Alrovel";
                }
            }
        }

        /// <summary>
        /// Shows the balloon title and text ShowToolTip last stored, and no balloon before a text is
        /// stored; the timeout is 30000 ms.
        /// </summary>
        private void TaskTrayOpenClick(object sender, EventArgs e)
        {
            _taskTray.Visible = true;
            if (!string.IsNullOrEmpty(_taskTray.BalloonTipText))
            {
                _taskTray.ShowBalloonTip(30000);
            }
        }

        public void ShowToolTip(string title, string text, ToolTipIcon icon)
        {
            // Nothing is displayed here; the values wait for the Open menu item.
            _taskTray.BalloonTipTitle = title;
            _taskTray.BalloonTipText = text;
            _taskTray.BalloonTipIcon = icon;
        }

        public void CloseSystemTrayMenu()
        {

        }

        public void Dispose()
        {
            // The null check covers Dispose being called before OpenSystemTrayMenu.
            _taskTray?.Dispose();
        }
    }
}
