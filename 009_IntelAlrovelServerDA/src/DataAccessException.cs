using System;

namespace Intel.Alrovel.Server.DA
{
    /// <summary>
    /// Raised when no data access can be built from the configured connection string.
    /// </summary>
    public class DataAccessException : Exception
    {
        public DataAccessException(string message) : base(message)
        {
        }

        public DataAccessException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
