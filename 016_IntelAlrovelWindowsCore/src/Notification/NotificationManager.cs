using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Resources;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Module.Common;
using Intel.Alrovel.Common.Notification;
using Intel.Alrovel.Common.Utils;
using Intel.Alrovel.Windows.Core.Context;
using Intel.Alrovel.Windows.Core.Context.Hub;
using Intel.Alrovel.Windows.Core.Utils;
using Timer = System.Timers.Timer;

namespace Intel.Alrovel.Windows.Core.Notification
{
    /// <summary>
    /// Shows tray balloon notifications, holding each NotifyIcon in a queue until a timer disposes
    /// it.
    /// </summary>
    [Serializable]
    public class NotificationManager : MarshalByRefObjectBase, INotificationManager
    {
        private readonly ICoreRuntimeContext _context;

        /// <summary>
        /// The check uses "greater than", so up to 11 icons can be queued before requests are
        /// refused.
        /// </summary>
        public int MaxQueueElements => 10;

        private Timer ClearNotificationTimer { get; }

        private readonly ConcurrentQueue<System.Windows.Forms.NotifyIcon> _notifyIconQueue = new ConcurrentQueue<System.Windows.Forms.NotifyIcon>();

        
        public NotificationManager(ICoreRuntimeContext context)
        {
            _context = context;
            // Every 2 seconds one queued icon is disposed. The timer auto-resets and is never
            // stopped, so it keeps ticking after the queue empties.
            ClearNotificationTimer = new Timer(2000);
            ClearNotificationTimer.Elapsed += TimerOnElapsed;
        }

        public bool TryShowNotification(ToastRequest toastRequest)
        {
            try
            {
                if (!ValidateRequest(toastRequest))
                {
                    return false;
                }
                // When full, the oldest icon is disposed to make room for later calls, but this
                // request is still rejected.
                if (_notifyIconQueue.Count > MaxQueueElements)
                {
                    DisposeFromQueueNotifyIcon();
                    _context.LogManager.LogMessage(LogLevel.Error, GetType().Name, "At TryShowNotification has reach the maximum queue allowed");
                    return false;
                }
                var notifyIcon = CreateNotifyIcon(toastRequest);
                // Null means no icon image could be loaded, so nothing is queued.
                if(notifyIcon == null) return false;

                _notifyIconQueue.Enqueue(notifyIcon);
                ClearNotificationTimer.Start();

                return true;
            }
            catch (Exception ex)
            {
                _context.LogManager.LogException(GetType().Name, "At TryShowNotification", ex);

                return false;
            }
        }

        private void TimerOnElapsed(object sender, System.Timers.ElapsedEventArgs elapsedEventArgs)
        {
            DisposeFromQueueNotifyIcon();
        }

        private void DisposeFromQueueNotifyIcon()
        {
            try
            {
                // The Any check and TryDequeue are separate steps. TryDequeue may still find
                // nothing, and the null-conditional handles that.
                if (_notifyIconQueue.Any())
                {
                    _notifyIconQueue.TryDequeue(out var notifyIcon);
                    notifyIcon?.Dispose();
                }
            }
            catch (Exception e)
            {
                _context.LogManager.LogException(GetType().Name, "At DisposeFromQueueNotifyIcon", e);
            }
        }

        private System.Windows.Forms.NotifyIcon CreateNotifyIcon(ToastRequest toastRequest)
        {
            var component = new System.ComponentModel.Container();
            var ni = new System.Windows.Forms.NotifyIcon(component);
            // If the request icon is absent, the embedded application logo is used.
            ni.Icon = toastRequest.Icon == null? GetAlrovelIcon() : toastRequest.Icon.BytesToIcon();
            if (ni.Icon == null) return null;
            ni.Visible = true;
            try
            {
                // The NotifyIcon.Text setter rejects text of 64 characters or more. The fallback
                // writes the field directly, allowing up to 127.
                ni.Text = toastRequest.Body;
            }
            catch (Exception exc)
            {
                _context.LogManager.LogException(GetType().Name, "At CreateNotifyIcon, set ToolTip Text. Trying with increased length...", exc);
                try
                {
                    ni.SetToolTipText(toastRequest.Body);
                }
                catch (Exception exc2)
                {
                    _context.LogManager.LogException(GetType().Name, "At CreateNotifyIcon, SetToolTipText with increased length. Exception will not be propagated.", exc2);
                }
                
            }
            ni.BalloonTipText = toastRequest.Body;
            ni.BalloonTipTitle = toastRequest.Title;
            // The balloon timeout is a hint to the shell. The icon itself lives until the timer or
            // ClearQueue disposes it.
            ni.ShowBalloonTip(1000);

            return ni;
        }

        private Icon GetAlrovelIcon()
        {
            Assembly myAssembly;
            myAssembly = GetType().Assembly;
            // Takes the simple assembly name, the part before the first comma of the full name,
            // for the pack URI.
            string alrovelCoreAssemblyName = myAssembly.ToString().Split(',')[0];
            var path = $"pack://application:,,,/{alrovelCoreAssemblyName};component/Images/AlrovelLogo.ico";
            System.Uri uri = new System.Uri(path);
            try
            {
                StreamResourceInfo info = System.Windows.Application.GetResourceStream(uri);
                if (info != null)
                {
                    // Requests the 32x32 image from the .ico file.
                    return new Icon(info.Stream, 32, 32);
                }
            }
            catch
                (IOException)
            {
                //If AlrovelLogo.ico is not found, look for Alrovel.ico
            }
            path = $"pack://application:,,,/{alrovelCoreAssemblyName};component/Images/Alrovel.ico";
            uri = new System.Uri(path);
            try
            {
                StreamResourceInfo info = System.Windows.Application.GetResourceStream(uri);
                if (info != null)
                {
                    return new Icon(info.Stream, 32, 32);
                }
            }
            catch
                (IOException)
            {
                return null;
            }
            return null;
        }

       

        private bool ValidateRequest(ToastRequest toastRequest)
        {
            if (toastRequest == null)
            {
                _context.LogManager.LogMessage(LogLevel.Warning, GetType().Name, "Request can not be null");
                return false;
            }
            
            else if (String.IsNullOrEmpty(toastRequest.Title))
            {
                _context.LogManager.LogMessage(LogLevel.Warning, GetType().Name, "Title is required");
                return false;
            }
            return true;
        }
        public void ClearQueue()
        {
            try
            {
                while (_notifyIconQueue.TryDequeue(out var notifyIcon))
                {
                    notifyIcon?.Dispose();
                }
            }catch(Exception e)
            {
                _context.LogManager.LogException(GetType().Name, "At ClearQueue", e);
            }
        }
    }

    public static class NotifyIconExtension
    {

        public static void SetToolTipText(this System.Windows.Forms.NotifyIcon ni, string text)
        {
            // A null text throws NullReferenceException here, before the length check.
            if (!(text.Length < 128))
                throw new ArgumentOutOfRangeException(nameof(text), "Text limited to 127 characters");

            var t = typeof(System.Windows.Forms.NotifyIcon);
            var hidden = BindingFlags.NonPublic | BindingFlags.Instance;
            // Writes NotifyIcon's private fields by name to bypass the public setter's length
            // limit. This fails if those internal names differ.
            t.GetField("text", hidden).SetValue(ni, text);
            // The tray is refreshed only when the icon is already added. Otherwise the new text
            // applies when it is next shown.
            if ((bool)t.GetField("added", hidden).GetValue(ni))
                t.GetMethod("UpdateIcon", hidden).Invoke(ni, new object[] { true });
        }
    }
}
