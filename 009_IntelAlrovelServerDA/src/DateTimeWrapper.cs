using System;

namespace Intel.Alrovel.Server.DA
{
    /// <summary>
    /// The system clock behind IDateTimeWrapper.
    /// </summary>
    public class DateTimeWrapper : IDateTimeWrapper
    {
        public DateTime UtcNow => DateTime.UtcNow;
    }
}
