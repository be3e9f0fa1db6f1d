/*
 * Exception type with five constructors, where the format overloads compose the message using
 * string.Format and the inner-exception overloads keep the underlying cause for the caller to
 * inspect.
 */
using System;

namespace Intel.Alrovel.Common.File.CustomExceptions
{
    public class InvalidFileHandleIdExcepcion : Exception
    {
        public InvalidFileHandleIdExcepcion() { }
        public InvalidFileHandleIdExcepcion(string message) : base(message) { }
        /// <summary>
        /// With no args, string.Format still parses format, so literal braces must be doubled as
        /// "{{" and "}}".
        /// </summary>
        public InvalidFileHandleIdExcepcion(string format, params object[] args) : base(string.Format(format, args)) { }
        public InvalidFileHandleIdExcepcion(string message, Exception innerException) : base(message, innerException) { }
        public InvalidFileHandleIdExcepcion(string format, Exception innerException, params object[] args)
            : base(string.Format(format, args), innerException) { }
    }
}
