/*
 * Exception type with five constructors: the parameterless one, a plain message, a composite
 * format string with arguments, and each of the last two with an inner exception.
 */
using System;

namespace Intel.Alrovel.Common.File.CustomExceptions
{
    public class BlockExtensionException : Exception
    {
        public BlockExtensionException() { }
        public BlockExtensionException(string message) : base(message) { }
        /// <summary>
        /// string.Format is applied before the base constructor runs, so a placeholder with no
        /// matching argument, such as "{1}" with one argument, throws FormatException instead.
        /// </summary>
        public BlockExtensionException(string format, params object[] args) : base(string.Format(format, args)) { }
        public BlockExtensionException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// The inner exception comes before the params array because a params parameter must be
        /// last.
        /// </summary>
        public BlockExtensionException(string format, Exception innerException, params object[] args)
            : base(string.Format(format, args), innerException) { }
    }
}
