using System.IO;

namespace Intel.Alrovel.Utilities.Helper
{
    /// <summary>
    /// Used to wrap the System.IO.Directory type functions.
    /// </summary>
    public interface IDirectoryHelper
    {
        /// <summary>
        /// Wraps System.IO.Directory so file-system access can be mocked.
        /// </summary>
        bool Exists(string path);

        /// <summary>
        /// Gets all files in the specified directory. Since it is only dependent
        /// on a system call any errors will just come from that. This function does not
        /// remove the requirement for permissions (sudo or normal) to access files.
        /// </summary>
        /// <param name="path">The path to list.</param>
        /// <returns>An array of the files with the full path.</returns>
        string[] GetFiles(string path);

        /// <summary>
        /// Gets all files in the specified directory. Since it is only dependent
        /// on a system call any errors will just come from that. This function does not
        /// remove the requirement for permissions (sudo or normal) to access files.
        /// </summary>
        /// <param name="path">The path to list.</param>
        /// <param name="searchPattern">The file pattern to search for.</param>
        /// <returns>An array of the files with the full path.</returns>
        string[] GetFiles(string path, string searchPattern);

        string[] GetDirectories(string path);
        string GetCurrentBaseDirectory();
        DirectoryInfo CreateDirectory(string path);
        /// <summary>
        /// Returns the most recent file matching the pattern in the directory.
        /// </summary>
        string GetLatestFile(string path, string searchPattern);
    }
}
