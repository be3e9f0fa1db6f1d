/*
 * Exception type offering a parameterless constructor, a plain message, or a composite format with
 * arguments, the latter two optionally wrapping an inner exception passed to the base.
 */
using System;

namespace Intel.Alrovel.Common.File.CustomExceptions
{
    public class FolderDoesntExist : Exception
    {
        public FolderDoesntExist() { }
        public FolderDoesntExist(string message) : base(message) { }
        /// <summary>
        /// The format overload composes the message with string.Format before reaching the base
        /// Exception constructor.
        /// </summary>
        public FolderDoesntExist(string format, params object[] args) : base(string.Format(format, args)) { }
        public FolderDoesntExist(string message, Exception innerException) : base(message, innerException) { }
        public FolderDoesntExist(string format, Exception innerException, params object[] args)
            : base(string.Format(format, args), innerException) { }
    }
}
