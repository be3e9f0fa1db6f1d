using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using System.Text.RegularExpressions;

namespace Intel.Alrovel.Windows.Core.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Check if the given <paramref name="path"/> is a subdirectory of the given <paramref name="baseDirPath"/>.
        /// </summary>
        /// <remarks>
        /// This does NOT check if the path actually exists, it just checks their position relative to each other.
        /// </remarks>
        /// <param name="path">The path to check.</param>
        /// <param name="baseDirPath">The base directory.</param>
        /// <returns></returns>
        public static bool IsSubPathOf(this string path, string baseDirPath)
        {
            // Both paths are given a trailing separator first so "C:\foo" is not taken as under
            // "C:\fo".
            var normalizedPath = Path.GetFullPath(path.Replace('/', '\\').WithEnding("\\"));
            var normalizedBaseDirPath = Path.GetFullPath(baseDirPath.Replace('/', '\\').WithEnding("\\"));
            // Equal paths count as a sub-path, since each starts with itself.
            return normalizedPath.StartsWith(normalizedBaseDirPath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Concatenates a string but will keep adding additional characters of the ending string until the original strings ends with the passed ending string.
        /// </summary>
        /// <param name = "baseString">The string that is being lengthened.</param>
        /// <param name = "endingToConcatenate">The string that baseString must end with.</param>
        /// <returns>The new concatenated string.</returns>
        public static string WithEnding(this string baseString, string endingToConcatenate)
        {
            // Appends only the part of the ending that is missing, e.g. "ab" with "bc" becomes
            // "abc", and "abc" stays "abc".
            if (baseString == null) return endingToConcatenate;
            var result = baseString;

            // Tries x = 0 first, so a string already ending correctly is returned unchanged.
            for (var x = 0; x <= endingToConcatenate.Length; x++)
            {
                var nextCompare = result + endingToConcatenate.Right(x);
                if (nextCompare.EndsWith(endingToConcatenate)) return nextCompare;
            }

            return result;
        }


        /// <summary>
        /// Returns a substring from the right side of the current string.
        /// </summary>
        /// <param name = "baseString">The string that is being lengthened.</param>
        /// <param name = "charsToKeep">The number of characters to get from the right side.</param>
        /// <returns></returns>
        /// <exception cref = "ArgumentNullException">Thrown when the argument baseString is null.</exception>
        /// <exception cref = "ArgumentOutOfRangeException">
        /// Thrown when the argument charsToKeep is negative.
        /// </exception>
        public static string Right(this string baseString, int charsToKeep)
        {
            if (baseString == null)
            {
                throw new ArgumentNullException(nameof(baseString));
            }

            if (charsToKeep < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(charsToKeep), charsToKeep, "Invalid length");
            }

            // A count at or over the length returns the whole string.
            return charsToKeep < baseString.Length ? baseString.Substring(baseString.Length - charsToKeep) : baseString;
        }

        public static bool IsValidEmailFormat(this string emailAddress)
        {
            try
            {
                // Null or malformed input throws inside MailAddress and yields false.
                new MailAddress(emailAddress);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Accepts only absolute http and https URIs.
        /// </summary>
        public static bool ValidateAbsoluteUri(this string url)
        {
            return System.Uri.TryCreate(url, UriKind.Absolute, out var tempUri) &&
                   (tempUri.Scheme == System.Uri.UriSchemeHttp || tempUri.Scheme == System.Uri.UriSchemeHttps);
        }
        public static string ParseTokens(this string str, Dictionary<string, string> tokens)
        {
            if (tokens == null)
            {
                return str;
            }
            string absoluteUri = str;
            foreach (var pair in tokens)
            {
                // Keys are regular expressions, not literal text, and tokens are replaced in
                // dictionary order so one replacement can feed the next.
                absoluteUri = Regex.Replace(absoluteUri, pair.Key, pair.Value, RegexOptions.IgnoreCase);
            }
            return absoluteUri;
        }
    }
}
