using System;

namespace Intel.Alrovel.Common.Extensions
{
    /// <summary>
    ///     Represents a StringExtensions
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        ///     Contains the specified value.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="value">The value.</param>
        /// <param name="comp">The comp.</param>
        /// <returns>
        ///     Boolean.
        /// </returns>
        public static bool Contains(this string source, string value, StringComparison comp)
        {
            // Throws when source is null; IndexOf with an empty value returns 0, so an empty value
            // always counts as contained.
            return source.IndexOf(value, comp) >= 0;
        }
    }
}
