/*
 * Declares directory deletion that reports success as a bool, and enumeration of entries by search
 * pattern.
 */
using System.Collections.Generic;

namespace Intel.Alrovel.Utilities.Helper
{
    public interface ISafeDirectoryOperations
    {
        bool TryDeleteDirectory(string path);
        IEnumerable<string> TryEnumerateFileSystemEntries(string path, string searchPattern);
    }
}
