/*
 * Declares two exception types that add no members of their own, each offering the three usual
 * Exception constructors that forward message and inner exception to the base class.
 */
using System;

namespace Intel.Alrovel.Windows.Core.VproAndPlatformCheck
{
    public class SmBiosLoadException : Exception
    {
        /// <summary>
        /// With no message given, Message falls back to the base Exception default text.
        /// </summary>
        public SmBiosLoadException()
        {
        }

        public SmBiosLoadException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// The inner exception is kept as InnerException, so the original failure stays reachable.
        /// </summary>
        public SmBiosLoadException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    public class SmBiosDataMissingException : Exception
    {
        public SmBiosDataMissingException()
        {
        }

        public SmBiosDataMissingException(string message)
            : base(message)
        {
        }

        public SmBiosDataMissingException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
