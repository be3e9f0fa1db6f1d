/*
 * A serializable exception type with the usual constructor set, each passing its message and inner
 * exception unchanged to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Intel.Alrovel.Windows.Core.Uri
{
    [Serializable]
    public class UnsupportedAlrovelSchemeException : Exception
    {
        public UnsupportedAlrovelSchemeException()
        {
        }

        public UnsupportedAlrovelSchemeException(string message)
            : base(message)
        {
        }

        public UnsupportedAlrovelSchemeException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// The runtime calls this when deserializing; the base constructor restores the message and
        /// inner exception from info.
        /// </summary>
        protected UnsupportedAlrovelSchemeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
