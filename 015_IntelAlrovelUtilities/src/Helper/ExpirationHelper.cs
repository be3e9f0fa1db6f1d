using System;
using System.IO;

namespace Intel.Alrovel.Utilities.Helper
{
    /// <summary>
    /// Age checks against the current UTC time.
    /// </summary>
    public class ExpirationHelper : IExpirationHelper
    {
        public bool IsOlderThan(DateTime timeStamp, uint expiredDays)
        {
            return timeStamp.ToUniversalTime() < DateTime.UtcNow.AddDays(-expiredDays);
        }

        /// <summary>
        /// The pattern is the end of the file name, e.g. "_log.txt"; age is the last write time.
        /// </summary>
        public void DeleteAllFilesOlderThan(string path, string searchPattern, uint expiredDays)
        {
            if (!Directory.Exists(path))
            {
                return;
            }

            foreach (var file in Directory.EnumerateFiles(path, "*" + searchPattern))
            {
                if (IsOlderThan(File.GetLastWriteTimeUtc(file), expiredDays))
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch (IOException)
                    {
                        // Still in use: tried again on the next run.
                    }
                }
            }
        }
    }
}
