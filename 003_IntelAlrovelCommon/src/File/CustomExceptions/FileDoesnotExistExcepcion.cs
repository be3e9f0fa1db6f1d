/*
 * Exception type whose four constructors each require a message or format string; format overloads
 * build the message with string.Format, and two overloads also carry an inner exception.
 */
using System;

namespace Intel.Alrovel.Common.File.CustomExceptions
{
    public class FileDoesnotExistExcepcion : Exception
    {
        public FileDoesnotExistExcepcion(string message) : base(message) { }
        /// <summary>
        /// Arguments fill the placeholders of format, so "{0}" with one argument "a.txt" gives the
        /// message "a.txt".
        /// </summary>
        public FileDoesnotExistExcepcion(string format, params object[] args) : base(string.Format(format, args)) { }
        public FileDoesnotExistExcepcion(string message, Exception innerException) : base(message, innerException) { }
        public FileDoesnotExistExcepcion(string format, Exception innerException, params object[] args)
            : base(string.Format(format, args), innerException) { }
    }
}
