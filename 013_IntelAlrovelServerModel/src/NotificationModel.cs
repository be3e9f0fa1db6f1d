/*
 * Describes a notification: id, start and end times as longs, text, language, numeric type and
 * active flag.
 */
using System;

namespace Intel.Alrovel.Server.Model
{
    public class NotificationModel
    {
        public string NotificationId { get; set; }

        public Int64 StartDateTime { get; set; }

        public Int64 EndDateTime { get; set; }

        public string Text { get; set; }

        public string Lang { get; set; }

        public int Type { get; set; }

        public bool Active { get; set; }
    }
}
