using System;

namespace Intel.Alrovel.Utilities.Helper
{
    /// <summary>
    /// Regex replacement behind an interface so tests can mock it.
    /// </summary>
    public interface IRegexHelper
    {
        /// <summary>
        /// Replaces ocurrences in the input string regarding a particular regex pattern
        /// with a particular replacement string.
        /// </summary>
        /// <param name="input">The input string where the replacement ocurrences will be searched.</param>
        /// <param name="pattern">The regex pattern to perform the search.</param>
        /// <param name="replacement">The replacement string.</param>
        /// <returns><see cref="String"/> The replacement string.</returns>
        string Replace(string input, string pattern, string replacement);
    }
}
