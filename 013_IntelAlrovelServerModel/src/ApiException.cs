using System;
using System.Linq;

namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    /// Server API exception wrapper
    /// </summary>
    public class ApiException : Exception
    {
        /// <summary>
        /// Gets or sets the API Error
        /// </summary>
        public ApiError Error { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="error">Error returned from Server API</param>
        public ApiException(ApiError error)
        {
            // Without a message argument the base Exception supplies its default message.
            Error = error;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="error">Error returned from Server API</param>
        /// <param name="message">Exception message</param>
        public ApiException(ApiError error, String message) : base(message)
        {
            // Keeps both the structured error and a readable message.
            Error = error;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">Exception message</param>
        public ApiException(String message) : base(message) { }

    }
}
