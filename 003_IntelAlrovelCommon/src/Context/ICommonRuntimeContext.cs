/*
 * Services that every runtime context shares: a message sender, calendar access, notifications and
 * module error handling, each settable so a host can fill them in.
 */
using Intel.Alrovel.Common.Calendar;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Module.Common.ErrorHandling;
using Intel.Alrovel.Common.Notification;

namespace Intel.Alrovel.Common.Context
{
    public interface ICommonRuntimeContext
    {
        IMessageSender MessageSender { get; set; }
        ICalendarManager CalendarManager { get; set; }
        INotificationManager NotificationManager { get; set; }
        ModuleErrorHandlingService ModuleErrorHandling { get; set; }
    }
}
