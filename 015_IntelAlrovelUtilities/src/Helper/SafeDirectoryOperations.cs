using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Intel.Alrovel.Utilities.Helper
{
    /// <summary>
    /// Directory operations that report failure instead of throwing; a missing folder counts as
    /// deleted and as empty.
    /// </summary>
    public class SafeDirectoryOperations : ISafeDirectoryOperations
    {
        public bool TryDeleteDirectory(string path)
        {
            try
            {
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public IEnumerable<string> TryEnumerateFileSystemEntries(string path, string searchPattern)
        {
            try
            {
                return Directory.EnumerateFileSystemEntries(path, searchPattern).ToList();
            }
            catch (Exception)
            {
                return new List<string>();
            }
        }
    }
}
