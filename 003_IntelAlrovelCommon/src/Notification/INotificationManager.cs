using System.Windows;
namespace Intel.Alrovel.Common.Notification
{
    /// <summary>
    /// Helper class to assist with queuing ToastNotification
    /// </summary>
    public interface INotificationManager
    {
        /// <summary>
        /// Enqueue new toast notifications
        /// </summary>       
        /// <param name="toastRequest">Toast request</param>
        bool TryShowNotification(ToastRequest toastRequest);
        /// <summary>
        /// Get queue size
        /// </summary>
        int MaxQueueElements { get; }
        /// <summary>
        /// Drops the queued toasts that have not been shown yet.
        /// </summary>
        void ClearQueue();
    }
}
