/*
 * Declares an exception that adds no members to Exception; each constructor forwards its message
 * and inner exception to the base.
 */
using System;

namespace Intel.Alrovel.Windows.Core.CoreException
{
    public class InvalidOperationAlrovelException : Exception
    {
        public InvalidOperationAlrovelException() { }
        public InvalidOperationAlrovelException(string message) : base(message) { }
        public InvalidOperationAlrovelException(string message, Exception innerException) : base(message, innerException) { }
    }
}
