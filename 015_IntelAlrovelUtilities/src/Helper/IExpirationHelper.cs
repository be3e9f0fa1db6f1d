using System;

namespace Intel.Alrovel.Utilities.Helper
{
    /// <summary>
    /// Age checks on timestamps and cleanup of old files.
    /// </summary>
    public interface IExpirationHelper
    {
        /// <summary>
        /// Checks whether the time stamp is older than the expired days given.
        /// </summary>
        /// <param name="timeStamp">The time stamp to be checked.</param>
        /// <param name="expiredDays">Time length in days.</param>
        bool IsOlderThan(DateTime timeStamp, uint expiredDays);
        /// <summary>
        /// Removes files in the directory that match the pattern and are older than the given
        /// number of days.
        /// </summary>
        void DeleteAllFilesOlderThan(string path, string searchPattern, uint expiredDays);
    }
}
