using System;

namespace Intel.Alrovel.Server.DA
{
    /// <summary>
    /// Defines an abstraction for DateTime class to enable mocking functionality of UTC Now Date 
    /// </summary>
    public interface IDateTimeWrapper
    {
        /// <summary>
        /// Read-only so tests can supply a fixed time.
        /// </summary>
        DateTime UtcNow { get; } 
    }
}
