using Intel.Alrovel.Common.Logging;
using System;

namespace Intel.Alrovel.Windows.Core.Uri
{
    /// <summary>
    /// Parse a string to AlrovelUri
    /// </summary>
    public static class AlrovelUriParser
    {
        #region METHODS

        /// <summary>
        /// Creates an instance of the <see cref="AlrovelUri" /> class from string source.
        /// </summary>
        /// <param name="args">The uri.</param>
        /// <param name="alrovelUri">The parsed alrovelUri instance</param>
        /// <param name="loggingManager">LoggingManager instance</param>
        /// <returns>True if successful, false, otherwise.</returns>
        /// <exception cref="System.ArgumentNullException">The logging manager can not be null</exception>
        public static bool TryParse(string args, out AlrovelUri alrovelUri, ILoggingManager loggingManager)
        {
            // The logger is checked before any parsing so that a failed parse always has somewhere
            // to be reported.
            if (loggingManager == null) throw new ArgumentNullException("loggingManager");

            // The out value stays null on every failure path, so callers must test the return
            // value before using it.
            alrovelUri = null;
            try
            {
                // System.Uri throws UriFormatException for malformed text and
                // ArgumentNullException for null; both are caught below and turned into a false
                // result.
                var uri = new System.Uri(args);
                // The constructor can throw UnsupportedAlrovelSchemeException, which is also
                // reported as a false result rather than rethrown.
                alrovelUri = new AlrovelUri(uri);
                return true;
            }
            catch (UriFormatException ex)
            {
                loggingManager.LogException(typeof(AlrovelUriParser).Name, "Cannot parse a AlrovelUri from an invalid string.", ex);
            }
            catch (ArgumentNullException ex)
            {
                loggingManager.LogException(typeof(AlrovelUriParser).Name, "Cannot parse a AlrovelUri from a null string.", ex);
            }
            catch (UnsupportedAlrovelSchemeException ex)
            {
                loggingManager.LogException(typeof(AlrovelUriParser).Name, "Invalid uri scheme.", ex);
            }

            return false;
        }

        #endregion METHODS
    }
}
